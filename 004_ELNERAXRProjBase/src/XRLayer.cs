/*
 * A serializable layer record with an id, a name, a flag set and a list of items that AddItem
 * keeps free of duplicates. Items are exposed read-only, so changes go through AddItem and
 * RemoveItem, and ClearInvalidItems drops null entries. The parameterless constructor generates a
 * fresh id, and IsDefaultLayer compares the id with the manager's default layer id.
 */
using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [Serializable]
    public class XRLayer
    {
        [SerializeField] private string _id;
        [SerializeField] private string _name;
        [SerializeField] private XRLayerFlag _flags;
        [SerializeField] private List<XRLayerItem> _items = new List<XRLayerItem>();

        public string Id
        {
            get => _id;
            set => _id = value;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public XRLayerFlag Flags
        {
            get => _flags;
            set => _flags = value;
        }

        public IReadOnlyList<XRLayerItem> Items => _items;

        public XRLayer(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public XRLayer()
        {
            Id = GuidUtils.NewGuid();
        }

        public void AddItem(XRLayerItem item)
        {
            // Contains uses the default equality comparer, so adding an equal item a second time
            // leaves a single entry.
            if (_items.Contains(item))
                return;

            _items.Add(item);
        }

        public void RemoveItem(XRLayerItem item)
        {
            _items.Remove(item);
        }

        public bool ContainsItem(XRLayerItem item)
        {
            return _items.Contains(item);
        }

        public bool HasFlag(XRLayerFlag flag)
        {
            // Enum.HasFlag is true only when every bit of flag is also set in Flags, so passing a
            // zero flag always returns true.
            return Flags.HasFlag(flag);
        }

        public void ClearInvalidItems()
        {
            _items.RemoveAll(item => item == null);
        }
    }

    public static class XRLayerExtensions
    {
        public static bool IsDefaultLayer(this XRLayer layer)
        {
            return layer.Id == XRLayerManager.DEFAULT_LAYER_ID;
        }
    }
}
