/*
 * Registers XRRenderer with CanCopy false, so CanCopyComponent reports that XRRenderer components
 * cannot be copied.
 */
using ELNERA.XRSerializer;
using Sirenix.Utilities;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	public class XRRendererComponentCopy : CustomComponentCopy
	{
		public override System.Type TargetType => typeof(XRRenderer);

		public override bool CanCopy => false;
	}
}
