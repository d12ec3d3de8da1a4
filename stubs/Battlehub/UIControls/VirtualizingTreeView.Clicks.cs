// Stand-in for Battlehub UIControls' VirtualizingTreeView: the members of expanding, collapsing,
// clicking and adding children (see VirtualizingTreeView.cs). A click on a row selects its item
// (with Ctrl held, adds it to the selection or takes it out; with Shift, selects the rows from the
// selected item to it), then raises ItemClick; a second
// click raises the double-click events.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battlehub.UIControls
{
    public class VirtualizingItemCollapsedArgs : EventArgs
    {
        public object Item { get; }
        public VirtualizingItemCollapsedArgs(object item) { Item = item; }
    }

    public class ItemArgs : EventArgs
    {
        public object[] Items { get; }
        public PointerEventData PointerEventData { get; }
        public ItemArgs(object[] items, PointerEventData eventData) { Items = items; PointerEventData = eventData; }
    }

    public partial class VirtualizingTreeViewItemDataBindingArgs
    {
        public bool CanBeParent { get; set; } = true;
    }

    public partial class VirtualizingTreeView
    {
        public event Action<object> ItemExpanded;
        public event EventHandler<VirtualizingItemCollapsedArgs> ItemCollapsed;
        public event EventHandler<ItemArgs> ItemClick;
        public event EventHandler<ItemArgs> ItemDoubleClick;

        /// <summary>Shows item as the last child of parent (a root when parent is null).</summary>
        public void AddChild(object parent, object item) => ChangeParent(parent, item);

        internal void Click(VirtualizingTreeViewItem row, PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            var ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            var shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            if (shift && SelectedItem != null)
            {
                int from = IndexOf(SelectedItem), to = IndexOf(row.Item);
                SelectedItems = Enumerable.Range(Math.Min(from, to), Math.Abs(to - from) + 1).Select(GetItemAt).ToArray();
            }
            else if (!ctrl) SelectedItem = row.Item;
            else if (IsItemSelected(row.Item)) SelectedItems = SelectedItems.Cast<object>().Where(i => i != row.Item).ToArray();
            else SelectedItems = SelectedItems.Cast<object>().Append(row.Item).ToArray();
            ItemClick?.Invoke(this, new ItemArgs(new[] { row.Item }, eventData));
            if (eventData.clickCount == 2)
                ItemDoubleClick?.Invoke(this, new ItemArgs(new[] { row.Item }, eventData));
        }
    }

    public partial class VirtualizingItemContainer : IPointerClickHandler
    {
        public static event Action<VirtualizingItemContainer, PointerEventData> DoubleClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick(eventData);
            if (eventData.clickCount == 2 && eventData.button == PointerEventData.InputButton.Left)
                DoubleClick?.Invoke(this, eventData);
        }

        protected virtual void OnClick(PointerEventData eventData) { }

        private void Start() => StartOverride();

        protected virtual void StartOverride() { }
    }

    public partial class VirtualizingTreeViewItem
    {
        protected override void OnClick(PointerEventData eventData) => TreeView?.Click(this, eventData);
    }
}
