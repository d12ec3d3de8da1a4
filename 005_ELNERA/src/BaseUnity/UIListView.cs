using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// List of UI items keyed by id, each made from ItemPrefab under ItemContainer and set up with
    /// its data. Removed items are kept hidden and reused by later additions. A filter hides items
    /// whose data it rejects; a sorter orders the items' sibling positions by their data.
    /// </summary>
    public class UIListView<TId, TData, TItem> : MonoBehaviour, IEnumerable<TItem>
        where TItem : ListViewItem<TId, TData>
    {
        public TItem ItemPrefab;
        public Transform ItemContainer;

        private readonly Dictionary<TId, TItem> _items = new Dictionary<TId, TItem>();
        private readonly Stack<TItem> _unused = new Stack<TItem>();
        private Func<TData, bool> _filter;
        private Comparison<TData> _sorter;
        private bool _descending;

        public IReadOnlyDictionary<TId, TItem> Items => _items;

        public int Count => _items.Count;

        public TItem this[TId id] => _items[id];

        /// <summary>
        /// A prefab kept as a template inside the container is hidden, so it is not shown as an
        /// item.
        /// </summary>
        protected virtual void Awake()
        {
            if (ItemPrefab != null && ItemContainer != null && ItemPrefab.transform.parent == ItemContainer)
                ItemPrefab.gameObject.SetActive(false);
        }

        /// <summary>
        /// Throws ArgumentException when the id is already listed.
        /// </summary>
        public TItem AddItem(TId id, TData data)
        {
            if (_items.ContainsKey(id))
                throw new ArgumentException($"An item with id {id} is already listed");

            var item = _unused.Count > 0 ? _unused.Pop() : InstantiateNewItem();
            var itemTransform = item.transform;
            itemTransform.SetParent(ItemContainer, false);
            itemTransform.SetAsLastSibling();
            item.gameObject.SetActive(true);
            _items.Add(id, item);

            ItemSetup(item, id, data);

            ApplySort();
            ApplyFilter(item);
            return item;
        }

        protected virtual void ItemSetup(TItem item, TId id, TData data)
        {
            item.Setup(id, data);
        }

        protected virtual TItem InstantiateNewItem()
        {
            return Instantiate(ItemPrefab, ItemContainer);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id that is not listed.
        /// </summary>
        public virtual void RemoveItem(TId id)
        {
            var item = _items[id];
            _items.Remove(id);
            item.Dispose();
            item.gameObject.SetActive(false);
            _unused.Push(item);
        }

        public void Clear()
        {
            foreach (var id in _items.Keys.ToList())
                RemoveItem(id);
        }

        public bool HasItem(TId id) => _items.ContainsKey(id);

        public TItem GetItem(TId id) => _items[id];

        public bool TryGetItem(TId id, out TItem item) => _items.TryGetValue(id, out item);

        /// <summary>
        /// A null filter shows every item.
        /// </summary>
        public void SetFilter(Func<TData, bool> filter)
        {
            _filter = filter;
            foreach (var item in _items.Values)
                ApplyFilter(item);
        }

        public void SetSorter<TKey>(Func<TData, TKey> key)
        {
            SetSorter((a, b) => Comparer<TKey>.Default.Compare(key(a), key(b)));
        }

        public void SetSorter(Comparison<TData> comparison)
        {
            _sorter = comparison;
            ApplySort();
        }

        public void SetSortOrder(bool descending)
        {
            _descending = descending;
            ApplySort();
        }

        private void ApplyFilter(TItem item)
        {
            item.gameObject.SetActive(_filter == null || _filter(item.Data));
        }

        private void ApplySort()
        {
            if (_sorter == null)
                return;

            var ordered = _items.Values.ToList();
            ordered.Sort((a, b) => _descending ? _sorter(b.Data, a.Data) : _sorter(a.Data, b.Data));
            for (int i = 0; i < ordered.Count; i++)
                ordered[i].transform.SetSiblingIndex(i);
        }

        public IEnumerator<TItem> GetEnumerator() => _items.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
