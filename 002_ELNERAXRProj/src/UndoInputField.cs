/*
 * Undo-aware TMP_InputField that raises its end-edit and change events again. It records undo
 * either on submit or, in the default save mode, half a second after the last edit. Undo and redo
 * replay text through ForceInput, which raises both events so listeners see the restored value.
 */
using ELNERA.BaseUnity;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(TMP_InputField))]
    public class UndoInputField : UndoInput<String, TMP_InputField>
    {
        public TMP_InputField.SubmitEvent onEndEdit { get; } = new TMP_InputField.SubmitEvent();
        public TMP_InputField.OnChangeEvent onValueChanged { get; } = new TMP_InputField.OnChangeEvent();

        [SerializeField] private UndoSaveMode _undoSaveMode;

        public UndoSaveMode UndoSaveMode
        {
            get { return _undoSaveMode; }
            set { _undoSaveMode = value; }
        }

        private Single _lastEditTime;

        protected override void Awake()
        {
            base.Awake();

            // Already set by base.Awake unless that got null; a manager once set is not replaced.
            Constructor(UndoManager.Instance);

            Input.onEndEdit.AddListener(OnEndEdit);
            Input.onValueChanged.AddListener(OnValueChanged);
        }

        private void Update()
        {
            // Debounced saving runs only for the enum's default (zero) mode.
            if (UndoSaveMode != default(UndoSaveMode)) return;

            if(Time.time - _lastEditTime >= 0.5f)
            // Saves undo if there was a change from last undo, after 0.5 seconds since last edit
            {
                // Example: edits at 3.0 s and 3.2 s give one command at about 3.7 s that covers
                // both.
                if (StoredValue != Value) Internal_SaveUndo();
            }
        }

        protected override String GetValue()
        {
            return Input.text;
        }

        protected override void Internal_SetValueWithoutNotify(String value)
        {
            Input.SetTextWithoutNotify(value);
        }

        protected override void ForceInput(String value)
        {
            base.ForceInput(value);
            onEndEdit.Invoke(value);
            onValueChanged.Invoke(value);
        }

        protected override void OnApplyInput()
        {
            base.OnApplyInput();
            // Puts the caret after the restored text.
            Input.caretPosition = Value.Length;
        }

        protected override void Internal_SetValue(String value)
        {
            Internal_SetValueWithoutNotify(value);
            // A set from code counts as an edit: it is saved at once in OnSubmit mode, otherwise
            // by the timer.
            _lastEditTime = Time.time;

            if (_undoSaveMode == UndoSaveMode.OnSubmit)
            {
                Internal_SaveUndo();
            }
        }

        private void OnEndEdit(String value)
        {
            if (_undoSaveMode == UndoSaveMode.OnSubmit)
            {
                Internal_SaveUndo();
            }
            onEndEdit.Invoke(value);
        }

        private void OnValueChanged(String value)
        {
            onValueChanged.Invoke(value);

            // Edits that return the text to the stored value do not restart the timer.
            if(value != StoredValue)
            {
                _lastEditTime = Time.time;
            }
        }
    }
}
