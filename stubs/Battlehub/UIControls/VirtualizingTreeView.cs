// Stand-in for Battlehub UIControls' VirtualizingTreeView: a tree of items shown as a flat list of rows (roots and the children of expanded items).
// Children are asked for through ItemExpanding, rows are bound through ItemDataBinding on copies of the row prefab, and selection, moves and drops
// are kept and raised as the real control does. Nothing is drawn and no row is recycled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battlehub.UIControls
{
    public partial class VirtualizingTreeView : MonoBehaviour
    {
        private class Node
        {
            public object Parent;
            public int Level;
            public bool Expanded;
            public bool HasChildren;
            public bool CanBeParent = true;
            public VirtualizingTreeViewItem Row;
        }

        /// <summary>The row prefab (a GameObject with a VirtualizingTreeViewItem); each shown item gets a copy.</summary>
        public GameObject ItemContainerPrefab;

        public event EventHandler<VirtualizingTreeViewItemDataBindingArgs> ItemDataBinding;
        public event EventHandler<VirtualizingItemExpandingArgs> ItemExpanding;
        public event EventHandler<ItemDropCancelArgs> ItemBeginDrop;
        public event EventHandler<ItemDropArgs> ItemDrop;
        public event EventHandler<SelectionChangedArgs> SelectionChanged;

        private readonly List<object> _items = new List<object>();
        private readonly Dictionary<object, Node> _nodes = new Dictionary<object, Node>();
        private readonly List<object> _selected = new List<object>();

        public bool DisableHorizontalScroll { get; set; }
        /// <summary>
        /// Always 0 in this stub, since the list never scrolls; in Battlehub it gives the index of
        /// the first row in view, which changes as the list scrolls.
        /// </summary>
        public int VisibleItemIndex => 0;
        public int VisibleItemsCount => _items.Count;

        public IList Items
        {
            get => _items;
            set
            {
                foreach (var item in _items.ToArray()) DestroyRow(item);
                _items.Clear();
                _nodes.Clear();
                _selected.Clear();
                if (value == null) return;
                foreach (var item in value) Insert(_items.Count, item, null, 0);
            }
        }

        public int IndexOf(object item) => _items.IndexOf(item);
        public object GetItemAt(int index) => index >= 0 && index < _items.Count ? _items[index] : null;
        public bool IsExpanded(object item) => item != null && _nodes.TryGetValue(item, out var node) && node.Expanded;

        public VirtualizingTreeViewItem GetTreeViewItem(object item) =>
            item != null && _nodes.TryGetValue(item, out var node) ? node.Row : null;

        public VirtualizingItemContainer GetItemContainer(object item) => GetTreeViewItem(item);

        public void Add(object item) => Insert(_items.Count, item, null, 0);

        public void Expand(object item)
        {
            if (item == null || !_nodes.TryGetValue(item, out var node) || node.Expanded) return;
            var args = new VirtualizingItemExpandingArgs(item);
            ItemExpanding?.Invoke(this, args);
            node.Expanded = true;
            if (args.Children != null)
            {
                var index = _items.IndexOf(item) + 1;
                foreach (var child in args.Children.Cast<object>().ToArray())
                {
                    if (_nodes.ContainsKey(child)) continue;
                    Insert(index++, child, item, node.Level + 1);
                }
            }
            ItemExpanded?.Invoke(item);
        }

        public void Collapse(object item)
        {
            if (item == null || !_nodes.TryGetValue(item, out var node)) return;
            node.Expanded = false;
            foreach (var descendant in Descendants(item)) Remove(descendant);
            ItemCollapsed?.Invoke(this, new VirtualizingItemCollapsedArgs(item));
        }

        public void ExpandTo<T>(T item, Func<T, T> getParent)
        {
            var chain = new List<T>();
            for (var current = item; current != null; current = getParent(current)) chain.Insert(0, current);
            foreach (var link in chain)
                if (_nodes.ContainsKey(link)) Expand(link);
        }

        public void RemoveChild(object parent, object item)
        {
            if (item == null || !_nodes.ContainsKey(item)) return;
            foreach (var descendant in Descendants(item)) Remove(descendant);
            Remove(item);
            if (parent != null && _nodes.ContainsKey(parent)) DataBindItem(parent);
        }

        public void ChangeParent(object parent, object item)
        {
            if (item == null) return;
            Detach(item);
            if (parent == null) { Insert(_items.Count, item, null, 0); return; }
            if (!_nodes.TryGetValue(parent, out var node)) return;
            if (node.Expanded)
            {
                var index = _items.IndexOf(parent) + 1 + Descendants(parent).Count;
                Insert(index, item, parent, node.Level + 1);
            }
            DataBindItem(parent);
        }

        public void SetPrevSibling(object sibling, object item)
        {
            if (sibling == null || !_nodes.TryGetValue(sibling, out var node) || ReferenceEquals(sibling, item)) return;
            Detach(item);
            Insert(_items.IndexOf(sibling), item, node.Parent, node.Level);
        }

        public void SetNextSibling(object sibling, object item)
        {
            if (sibling == null || !_nodes.TryGetValue(sibling, out var node) || ReferenceEquals(sibling, item)) return;
            Detach(item);
            Insert(_items.IndexOf(sibling) + 1 + Descendants(sibling).Count, item, node.Parent, node.Level);
        }

        public void DataBindItem(object item)
        {
            if (item != null && _nodes.ContainsKey(item)) Bind(item);
        }

        public void DataBindVisible()
        {
            foreach (var item in _items.ToArray()) Bind(item);
        }

        /// <summary>
        /// An empty body in this stub, where every row counts as shown; in Battlehub it scrolls the
        /// list until the item's row is in view.
        /// </summary>
        public void ScrollIntoView(object item) { }

        internal VirtualizingTreeViewItem LastChildItem(object item)
        {
            if (item == null || !_nodes.TryGetValue(item, out var node)) return null;
            var child = Descendants(item).LastOrDefault(d => _nodes[d].Level == node.Level + 1);
            return child == null ? null : _nodes[child].Row;
        }

        // Selection

        public IEnumerable SelectedItems
        {
            get => _selected.ToArray();
            set => Select(value == null ? Array.Empty<object>() : value.Cast<object>().ToArray());
        }

        public object SelectedItem
        {
            get => _selected.Count > 0 ? _selected[0] : null;
            set => Select(value == null ? Array.Empty<object>() : new[] { value });
        }

        public int SelectedItemsCount => _selected.Count;
        public bool IsItemSelected(object item) => _selected.Contains(item);

        private void Select(object[] items)
        {
            var old = _selected.ToArray();
            if (old.SequenceEqual(items)) return;
            _selected.Clear();
            _selected.AddRange(items.Distinct());
            foreach (var node in _nodes)
                if (node.Value.Row != null) node.Value.Row.IsSelected = _selected.Contains(node.Key);
            SelectionChanged?.Invoke(this, new SelectionChangedArgs(old, _selected.ToArray()));
        }

        /// <summary>The user's drop of the dragged items on a row: ItemBeginDrop may cancel it, then ItemDrop is raised and the rows move.</summary>
        public bool Drop(object[] dragItems, object dropTarget, ItemDropAction action)
        {
            if (IsDraggedOrBelow(dragItems, dropTarget)) return false;
            if (action == ItemDropAction.SetLastChild && dropTarget != null && _nodes.TryGetValue(dropTarget, out var target) && !target.CanBeParent)
                return false;
            var begin = new ItemDropCancelArgs(dragItems, dropTarget, action);
            ItemBeginDrop?.Invoke(this, begin);
            if (begin.Cancel) return false;
            ItemDrop?.Invoke(this, new ItemDropArgs(dragItems, dropTarget, action));
            var anchor = dropTarget;
            foreach (var item in dragItems)
            {
                if (action == ItemDropAction.SetLastChild) ChangeParent(dropTarget, item);
                else if (action == ItemDropAction.SetPrevSibling) SetPrevSibling(dropTarget, item);
                else if (action == ItemDropAction.SetNextSibling) SetNextSibling(anchor, item);
                anchor = item;
            }
            return true;
        }

        // Rows

        private void Insert(int index, object item, object parent, int level)
        {
            if (item == null || _nodes.ContainsKey(item)) return;
            _items.Insert(Math.Min(index, _items.Count), item);
            _nodes[item] = new Node { Parent = parent, Level = level };
            Bind(item);
        }

        private void Bind(object item)
        {
            var node = _nodes[item];
            if (node.Row == null && ItemContainerPrefab != null)
            {
                var copy = Instantiate(ItemContainerPrefab, transform);
                copy.SetActive(true);
                node.Row = copy.GetComponent<VirtualizingTreeViewItem>();
            }

            var args = new VirtualizingTreeViewItemDataBindingArgs { Item = item, ItemPresenter = node.Row != null ? node.Row.gameObject : null };
            ItemDataBinding?.Invoke(this, args);
            node.HasChildren = args.HasChildren;
            node.CanBeParent = args.CanBeParent;
            if (node.Row == null) return;
            node.Row.TreeView = this;
            node.Row.Item = item;
            node.Row.Indent = node.Level;
            node.Row.CanExpand = args.HasChildren;
            node.Row.CanDrag = args.CanDrag;
            node.Row.CanEdit = args.CanEdit;
            node.Row.IsSelected = _selected.Contains(item);
        }

        private List<object> Descendants(object item)
        {
            var result = new List<object>();
            var index = _items.IndexOf(item);
            if (index < 0) return result;
            var level = _nodes[item].Level;
            for (var i = index + 1; i < _items.Count && _nodes[_items[i]].Level > level; i++) result.Add(_items[i]);
            return result;
        }

        /// <summary>Takes an item and its shown children out of the list, keeping their rows for the re-insert.</summary>
        private void Detach(object item)
        {
            if (!_nodes.TryGetValue(item, out var node)) return;
            foreach (var descendant in Descendants(item)) Remove(descendant);
            _items.Remove(item);
            _nodes.Remove(item);
            if (node.Row != null) Destroy(node.Row.gameObject);
            if (node.Parent != null && _nodes.ContainsKey(node.Parent)) Bind(node.Parent);
        }

        private void Remove(object item)
        {
            _items.Remove(item);
            _selected.Remove(item);
            DestroyRow(item);
            _nodes.Remove(item);
        }

        private void DestroyRow(object item)
        {
            if (_nodes.TryGetValue(item, out var node) && node.Row != null) Destroy(node.Row.gameObject);
        }
    }
}
