using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The layers of a scene. Every registered item is in the default layer ("DEFAULT") and in any
    /// other layers it is added to; its flags are those of all its layers together.
    /// </summary>
    public class XRLayerManager : XRComponent, IXRLayerManager
    {
        public const string DEFAULT_LAYER_ID = "DEFAULT";

        [SerializeField]
        private List<XRLayer> _layers = new List<XRLayer> { new XRLayer(DEFAULT_LAYER_ID, "Default") };

        [SerializeField]
        private CutPlane _cutPlane;

        public IReadOnlyList<XRLayer> Layers => _layers;

        public event Action<XRLayer> OnUpdateLayerFlags;

        public CutPlane CutPlane
        {
            get => _cutPlane;
            set => _cutPlane = value;
        }

        private XRLayer DefaultLayer => GetLayer(DEFAULT_LAYER_ID);

        public XRLayer GetLayer(string id)
        {
            return _layers.FirstOrDefault(l => l.Id == id);
        }

        public bool HasLayer(string id)
        {
            return GetLayer(id) != null;
        }

        public XRLayer CreateLayer(string name)
        {
            var layer = new XRLayer { Name = name };
            _layers.Add(layer);
            return layer;
        }

        public XRLayer CreateLayer(string id, string name)
        {
            var layer = new XRLayer(id, name);
            _layers.Add(layer);
            return layer;
        }

        /// <summary>
        /// The default layer cannot be deleted. The items of a deleted layer lose its flags.
        /// </summary>
        public void DeleteLayer(string id)
        {
            var layer = GetLayer(id);
            if (layer == null || layer.IsDefaultLayer())
            {
                return;
            }

            _layers.Remove(layer);
            foreach (var item in layer.Items.ToList())
            {
                ApplyLayerFlags(item);
            }
        }

        /// <summary>
        /// Moves a layer in the order; the default layer stays first and is not moved. Returns
        /// the layer's index after the move.
        /// </summary>
        public int MoveLayer(XRLayer layer, MoveLayerAction action)
        {
            var index = _layers.IndexOf(layer);
            if (index < 0 || layer.IsDefaultLayer())
                return index;

            var first = _layers[0].IsDefaultLayer() ? 1 : 0;
            var last = _layers.Count - 1;
            var target = action switch
            {
                MoveLayerAction.GoToTop => first,
                MoveLayerAction.GoToBottom => last,
                MoveLayerAction.MoveUp => Math.Max(first, index - 1),
                _ => Math.Min(last, index + 1)
            };

            _layers.RemoveAt(index);
            _layers.Insert(target, layer);
            return target;
        }

        public void RegisterItem(XRLayerItem item)
        {
            item.LayerManager = this;
            DefaultLayer?.AddItem(item);
            ApplyLayerFlags(item);
        }

        /// <summary>
        /// Removes the item from every layer.
        /// </summary>
        public void UnregisterItem(XRLayerItem item)
        {
            foreach (var layer in _layers)
            {
                layer.RemoveItem(item);
            }

            item.LayerManager = null;
        }

        public void AddItemToLayer(XRLayerItem item, string layerId)
        {
            var layer = GetLayer(layerId);
            if (layer == null)
            {
                return;
            }

            layer.AddItem(item);
            ApplyLayerFlags(item);
        }

        public void RemoveItemFromLayer(XRLayerItem item, string layerId)
        {
            var layer = GetLayer(layerId);
            if (layer == null || layer.IsDefaultLayer())
            {
                return;
            }

            layer.RemoveItem(item);
            ApplyLayerFlags(item);
        }

        public IEnumerable<string> GetItemLayers(XRLayerItem item)
        {
            return _layers.Where(l => l.ContainsItem(item)).Select(l => l.Id);
        }

        /// <summary>
        /// Sets a layer's flags and applies them to its items; an unknown id does nothing.
        /// </summary>
        public void SetFlags(string layerId, XRLayerFlag flags)
        {
            var layer = GetLayer(layerId);
            if (layer == null)
            {
                return;
            }

            layer.Flags = flags;
            foreach (var item in layer.Items)
            {
                ApplyLayerFlags(item);
            }

            OnUpdateLayerFlags?.Invoke(layer);
        }

        /// <summary>
        /// Gives the item the flags of all the layers it is in.
        /// </summary>
        public void ApplyLayerFlags(XRLayerItem item)
        {
            var flags = XRLayerFlag.None;
            foreach (var layer in _layers)
            {
                if (layer.ContainsItem(item))
                {
                    flags |= layer.Flags;
                }
            }

            item.Flags = flags;
        }

        /// <summary>
        /// A loaded scene's items know their manager again and take their layers' flags;
        /// destroyed items are dropped.
        /// </summary>
        private void Awake()
        {
            foreach (var layer in _layers)
            {
                layer.ClearInvalidItems();
                foreach (var item in layer.Items)
                {
                    item.LayerManager = this;
                }
            }

            foreach (var item in _layers.SelectMany(l => l.Items).Distinct().ToList())
            {
                ApplyLayerFlags(item);
            }
        }
    }
}
