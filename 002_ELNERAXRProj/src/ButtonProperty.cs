/*
 * Describes a clickable inspector entry: OnClick is the action to run and ValidateFunction an
 * optional condition delegate, null when not passed, both held for whatever draws the button.
 */
using System;

namespace ELNERA.XRProj
{
    public class ButtonProperty : InspectorProperty
    {
        public InspectorConditionDelegate ValidateFunction { get; set; }
        public Action OnClick { get; set; }

        public ButtonProperty(string name, Action onClick, InspectorConditionDelegate validateFunction = null) :
            base(name)
        {
            Name = name;
            ValidateFunction = validateFunction;
            OnClick = onClick;
        }
    }
}
