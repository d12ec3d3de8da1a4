using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A selectable button: a click flips its selection. In a <see cref="RadioGroup"/>, selecting
    /// one button deselects the others.
    /// </summary>
    public class RadioButton : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent OnSelected = new UnityEvent();
        public UnityEvent OnDeselected = new UnityEvent();

        private RadioGroup _group;
        private bool _started;
        private bool _startSelect;
        private bool _startRaiseEvents;
        private bool _hasStartState;

        public bool IsSelected { get; private set; }

        public void SetGroup(RadioGroup group)
        {
            _group?.Unregister(this);
            _group = group;
            _group?.Register(this);
        }

        /// <summary>
        /// Does nothing when the selection is already as asked.
        /// </summary>
        public void SetSelected(bool select, bool raiseEvents)
        {
            if (IsSelected == select)
                return;

            IsSelected = select;
            if (select)
                _group?.ButtonSelected(this, raiseEvents);

            if (!raiseEvents)
                return;
            if (select)
                OnSelected.Invoke();
            else
                OnDeselected.Invoke();
        }

        /// <summary>
        /// Acts as a click: flips the selection.
        /// </summary>
        public void Select(bool raiseEvents)
        {
            SetSelected(!IsSelected, raiseEvents);
        }

        /// <summary>
        /// Applies the selection when the button starts, or at once if it already has.
        /// </summary>
        public void SelectOnStart(bool select, bool raiseEvents)
        {
            if (_started)
            {
                SetSelected(select, raiseEvents);
                return;
            }
            _hasStartState = true;
            _startSelect = select;
            _startRaiseEvents = raiseEvents;
        }

        private void Start()
        {
            _started = true;
            if (_hasStartState)
                SetSelected(_startSelect, _startRaiseEvents);
        }

        private void OnDestroy()
        {
            _group?.Unregister(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Select(true);
        }
    }
}
