/*
 * Base for drawers bound to a member. It writes input changes to every instance and raises
 * OnChangeValue. When the property watches changes, LateUpdate pulls the member's current value
 * back into the input.
 */
using System;
using UnityEngine.EventSystems;

namespace ELNERA.XRProj
{
    public abstract class MemberPropertyDrawer : InspectorPropertyDrawer
    {
        public event OnPropertyChangedDelegate OnChangeValue;

        public abstract Type PropertyType { get; }

        protected MemberProperty Property => (MemberProperty)base.Property;

        /// <summary>
        /// Refresh is skipped for multiple instances, and also while any child of this drawer is
        /// selected, so text being entered is not overwritten.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (Property == null)
            {
                return;
            }

            if (!Property.WatchChanges || Instances.Length > 1)
            {
                return;
            }

            var selectedInput = EventSystem.current.currentSelectedGameObject;
            if (selectedInput != null && selectedInput.transform.IsChildOf(transform))
            {
                return;
            }

            var element = Property.Get(Instances[0]);
            var value = GetInputValue();
            // A null member value clears the input only if the input is not already null.
            // Otherwise the input is rewritten only when Equals reports a difference.
            if (element == null)
            {
                if (value != null)
                {
                    SetInputValue(null);
                }

                return;
            }

            if (!element.Equals(value))
            {
                SetInputValue(element);
            }
        }

        protected virtual void OnValueChanged(object value) => SetValueForInstances(value);

        protected void ReportValueChanged() => OnChangeValue?.Invoke(Property);

        /// <summary>
        /// Instances are written in order, and OnChangeValue is raised once after all of them
        /// rather than once per instance.
        /// </summary>
        protected void SetValueForInstances(object value)
        {
            foreach (var instance in Instances)
            {
                Property.Set(instance, value);
            }

            ReportValueChanged();
        }

        public abstract object GetInputValue();
        public abstract void SetInputValue(object value);
    }
}
