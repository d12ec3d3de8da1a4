/*
 * UI list of XRLayer entries keyed by string id, drawn as PropertiesLayerItem rows.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
	public class PropertiesLayerList : UIListView<string, XRLayer, PropertiesLayerItem> { }
}
