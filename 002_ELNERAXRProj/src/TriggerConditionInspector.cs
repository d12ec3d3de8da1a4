/*
 * Inspector for trigger conditions that shows the mode field and, depending on the mode, also
 * shows MustLook and Target.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Inspector for <see cref="TriggerCondition"/>
    /// </summary>
    [InspectorFor(typeof(TriggerCondition))]
    public class TriggerConditionInspector : AutoInspector<TriggerCondition>
    {
        protected override void Internal_Build()
        {
            AddProperty<EnumProperty>("TriggerMode", "Mode");

            // for "Look" (default):
            AddProperty<GenericProperty<bool>>(nameof(TriggerCondition.MustLook), condition: ShowMustLook);

            // for "Click":
            // nothing

            // for "Trigger":
            // and for "look":
            AddProperty<ComponentProperty<XRObject>>(nameof(TriggerCondition.Target),
                condition: ShowObject);
        }

        private bool ShowMustLook(object instance) =>
            Cast(instance).Mode == TriggerMode.Look;

        /// <summary>
        /// Target is shown in Input mode, or in Look mode only when MustLook is set. In any other
        /// mode it stays hidden.
        /// </summary>
        private bool ShowObject(object instance)
        {
            TriggerCondition condition = Cast(instance);
            return condition.Mode == TriggerMode.Input ||
                   (condition.Mode == TriggerMode.Look && condition.MustLook);
        }
    }
}
