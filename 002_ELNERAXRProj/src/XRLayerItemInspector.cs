/*
 * Lists the layers that the first selected XRLayerItem belongs to. Each row can remove the item
 * from its layer through the layer manager, and the list is then rebuilt.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
	public class XRLayerItemInspector : ObjectInspector<XRLayerItem>
	{
		[SerializeField] private PropertiesLayerList _layerList = null;

		private XRLayerManager _manager;

		public override void Init(object comp)
		{
			base.Init(comp);


			// The list is cleared first so that rows from a previous target do not remain.
			ClearLayerDisplay();
			_manager = FirstTarget.LayerManager;
			PopulateLayerDisplay();
		}

		private void RemoveLayer(string id)
		{
			_layerList.RemoveItem(id);
			_manager.RemoveItemFromLayer(FirstTarget, id);
			UpdateLayersDisplay();
		}

		#region Layer List
		private void ClearLayerDisplay()
		{
			_layerList.Clear();
		}

		private void PopulateLayerDisplay()
		{
			var layers = _manager.GetItemLayers(FirstTarget);

			foreach (var layerId in layers)
			{
				XRLayer layer = _manager.GetLayer(layerId);
				// Each closure captures its own layerId, so a row's delete removes only that
				// layer.
				_layerList.AddItem(layer.Id, layer).OnDelete = () => RemoveLayer(layerId);
			}
		}

		private void UpdateLayersDisplay()
		{
			ClearLayerDisplay();
			PopulateLayerDisplay();
		}
		#endregion
	}
}
