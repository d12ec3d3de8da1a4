/*
 * Connects ToolManager tools to a RadialMenu. Each added tool becomes a menu item that toggles it,
 * and releasing over no item disables all registered tools. Every frame, each icon's highlight
 * follows its tool's enabled state. The menu cannot open while the manager's active tool is an
 * InteractionHandTool.
 */
using System.Collections.Generic;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    public class ToolsRadialMenu : MonoBehaviour
    {
        // This struct is responsible to bind the ToolEnabler with the RadialMenu
        private struct ToolInfo
        {
            internal ToolManager Manager { get; }
            internal Tool Tool { get; }
            internal RadialMenuItem Item { get; }

            public ToolInfo(ToolManager manager, Tool tool, RadialMenuItem item)
            {
                Manager = manager;
                Tool = tool;
                Item = item;
            }
        }

        [SerializeField]
        [FormerlySerializedAs("Menu")]
        public RadialMenu _menu;
        /// <summary>
        /// Kept for the reset and per-frame highlight passes; each entry keeps the manager its tool
        /// was added with.
        /// </summary>
        private readonly List<ToolInfo> _tools = new List<ToolInfo>();
        [SerializeField]
        private ToolManager _manager;

        private void Awake()
        {
            _menu.OnNoneSelected += ResetTools;
            _menu.CanOpen = () => !(_manager.ActiveTool is InteractionHandTool);
        }

        public void AddTool(Tool tool, ToolManager manager, Sprite icon, string toolName)
        {
            var item = _menu.AddItem(new RadialMenuItemInfo
            {
                Icon = icon,
                Id = tool.Id,
                Name = toolName,
            });

            item.OnSelected += () =>
            {
                // Selecting the item again turns an enabled tool off instead of re-enabling it.
                if(manager.IsToolEnabled(tool))
                {
                    manager.DisableTool(tool);
                    return;
                }

                manager.EnableTool(tool);
            };
            _tools.Add(new ToolInfo(manager, tool, item));
        }

        private void ResetTools()
        {
            foreach(var t in _tools)
            {
                // Uses each entry's own manager, which may differ from the serialized _manager
                // read by CanOpen.
                t.Manager.DisableTool(t.Tool);
            }
        }

        private void Update()
        {
            foreach(var t in _tools)
            {
                t.Item.SetHighlighted(t.Tool.IsEnabled);
            }
        }
    }
}
