/*
 * Builds the inspector for a trigger activation action: the trigger component, a sub-inspector for
 * its condition, and hint toggles. Some toggles appear only when the action's own checks allow
 * them.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(TriggerActivationAction))]
	public class TriggerActivationActionInspector : AutoInspector<TriggerActivationAction>
	{
		protected override void Internal_Build()
		{
			AddProperty<ComponentProperty<TriggerObject>>(nameof(TriggerActivationAction.Trigger));
			AddSubInspector(nameof(TriggerActivationAction.Condition));

			AddProperty<GenericProperty<bool>>(nameof(TriggerActivationAction.Hints));
			// Shown only when HintsOnTarget returns true.
			AddProperty<GenericProperty<bool>>(nameof(TriggerActivationAction.HighlightObject),
				condition: instance => Cast(instance).HintsOnTarget());

			// The arrow pointer and area highlight toggles appear only while Hints is on.
			AddProperty<GenericProperty<bool>>(nameof(TriggerActivationAction.UseArrowPointer),
                condition: instance => Cast(instance).Hints);
            AddProperty<GenericProperty<bool>>(nameof(TriggerActivationAction.HighlightArea),
	            condition: instance => Cast(instance).Hints);

            // The area mode appears only when DoHighlightTrigger returns true.
            AddProperty<EnumProperty>(nameof(TriggerActivationAction.AreaMode), 
	            condition: instance => Cast(instance).DoHighlightTrigger());
		}
	}
}
