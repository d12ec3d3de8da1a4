/*
 * Base for undo-aware UI inputs over a Selectable component. _storedValue holds the last committed
 * value. When a subclass calls Internal_SaveUndo, SaveUndo records a command from that stored
 * value to the current one, then refreshes the snapshot. Undo and redo replay values through
 * ForceInput, which sets them without change notification, so replaying records no new commands.
 * Subclasses supply reading, silent writing and when to save.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public abstract class UndoInput<TValue, TField> : MonoBehaviour, IUndoInput where TField : Selectable
    {
        /// <summary>
        /// Passed with each command to the undo manager as its group name.
        /// </summary>
        [SerializeField] private string _undoGroup = string.Empty;

        private TField _input;
        private IUndoManager _undo;

        private TValue _storedValue;

        public Boolean Interactable
        {
            get => Input.interactable;
            set => Input.interactable = value;
        }

        public TValue Value
        {
            get => GetValue();
            set => Internal_SetValue(value);
        }

        public String UndoGroup => _undoGroup;

        public ICustomPropertyUndo CustomUndo { get; set; }

        public TField Input => Internal_GetInputField();
        public TValue StoredValue => _storedValue;

        protected abstract TValue GetValue();

        protected abstract void Internal_SetValueWithoutNotify(TValue value);

        public void Constructor(IUndoManager undo)
        {
            // Once a manager is set, later calls change nothing.
            if(_undo == null)
            {
                _undo = undo;
            }
        }

        protected virtual void Awake()
        {
            Constructor(UndoManager.Instance);
        }

        protected virtual void OnEnable()
        {
            // Re-enabling takes the current value as the new baseline, so values set while
            // inactive produce no undo entry.
            StoreCurrentValue();
        }

        public void SetValueWithoutNotify(TValue input)
        {
            Internal_SetValueWithoutNotify(input);
            StoreCurrentValue();
        }

        public void SaveUndo(TValue previousValue)
        {
            // Example: with stored "1" and current "2", do sets "2", undo sets "1", and the
            // baseline becomes "2".
            var newValue = Value;
            if(CustomUndo != null)
            {
                var action = CustomUndo.SaveUndo();
                _undo.AddCommand(() =>
                {
                    ForceInput(newValue);
                    action.Invoke(UndoTask.Do);
                    // Custom state is snapshotted again after each replay so the next edit is
                    // compared against it.
                    CustomUndo.StoreCurrentValue();
                },
                () =>
                {
                    ForceInput(previousValue);
                    action.Invoke(UndoTask.Undo);
                    CustomUndo.StoreCurrentValue();

                },
                false,
                _undoGroup);
            }
            else
            {
                _undo.AddCommand(() =>
                {
                    ForceInput(newValue);
                },
                () =>
                {
                    ForceInput(previousValue);
                },
                false,
                _undoGroup);
            }
            StoreCurrentValue();
        }

        protected virtual void ForceInput(TValue value)
        {
            SetValueWithoutNotify(value);
            StoreCurrentValue();
            // Hook for subclasses, run after a replayed value is applied.
            OnApplyInput();
        }

        protected virtual void OnApplyInput()
        {

        }

        protected virtual void Internal_SetValue(TValue value)
        {
            SetValueWithoutNotify(value);
        }

        protected virtual void StoreCurrentValue()
        {
            _storedValue = Value;
            CustomUndo?.StoreCurrentValue();
        }

        protected void Internal_SaveUndo()
        {
            SaveUndo(_storedValue);
        }

        private TField Internal_GetInputField()
        {
            if (_input == null)
            {
                _input = GetComponent<TField>();
            }
            return _input;
        }
    }
}
