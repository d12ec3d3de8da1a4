/*
 * Step inspector that puts a StaticDuration number field before the activation and template
 * fields. When that value changes, it asks the procedures view to update its tracks, so the step's
 * length on the timeline follows it.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using Zenject;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(StaticTaskStep))]
	public class StaticTaskStepInspector : BaseTaskStepInspector<StaticTaskStep>
	{
		[Inject] private ProceduresView _view;

		protected override void Internal_Build()
		{
			AddProperty<NumberProperty>(nameof(StaticTaskStep.StaticDuration));
			base.Internal_Build();
		}

		protected override void OnChangePropertyValue(MemberProperty property)
		{
			base.OnChangePropertyValue(property);

			if (property.Name == nameof(StaticTaskStep.StaticDuration))
				_view.UpdateTracks();
		}
	}
}
