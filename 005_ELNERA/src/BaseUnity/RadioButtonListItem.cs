/*
 * Adapts a RadioButton to the toggle list item contract. Selected reads and writes the button's
 * selection, and SetGroup joins a RadioGroup. The button's select and deselect events feed
 * SelectionChanged.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
    public abstract class RadioButtonListItem<TId, TData> : ToggleListItem<TId, TData, RadioButton, RadioGroup> {
        public override bool Selected {
            get => SelectToggle.IsSelected;
            set => SelectToggle.SetSelected(value, true);
        }

        public override void SetGroup(RadioGroup group) {
            SelectToggle.SetGroup(group);
        }

        protected override void SetupToggle() {
            SelectToggle.OnSelected.AddListener(() => SelectionChanged(true));
            SelectToggle.OnDeselected.AddListener(() => SelectionChanged(false));
        }
    }
}
