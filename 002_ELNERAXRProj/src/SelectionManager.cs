/*
 * Holds the ordered list of selected transforms and tells ISelectable components when they are
 * added or removed. Add, Remove and Clear change the list silently; Modify wraps such changes,
 * records a before/after snapshot as one undoable command in the Selection group when the set
 * changed, and publishes the change events. Undo and redo replay snapshots through ForceSelection,
 * which bypasses recording.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ELNERA.XRPlatform;
using UnityEngine;
using Zenject;
using ELNERA.XRProj.Events;

namespace ELNERA.XRProj
{
    public abstract class CustomSelection : MonoBehaviour
    {
        public abstract bool RayCast(Ray ray, out Vector3 hitPoint);

        public abstract Bounds GetViewBounds(Camera cam);
    }
    
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class SelectionManager : MonoBehaviour, IEnumerable<Transform>, ISelectionManager
    {
        /// <summary>
        /// Keeps insertion order and never holds duplicates, because Add checks Contains first.
        /// </summary>
        private readonly List<Transform> _selected = new List<Transform>();
        public IReadOnlyList<Transform> Selected => _selected;

        public event Action<IReadOnlyList<Transform>> OnSelectionChanged;

        /// <summary>
        /// Snapshot taken at the start of each Modify; it is null until the first call.
        /// </summary>
        private List<Transform> _savedSelection;

        private IUndoManager _undoManager;
        private IEventSystem _eventSystem;

        public const string SELECTION_GROUP = "Selection";

        #region Properties
        public int Count => Selected.Count;

        public Transform this[int i] => Selected[i];
        #endregion

        [Inject]
        public void Constructor(IUndoManager undoManager, IEventSystem eventSystem)
        {
            this._undoManager = undoManager;
            this._eventSystem = eventSystem;
        }

        public bool Contains(Transform selectable)
        {
            return Selected.Contains(selectable);
        }

        /// <summary>
        /// The command is recorded only when the set differs: {A,B} to {B,A} records nothing, while
        /// {A} to {A,B} records. Change events are raised in both cases. TransformItemSelected
        /// fires only when exactly one item remains and it was not selected before.
        /// </summary>
        public void Modify(Action action)
        {
            StartSelectionRecord();
            action();
            if (Count != _savedSelection.Count || _savedSelection.Any(t => !Contains(t)))
            {
                StopSelectionRecord();
            }
            ReportSelectionChanged();
            
            if (Count == 1 && !_savedSelection.Contains(_selected[0]))
                _eventSystem.Invoke<TransformItemSelected>(new TransformItemSelected(_selected[0]));
        }

        public void SingleSelect(Transform selectable)
        {
            Clear();
            Add(selectable);
        }

        /// <summary>
        /// OnSelected is called only for a transform newly added, not for one already selected.
        /// </summary>
        public void Add(Transform selectable)
        {
            if (Contains(selectable))
                return;

            _selected.Add(selectable);
            if (selectable.TryGetComponent(out ISelectable sel))
            {
                sel.OnSelected();
            }
        }

        public void Add(IEnumerable<Transform> selectable)
        {
            foreach (var t in selectable)
            {
                Add(t);
            }
        }

        public void Remove(Transform selectable)
        {
            // OnDeselected is called only when the transform was actually in the list.
            if (_selected.Remove(selectable) && selectable.TryGetComponent(out ISelectable sel))
                sel.OnDeselected();
        }

        public void Clear()
        {
            // Iterates backwards because each Remove shrinks the same list.
            for (int i = Selected.Count - 1; i >= 0; i--)
                Remove(Selected[i]);
        }

        private void StartSelectionRecord()
        {
            _savedSelection = CloneSelection();
        }

        private void StopSelectionRecord()
        {
            var selection = CloneSelection();
            var target = _savedSelection;
            // Redo applies the new snapshot and undo the old one. Both are separate copies, so
            // later changes to the live list do not alter them. False is passed because the
            // selection is already applied.
            _undoManager.AddCommand(() => 
                ForceSelection(selection)
                , () => ForceSelection(target), false,
                SELECTION_GROUP);
        }

        public void ReportSelectionChanged()
        {
            OnSelectionChanged?.Invoke(Selected);

            _eventSystem.Invoke<TransformSelectionChanged>(new TransformSelectionChanged(Selected));
        }

        /// <summary>
        /// Undo and redo use this path instead of Modify, so replaying a snapshot records no new
        /// command and fires no TransformItemSelected.
        /// </summary>
        private void ForceSelection(IReadOnlyList<Transform> newSelection)
        {
            Clear();
            Add(newSelection);
            ReportSelectionChanged();
        }

        private List<Transform> CloneSelection() => new(Selected);

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Selected.GetEnumerator();
        }

        IEnumerator<Transform> IEnumerable<Transform>.GetEnumerator()
        {
            return Selected.GetEnumerator();
        }
    }
}
