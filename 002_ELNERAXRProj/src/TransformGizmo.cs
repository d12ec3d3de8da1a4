/*
 * Drives runtime transform gizmos from Battlehub RTHandles for the current selection. Each
 * ToolBinding pairs a tool id with a hotkey and an optional handle. Awake registers the hotkeys,
 * hooks the handles' drag events, deactivates every handle and makes the first binding the current
 * tool. Selection events set the targets, and Update keeps the current tool's handle active only
 * while targets exist. Each drag is recorded as an undo group of TransformCommands. Bindings must
 * be filled in before Awake, and DefaultExecutionOrder(-1) runs this Awake ahead of default-order
 * scripts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using JetBrains.Annotations;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace ELNERA.XRProj
{
    [DefaultExecutionOrder(-1)]
    public class TransformGizmoHandler : MonoBehaviour
    {
        public ToolBinding[] Bindings;
        public RuntimeTool CurrentTool { get; private set; } 
        /// <summary>
        /// Null when the current tool has no binding, for example RuntimeTool.None.
        /// </summary>
        public BaseHandle CurrentHandle => _tools.TryGetValue(CurrentTool, out var binding) ? binding.Handle : null;

        public Transform Target
        {
            // The first element of the target array is treated as the primary target.
            get => _targets?[0];
            set => Internal_SetTarget(value);
        }

        public Transform[] Targets
        {
            get => _targets;
            set => Internal_SetTarget(value);
        }

        public RuntimePivotMode PivotMode
        {
            get => _rteTools.PivotMode;
            set => _rteTools.PivotMode = value;
        }

        public RuntimePivotRotation PivotOrientation
        {
            get => _rteTools.PivotRotation;
            set => _rteTools.PivotRotation = value;
        }

        public UnityEvent<Transform>  OnBeginDrag        { get; } = new GenericEvent<Transform>();
        public UnityEvent<Transform>  OnDrag             { get; } = new GenericEvent<Transform>();
        public UnityEvent<Transform>  OnEndDrag          { get; } = new GenericEvent<Transform>();
        public event Action<RuntimeTool> OnChangeTool;
        
        private IHotkeyManager _hotkeys;
        private IUndoManager   _undoManager;
        private IEventSystem   _eventSystem;
        private bool           _hasTarget;
        private Transform[]    _targets;
        private TransformCommand[] _moveCommands;

        private Dictionary<RuntimeTool, ToolBinding> _tools;
        /// <summary>
        /// Selection saved by SetTempTarget and restored by RemoveTempTarget.
        /// </summary>
        private Transform[]                          _lastTarget;
        private RuntimeTools _rteTools;
        
        #region Zenject

        [Inject]
        public void Constructor(IEventSystem eventSystem, IUndoManager undoManager, IHotkeyManager hotkeyManager)
        {
            _hotkeys   = hotkeyManager;
            _eventSystem = eventSystem;
            _undoManager = undoManager;
        }

        #endregion

        #region MonoBehavior

        private void Awake()
        {
            _rteTools = IOC.Resolve<IRTE>().Tools;
            // register bindings
            foreach (var binding in Bindings)
            {
                // The tool id's string form is the hotkey command context.
                var context = binding.Id.ToString();
                _hotkeys.RegisterCommand(context, "Viewport", true, () =>
                {
                    // The hotkey is ignored while the binding is disabled or while the right mouse
                    // button (index 1) is held.
                    if (binding.CanBeUsed && !Input.GetMouseButton(1))
                        SetTool(binding.Id);
                }, binding.Key);
            }
            foreach (var handle in Bindings.FilterSelect(binding => binding.Handle))
            {
                handle.BeginDragEvent.AddListener(() => Handler_OnBeginMove(handle));
                handle.DragEvent.AddListener(Handler_Drag);
                handle.EndDragEvent.AddListener(Handler_OnEndMove);
            }
            // ToDictionary throws on duplicate Ids, so each binding needs its own tool.
            _tools = Bindings.ToDictionary(tool => tool.Id);
            foreach (ToolBinding handle in Bindings)
            {
                SetToolState(handle.Id, false);
            }
            // Bindings[0] requires at least one binding.
            CurrentTool = Bindings[0].Id;

            _eventSystem.AddListener<Events.TransformSelectionChanged>(@event =>
            {
                SelectionChanged(@event.Items);
            });
        }

        private void Update()
        {
            // Runs every frame, so the current handle's active state keeps following _hasTarget.
            SetToolState(CurrentTool, _hasTarget);
        }

        #endregion

        #region Public

        public bool IsMouseOver()
        {
            // ReferenceEquals tests for a plain null reference and bypasses Unity's overloaded ==
            // on BaseHandle.
            return !ReferenceEquals(CurrentHandle, null) && CurrentHandle.IsMouseOver();
        }

        public bool IsMoving()
        {
            return !ReferenceEquals(CurrentHandle, null) && CurrentHandle.IsDragging;
        }

        public void SetTempTarget(Transform target)
        {
            // ToArray copies the current targets, so later reassignment does not alter the saved
            // list; it stays null when there are no targets.
            _lastTarget = _targets?.ToArray();
            Target      = target;
        }

        public void RemoveTempTarget()
        {
            Internal_SetTarget(_lastTarget);
        }

        /// <summary>
        /// Disabling the tool whose handle is currently active switches to None.
        /// </summary>
        public void SetToolUsage(RuntimeTool tool, bool canBeUsed)
        {
            var binding = _tools[tool];
            binding.CanBeUsed = canBeUsed;
            if (binding.IsHandleActive && !binding.CanBeUsed)
            {
                SetTool(RuntimeTool.None);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// If the cursor cannot be taken, the drag is ended at once; the targets are still
        /// snapshotted below.
        /// </summary>
        private void Handler_OnBeginMove(BaseHandle handle)
        {
            if (this.CanUseCursor())
                this.UseCursor();
            else
            {
                handle.EndDrag();
            }

            // One TransformCommand per target captures its state before the move.
            _moveCommands = _targets.Select(t => new TransformCommand(t)).ToArray();
            OnBeginDrag.Invoke(Target);
        }

        private void Handler_Drag()
        {
            if (!this.IsUsingCursor())
                return;
            OnDrag.Invoke(Target);
        }

        private void Handler_OnEndMove()
        {
            if (this.IsUsingCursor())
            {
                this.ReleaseCursor();
            }
            // Null until a drag has begun.
            if (_moveCommands != null)
            {
                using var _ = _undoManager.BeginGroupScope();
                // UpdateTargets is added at both ends of the group as both its do and undo action,
                // so the handle re-reads its targets whichever direction the group is applied.
                _undoManager.AddCommand(UpdateTargets, UpdateTargets);
                foreach (TransformCommand cmd in _moveCommands)
                {
                    if (cmd.EndEdition())
                    {
                        _undoManager.AddCommand(cmd);
                    }
                }
                _undoManager.AddCommand(UpdateTargets, UpdateTargets);
            }

            OnEndDrag.Invoke(Target);
            return;

            void UpdateTargets()
            {
                if (CurrentHandle != null)
                {
                    CurrentHandle.Targets = null;
                    // Clearing and then reassigning makes the handle pick up the targets again
                    // even when the array is the same object.
                    CurrentHandle.Targets = _targets;
                }
            }
        }

        /// <summary>
        /// Repeats and unbound tools are ignored, except None. None deactivates the current handle
        /// and activates nothing.
        /// </summary>
        public void SetTool(RuntimeTool tool)
        {
            if (tool == CurrentTool)
                return;
    
            if (!_tools.TryGetValue(tool, out var binding) && tool != RuntimeTool.None)
                return;
    
            if (CurrentTool != RuntimeTool.None)
                SetToolState(CurrentTool, false);
    
            CurrentTool = tool;
    
            if (CurrentTool != RuntimeTool.None)
            {
                SetToolState(CurrentTool, true);
                // Reached only for bound tools, so binding is the one found by TryGetValue.
                binding.Handle.Targets = _targets;
            }
    
            OnChangeTool?.Invoke(tool);
        }

        private void SetToolState(RuntimeTool tool, bool enable)
        {
            if (_tools.TryGetValue(tool, out var binding))
                binding.IsHandleActive = enable;
        }

        private void SelectionChanged(IReadOnlyCollection<Transform> selection)
        {
            // No targets are set when the selection is empty or any item has its gizmo disabled;
            // for example, three selected items with one disabled leave the gizmo hidden.
            Transform[] value = null;
            if (selection.Count > 0)
            {
                if (selection.All(target => target.GizmoEnabled()))
                    value = selection.ToArray();
            }
            Internal_SetTarget(value);
        }

        /// <summary>
        /// Because of params, a single Transform arrives wrapped in a one-element array, while a
        /// null Transform[] arrives as null.
        /// </summary>
        private void Internal_SetTarget(params Transform[] value)
        {
            // Only checks that an array exists, not its contents.
            _hasTarget = value != null;
            _targets   = value;
            if (Target == null)
            {
                SetToolState(CurrentTool, false);
                return;
            }

            if (CurrentHandle != null)
            {
                SetToolState(CurrentTool, true);
                CurrentHandle.Targets = _targets;
            }
        }

        #endregion
    }

    [Serializable]
    public class ToolBinding
    {
        public RuntimeTool Id = RuntimeTool.Move;
        public KeyCode Key = KeyCode.W;
        [CanBeNull]
        public BaseHandle Handle;
        public bool CanBeUsed = true;

        /// <summary>
        /// Active means the handle's GameObject is activeSelf; with no handle it reads false and
        /// writes do nothing.
        /// </summary>
        public bool IsHandleActive
        {
            get => Handle != null && Handle.gameObject.activeSelf;
            set
            {
                if (Handle != null)
                {
                    Handle.gameObject.SetActive(value);
                }
            }
        }
    }
}
