/*
 * Base row for selectable list items. Subclasses bind their control in SetupToggle, which Awake
 * calls, and route its changes into SelectionChanged. SelectionChanged forwards the item id and
 * new state to the single listener the view installs; SetSelectionListener replaces any earlier
 * one.
 */
using System;

namespace ELNERA.BaseUnity {
    public abstract class ToggleListItem<TId, TData, TSelectable, TGroup> : ListViewItem<TId, TData> {
        public TSelectable SelectToggle;

        private bool _ignoreUIEvents;
        public abstract bool Selected { get; set; }

        public void SetSelected(bool select, bool raiseEvents) {
            // Suppression works only because the control raises its change event synchronously
            // inside the Selected setter, before the flag is reset.
            _ignoreUIEvents = !raiseEvents;
            Selected = select;
            _ignoreUIEvents = false;
        }

        public abstract void SetGroup(TGroup group);

        private Action<TId, bool> _onSelectionChanged;

        protected virtual void Awake() {
            SetupToggle();
        }

        public void SetSelectionListener(Action<TId, bool> onSelectionChanged) {
            _onSelectionChanged = onSelectionChanged;
        }

        protected virtual void SelectionChanged(bool selected) {
            if (_ignoreUIEvents)
                return;

            _onSelectionChanged?.Invoke(Info.Id, selected);
        }
        protected     abstract void SetupToggle();
    }
}
