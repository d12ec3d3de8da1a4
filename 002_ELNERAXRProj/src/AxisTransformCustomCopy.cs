/*
 * Copy-paste rule for AxisTransform components that copies only LocalPosition and LocalRotation
 * and pastes them back by direct member assignment.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	public class AxisTransformCustomCopy : CustomComponentCopy
	{
		public override System.Type TargetType { get; } = typeof(AxisTransform);
		public override bool UseCustomPaste => true;
		
		protected override IEnumerable<string> GetMembers()
		{
			yield return "LocalPosition";
			yield return "LocalRotation";
		}
	}
}
