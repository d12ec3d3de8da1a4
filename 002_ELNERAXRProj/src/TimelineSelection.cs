/*
 * Holds the timeline's current selection of nodes together with a selection type, and turns each
 * change made through Modify into an undo step. Modify snapshots the list and drops the old
 * contents when the type changes. It then runs the caller's action and records the before and
 * after snapshots as one undo command before raising the change. Undo and redo replay a snapshot
 * through ForceSelection, which raises the same notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class TimelineSelection : ITimelineSelection, IEnumerable<TimelineNode>
    {
        /// <summary>
        /// Listeners receive this list itself, not a copy, so they see any later changes.
        /// </summary>
        private readonly List<TimelineNode> _selected = new();
        /// <summary>
        /// Snapshot taken at the start of Modify and used as the undo target.
        /// </summary>
        private List<TimelineNode> _savedSelection;
        private SelectionType _savedType;

        private IUndoManager _undoManager;
        private IEventSystem _eventSystem;

        public SelectionType Type { get; private set; }

        public event SelectionChangeDelegate OnSelectionChanged;

        public IReadOnlyList<TimelineNode> Selected => _selected;

        public int Count => _selected.Count;

        public TimelineNode this[int i] => _selected[i];

        #region Dependency Injection

        [Inject]
        public void Constructor(IUndoManager undoManager, IEventSystem eventSystem)
        {
            _undoManager = undoManager;
            _eventSystem = eventSystem;
        }

        #endregion

        public bool Contains(TimelineNode selectable) => _selected.Contains(selectable);

        /// <summary>
        /// Change the current selection with undo step
        /// </summary>
        /// <param name="type">Type of selection</param>
        /// <param name="action">Action to make the selection</param>
        public void Modify(SelectionType type, Action action)
        {
            StartSelectionRecord();
            // Switching from one type to another discards the old selection; when the current type
            // is NONE, nothing is cleared.
            if (Type != SelectionType.NONE && !Type.Equals(type))
            {
                _selected.Clear();
            }
            Type = type;

            // The action is expected to use Add, Remove or Clear, none of which raises anything by
            // itself.
            action();
            StopSelectionRecord();

            SelectionChanged();
        }

        #region Utils

        /// <summary>
        /// Duplicates are ignored. Like the other edit helpers, this raises no event and records no
        /// undo step, so call it inside Modify or follow it with ReportSelectionChanged.
        /// </summary>
        public void Add(TimelineNode selectable)
        {
            if (_selected.Contains(selectable))
            {
                return;
            }
            _selected.Add(selectable);
        }

        public void Add(IEnumerable<TimelineNode> selectable)
        {
            // Only items not already selected are appended.
            _selected.AddRange(
                selectable.Where(item => !_selected.Contains(item)));
        }

        public void Remove(TimelineNode selectable)
        {
            _selected.Remove(selectable);
        }

        public void Clear()
        {
            _selected.Clear();
        }
        #endregion

        /// <summary>
        /// Unlike SelectionChanged, this does not reset the type of an empty selection to NONE.
        /// </summary>
        public void ReportSelectionChanged()
        {
            OnSelectionChanged?.Invoke(_selected, Type);
            _eventSystem.Invoke(new TimelineSelectionChanged(_selected, Type));
        }

        #region Records

        private void StartSelectionRecord()
        {
            _savedSelection = CloneSelection();
            _savedType = Type;
        }

        private void StopSelectionRecord()
        {
            // Both snapshots are new lists, so the closures keep the exact before and after
            // contents even as _selected changes later.
            var selection = CloneSelection();
            var target = _savedSelection;

            var type = Type;
            var oldType = _savedType;

            // Redo reapplies the new list and type; undo restores the saved ones.
            Action performAction = () => ForceSelection(selection, type);
            Action undoAction = () => ForceSelection(target, oldType);

            _undoManager.AddCommand(performAction, undoAction, false, "Selection");
        }

        #endregion

        #region  Changes

        private void SelectionChanged()
        {
            // An empty selection always reports the type NONE to listeners.
            if (Count == 0)
            {
                Type = SelectionType.NONE;
            }
            OnSelectionChanged?.Invoke(_selected, Type);
            _eventSystem.Invoke(new TimelineSelectionChanged(_selected, Type));
        }

        private void ForceSelection(IEnumerable<TimelineNode> selection, SelectionType type)
        {
            Type = type;
            // Replaces the contents wholesale and records no undo step, so replaying undo or redo
            // adds no new steps.
            _selected.Clear();
            foreach (TimelineNode drawable in selection)
            {
                _selected.Add(drawable);
            }

            SelectionChanged();
        }

        private List<TimelineNode> CloneSelection()
        {
            return new(_selected);
        }

        #endregion


        #region Enumerator

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _selected.GetEnumerator();
        }

        IEnumerator<TimelineNode> IEnumerable<TimelineNode>.GetEnumerator()
        {
            return _selected.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Event-system message carrying the same list reference and type as the C# event.
    /// </summary>
    public readonly struct TimelineSelectionChanged : IEvent
    {
        public SelectionType selectionType { get; }
        public IReadOnlyList<TimelineNode> selectedItems { get; }

        public TimelineSelectionChanged(IReadOnlyList<TimelineNode> selectedItems, SelectionType selectionType)
        {
            this.selectionType = selectionType;
            this.selectedItems = selectedItems;
        }
    }
}
