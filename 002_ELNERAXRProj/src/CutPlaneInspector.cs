/*
 * Inspector for CutPlane with an IsActive toggle watched for changes, plus Center and Invert
 * buttons that call the matching method on each instance visited by IterateInstances.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(CutPlane))]
	public class CutPlaneInspector : AutoInspector<CutPlane>
	{
		protected override void Internal_Build()
		{
			this.AddProperty<GenericProperty<bool>>(nameof(CutPlane.IsActive))
				.WatchChanges = true;
			AddProperty(new ButtonProperty("Center", OnCenter));
			AddProperty(new ButtonProperty("Invert", OnInvert));
		}

		private void OnInvert()
		{
			IterateInstances(i => i.Invert());
		}

		private void OnCenter()
		{
			IterateInstances(i => i.Center());
		}
	}
}
