/*
 * Binds a Unity Toggle. Selected maps to isOn, whose setter raises onValueChanged when the value
 * changes, and that event reaches SelectionChanged. SetGroup assigns the ToggleGroup.
 */
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELNERA.BaseUnity {
    public abstract class UnityToggleListItem<TId, TData> : ToggleListItem<TId, TData, Toggle, ToggleGroup> {
        public override bool Selected {
            get => SelectToggle.isOn;
            set => SelectToggle.isOn = value;
        }

        public override void SetGroup(ToggleGroup group) {
            SelectToggle.group = group;
        }

        protected override void SetupToggle() {
            SelectToggle.onValueChanged.AddListener(SelectionChanged);
        }
    }
}
