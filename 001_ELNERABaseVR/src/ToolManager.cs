/*
 * Keeps one controller's enabled tools sorted by Priority and treats the first as the active tool.
 * Enabling a tool removes every tool that shares its priority. Whenever the front of the list
 * changes, the old front is deactivated, the new one is activated and OnActiveToolChanged is
 * raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// Container of tools pretty much a priority queue
    /// </summary>
    public class ToolManager : MonoBehaviour
    {
        public event Action<Tool> OnActiveToolChanged;
        
        private VRController _controller;
        public VRController Controller
        {
            get
            {
                if (_controller == null)
                {
                    _controller = GetComponentInParent<VRController>();
                }
                
                return _controller;
            }
        }

        private readonly List<Tool> _availableTools = new List<Tool>(10);

        public Tool ActiveTool
        {
            get
            {
                if (_availableTools.Count > 0)
                {
                    return _availableTools[0];
                }

                return null;
            }
        }

        public void EnableTool(Tool tool)
        {
            // Contains uses Tool.Equals, so a different tool with the same Id also counts as
            // enabled.
            if (IsToolEnabled(tool)) return;

            RemoveToolsWithSamePriority(tool);
            
            // lastTool is read after same-priority removal. With A(0) active and B(2), enabling
            // D(0) removes and deactivates A, so lastTool is B. The list becomes [D, B], and
            // ToolChanged(B, D) activates D.
            var lastTool = ActiveTool;
            _availableTools.Add(tool);
            // Sort uses Tool.CompareTo, so the lowest Priority value lands at index 0 and becomes
            // ActiveTool.
            _availableTools.Sort();
            
            tool.IsEnabled = true;
            tool.Controller = Controller;

            if (ActiveTool != tool && ActiveTool.Priority == tool.Priority)
            {
                DisableTool(ActiveTool);
            }

            if (ActiveTool != lastTool)
            {
                ToolChanged(lastTool, ActiveTool);
            }
        }

        private void RemoveToolsWithSamePriority(Tool tool)
        {
            for (var i = 0; i < _availableTools.Count; i++)
            {
                // Must iterate and remove copies from list in case it is not shared
                var currentTool = _availableTools[i];
                if (currentTool.Priority == tool.Priority)
                {
                    if (currentTool == ActiveTool)
                    {
                        currentTool.Deactivate();
                    }

                    _availableTools.RemoveAt(i);

                    // Set as disabled only after removal
                    currentTool.IsEnabled = false;
                    // Stepping back keeps the element that shifted into slot i from being skipped.
                    i--;
                }
            }
        }

        public void DisableTool(Tool tool)
        {
            if (!IsToolEnabled(tool)) return;

            var lastTool = ActiveTool;
            // Removing a tool that is not at the front leaves ActiveTool unchanged, so no change
            // event fires.
            _availableTools.Remove(tool);
            tool.IsEnabled = false;

            if (ActiveTool != lastTool)
            {
                ToolChanged(lastTool, ActiveTool);
            }
        }

        private void ToolChanged(Tool last, Tool current)
        {
            if (last != null)
            {
                last.Deactivate();
            }
            
            if (current != null)
            {
                current.Activate();
            }

            OnActiveToolChanged?.Invoke(current);
        }

        public bool IsToolEnabled(Tool tool)
        {
            return _availableTools.Contains(tool);
        }

        public bool IsToolActive(Tool tool)
        {
            return ActiveTool == tool;
        }
    }
}
