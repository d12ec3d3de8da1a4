/*
 * List of XRMaterial entries keyed by int, drawn as PropertiesXRMaterialItem rows.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
	public class PropertiesMaterialList : DiListView<int, XRMaterial, PropertiesXRMaterialItem>
	{

	}
}
