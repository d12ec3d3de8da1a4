/*
 * Copy rule for TransformFrame that copies the default serializable members except
 * _normalizedTime, which is left out of the copied data.
 */
using System.Collections.Generic;
using ELNERA.XRSerializer;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	public class TransformFrameCopy : CustomComponentCopy
	{
		public override System.Type TargetType => typeof(TransformFrame);
		
		public override IEnumerable<string> GetIgnoreMembers()
		{
			yield return "_normalizedTime";
		}
	}
}
