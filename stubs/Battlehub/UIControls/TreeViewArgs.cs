// Stand-in for Battlehub UIControls' event arguments of the virtualizing tree view (data binding, expanding, dropping, selection).
using System;
using System.Collections;
using UnityEngine;

namespace Battlehub.UIControls
{
    public enum ItemDropAction
    {
        None,
        SetLastChild,
        SetPrevSibling,
        SetNextSibling
    }

    public partial class VirtualizingTreeViewItemDataBindingArgs : EventArgs
    {
        public object Item { get; set; }
        public GameObject ItemPresenter { get; set; }
        public GameObject EditorPresenter { get; set; }
        public bool HasChildren { get; set; }
        public bool CanDrag { get; set; } = true;
        public bool CanEdit { get; set; } = true;
    }

    public partial class VirtualizingItemExpandingArgs : EventArgs
    {
        public object Item { get; }
        public IEnumerable Children { get; set; }

        public VirtualizingItemExpandingArgs(object item) { Item = item; }
    }

    public partial class ItemDropArgs : EventArgs
    {
        public object[] DragItems { get; }
        public object DropTarget { get; }
        public ItemDropAction Action { get; }
        public bool IsExternal { get; }

        public ItemDropArgs(object[] dragItems, object dropTarget, ItemDropAction action, bool isExternal = false)
        {
            DragItems = dragItems;
            DropTarget = dropTarget;
            Action = action;
            IsExternal = isExternal;
        }
    }

    public partial class ItemDropCancelArgs : ItemDropArgs
    {
        public bool Cancel { get; set; }

        public ItemDropCancelArgs(object[] dragItems, object dropTarget, ItemDropAction action, bool isExternal = false)
            : base(dragItems, dropTarget, action, isExternal) { }
    }

    public partial class SelectionChangedArgs : EventArgs
    {
        public object[] OldItems { get; }
        public object[] NewItems { get; }

        public SelectionChangedArgs(object[] oldItems, object[] newItems)
        {
            OldItems = oldItems;
            NewItems = newItems;
        }
    }
}
