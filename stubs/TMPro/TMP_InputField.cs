// Stand-in for TMPro.TMP_InputField: holds its text and raises its events (value changed, submit,
// end edit, select, deselect); there is no keyboard, so a caller types by setting text, which a
// read-only field refuses (SetTextWithoutNotify still sets it, as a script does).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_InputField : Selectable, ISubmitHandler, ISelectHandler, IDeselectHandler
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private TMP_Text m_TextComponent;

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();

        public LineType lineType { get; set; }
        public bool isFocused { get; private set; }
        public int caretPosition { get; set; }
        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }

        public bool readOnly { get; set; }
        /// <summary>
        /// Here a read-only field ignores the setter. In TextMesh Pro, readOnly only stops typing,
        /// and setting text from a script still changes the field and notifies listeners.
        /// </summary>
        public string text { get => m_Text; set { if (!readOnly) SetText(value, true); } }

        public void SetTextWithoutNotify(string input) { SetText(input, false); }

        private void SetText(string value, bool sendCallback)
        {
            value ??= string.Empty;
            if (value == m_Text) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = value;
            caretPosition = Math.Min(caretPosition, value.Length);
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        public void ActivateInputField()
        {
            if (isFocused) return;
            isFocused = true;
            onSelect.Invoke(m_Text);
        }

        private void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
            else ActivateInputField();
        }

        public virtual void OnSelect(BaseEventData eventData) { ActivateInputField(); }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            onDeselect.Invoke(m_Text);
        }

        /// <summary>The Enter key: ends the edit and submits the text.</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            DeactivateInputField();
            onSubmit.Invoke(m_Text);
        }
    }
}
