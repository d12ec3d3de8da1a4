/*
 * Component drawer for XRMaterial that holds a PropertiesMaterialList. PopulateMaterialsList adds
 * the given material under key 0.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
	public class XRMaterialItemInspector : ComponentDrawer<XRMaterial>
	{
		[SerializeField] PropertiesMaterialList _materialList = null;

		public override void OnInit(XRMaterial comp)
		{
		}

		private void PopulateMaterialsList(XRMaterial comp)
		{
			_materialList.AddItem(0, comp);
		}
	}
}
