/*
 * Inspector for XRModelPart with an IsInteractable toggle, labeled and bound by the same name,
 * with change watching on.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(XRModelPart))]
	public class XRModelPartInspector : AutoInspector<XRModelPart>
	{
		protected override void Internal_Build()
		{
			string name = nameof(XRModelPart.IsInteractable);
			this.AddProperty<GenericProperty<bool>>(name, name)
				.WatchChanges = true;
		}
	}
}
