/*
 * Extension helpers that route an XRLayerItem's layer registration and lookup through the item's
 * own LayerManager.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	public static class XRLayerItemEditorExtensions
	{
		public static IEnumerable<string> GetLayersWithoutDefault(this XRLayerItem item)
		{
			return item.LayerManager.GetItemLayers(item)
				.Where(l => l != XRLayerManager.DEFAULT_LAYER_ID);
		}
		
		public static void UnregisterFromManager(this XRLayerItem item)
		{
			item.LayerManager.UnregisterItem(item);
		}
		
		public static void RegisterWithLayers(this XRLayerItem item, IEnumerable<string> layers)
		{
			// Registers the item before adding it to the given layers.
			item.LayerManager.RegisterItem(item);
			item.AddToLayers(layers);
		}

		public static void AddToLayers(this XRLayerItem item, IEnumerable<string> layers)
		{
			foreach (var layerId in layers)
			{
				item.LayerManager.AddItemToLayer(item, layerId);
			}
		}
	}
}
