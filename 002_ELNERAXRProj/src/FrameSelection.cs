/*
 * Updates the frame selection when a keyframe is clicked, applying the change on pointer release
 * and only if no drag started in between. Click down arms the release and, with Shift held,
 * remembers the frame list used for range selection; a begin drag disarms it. On release, left
 * Control toggles the frame, Shift with an existing selection selects a range from the first
 * selected frame, and otherwise the frame alone is selected, all inside one frame-type selection
 * modification.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class FrameSelection : MonoBehaviour
    {
        [Inject] private ITimelineSelection _selection;
        [Inject] private IEventSystem _eventSystem;
        [Inject] private IUndoManager _undoManager;
        [Inject] private AnimationsView _animView;

        private UIFrameList _frameList;
        /// <summary>
        /// Set on click down and cleared on begin drag, so a click that turns into a drag leaves
        /// the selection as it was.
        /// </summary>
        private bool _usePointerUp;

        public bool Control => UnityEngine.Input.GetKey(KeyCode.LeftControl);

        public bool Shift => UnityEngine.Input.GetKey(KeyCode.LeftShift);

        public bool Alt => UnityEngine.Input.GetKey(KeyCode.LeftAlt);

        public int SelectedCount => _selection.Count;

        private bool IsSelected(TimelineNode item)
        {
            return _selection.Contains(item);
        }

        private void Awake() => SetupEvents();

        /// <summary>
        /// Handles selection based on Ctrl/Shift
        /// </summary>
        /// <param name="item">Selected Item</param>
        private void Selection(TimelineNode item)
        {
            ModifySelection(() =>
            {
                if (Control)
                {
                    Toggle(item);
                }
                else if (Shift && SelectedCount > 0)
                {
                    ShiftSelect(item);
                }
                else
                {
                    SingleSelect(item);
                }
            });
        }

        private void SingleSelect(TimelineNode item)
        {
            _selection.Clear();
            _selection.Add(item);
        }

        private void ShiftSelect(TimelineNode last)
        {
            // The first selected node is the anchor. After the selection is cut back to it, each
            // node returned by SelectInBetweens is toggled: any node other than the anchor is
            // added, and the anchor, if returned, is removed. The clicked node is added last.
            var first = _selection[0];
            _selection.Clear();
            _selection.Add(first);

            var selectionList = FrameSelectionHelpers.SelectInBetweens(first, last, _frameList);
            foreach (var item in selectionList)
            {
                if (IsSelected(item.Data))
                {
                    _selection.Remove(item.Data);
                }
                else
                {
                    _selection.Add(item.Data);
                }
            }

            _selection.Add(last);
        }

        private void Toggle(TimelineNode item)
        {
            if (IsSelected(item))
            {
                _selection.Remove(item);
            }
            else
            {
                _selection.Add(item);
            }
        }

        private void ModifySelection(System.Action action)
        {
            // All changes from one click are applied as one modification of the frame selection.
            _selection.Modify(SelectionType.FRAME, action);
        }

        private void SetupEvents()
        {
            _eventSystem.AddListener<OnFrameClickDown>(OnFrameClickDown);
            _eventSystem.AddListener<OnFrameClickUp>(OnFrameClickUp);
            _eventSystem.AddListener<OnFrameBeginDrag>((data) => { _usePointerUp = false; });
        }

        public void OnFrameClickDown(OnFrameClickDown onFrameClickDown)
        {
            _usePointerUp = true;
            
            if (Shift)
            {
                _frameList = onFrameClickDown.FrameItem.FrameList;
            }
        }

        public void OnFrameClickUp(OnFrameClickUp onFrameClickUp)
        {
            if (_usePointerUp)
            {
                Selection(onFrameClickUp.FrameItem.Data);
            }
        }
    }
}
