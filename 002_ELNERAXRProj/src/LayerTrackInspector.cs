/*
 * Lets a layer track choose its layer from its target manager's layers, shown by name in a combo
 * box. Init caches the layer list and matching names once, and a combo box index is a position in
 * both.
 */
using ELNERA.XRProjBase;
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(LayerTrack))]
	public class LayerTrackInspector : AutoInspector<LayerTrack>
	{
		private IReadOnlyList<XRLayer> _layers;

		private string[] _names;

		public override void Init(object component)
		{
			// The component arrives as an object array, and only the first track's manager
			// supplies the cached layers and names.
			var manager = ((LayerTrack)((object[])component)[0]).Target;

			// With no manager, _layers and _names are empty.
			if (manager != null)
			{
				_layers = manager.Layers;
				_names = _layers.Select(l => l.Name).ToArray();
			}
			else
			{
				_layers = new XRLayer[0];
				_names = new string[0];
			}

			base.Init(component);
		}

		protected override void Internal_Build()
		{
			AddProperty<ComboBoxProperty>("Layer", GetIndex, SetIndex, false).SetNamesFunction(GetNames);
		}

		private void SetIndex(object instance, object value)
		{
			var index = (int)value;
			// The index is a position in the list cached at Init, not a layer id; the stored value
			// is that layer's Id.
			Cast(instance).LayerId = _layers[index].Id;
		}

		private object GetIndex(object instance)
		{
			var id = Cast(instance).LayerId;
			// An id with no matching layer, or an empty layer list, is shown as the first entry.
			return Math.Max(FindIndex(id), 0);
		}

		private int FindIndex(string id)
		{
			for (int i = 0; i < _layers.Count; i++)
			{
				if (_layers[i].Id == id)
					return i;
			}

			return -1;
		}

		private string[] GetNames()
		{
			return _names;
		}
	}
}
