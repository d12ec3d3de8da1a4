/*
 * Helpers for Battlehub's VirtualizingTreeView. DropInfo records an item's parent and index around
 * a drop, HandleDrop wraps drop arguments into a DropCommand, and HandleDataDrop applies a drop to
 * a data model through an IParentingHandler. ItemAdded refreshes a parent's rows while keeping
 * other expanded items open, IsVisible tests a scroll index against the visible window, and
 * CheckAndFixSelection rebinds visible rows whose selection highlight disagrees with the tree's
 * selection.
 */
using System;
using System.Linq;
using Battlehub.UIControls;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Immutable record of where an item sits: Parent and Index give the slot, Target the item.
    /// </summary>
    public struct DropInfo<TParent, TItem>
        where TParent : class
        where TItem : class
    {
        public TParent Parent { get; }
        public TItem Target { get; }
        public int Index { get; }

        public DropInfo(TParent parent, TItem target, int index)
        {
            Parent = parent;
            Target = target;
            Index = index;
        }

        /// <inheritdoc />
        public override string ToString() => $"{Parent}[{Index}]={Target}";
    }
    
    public static class TreeViewExtensions
    {
        /// <summary>
        /// Only constructs the command; its behaviour lives in DropCommand.
        /// </summary>
        public static DropCommand<TParent, TItem> HandleDrop<TParent, TItem>(
            this VirtualizingTreeView treeView,
            ItemDropArgs args,
            IParentingHandler<TParent, TItem> handler,
            DropCommand<TParent, TItem>.OnDropCallback onExecute = default
        ) where TParent : class where TItem : class => new DropCommand<TParent, TItem>(
            args,
            treeView, 
            handler,
            onExecute
        );
        
        public static void HandleDataDrop<TParent, TItem>(
            this ItemDropArgs e,
            IParentingHandler<TParent, TItem> handler
        ) where TParent : class where TItem : class
        {
            // Dragged items are copied to an array before any parent changes.
            var dragItems = e.DragItems.Cast<TItem>().ToArray();
            
            // SetLastChild reparents under the drop target; other actions place items beside the
            // target under the target's parent.
            if (e.Action == ItemDropAction.SetLastChild) 
                HandleNewParent();
            else
                HandleSwapPlaces();
            return;
            
            void HandleNewParent()
            {
                var newParent = (TParent) e.DropTarget;
                foreach (var dragItem in dragItems)
                {
                    var parent = handler.GetParent(dragItem);
                    // Items already under the new parent stay where they are rather than moving to
                    // the end.
                    if (parent != newParent)
                    {
                        handler.Remove(parent, dragItem);
                        handler.Add(newParent, dragItem);
                    }
                }
            }

            void HandleSwapPlaces()
            {
                var next = e.Action == ItemDropAction.SetNextSibling;
                var dropTarget = (TItem) e.DropTarget;
                var targetParent = handler.GetParent(dropTarget);
                foreach (var dragItem in dragItems)
                {
                    //Remove from old parent
                    handler.Remove(handler.GetParent(dragItem), dragItem);
                    //Insert in new parent
                    var index = handler.IndexOf(targetParent, dropTarget);
                    // The index is recomputed per item after removal. With SetNextSibling the last
                    // inserted item becomes the new target, so drag order is kept: A,B dropped
                    // after X gives X,A,B, and dropped before X gives A,B,X.
                    if (next)
                    {
                        index++;
                        dropTarget = dragItem;
                    }
                    handler.Insert(targetParent, dragItem, index);
                }
            }
        }

        /// <summary>
        /// Looks the item up in tree.Items.
        /// </summary>
        public static bool ContainsItem(this VirtualizingTreeView tree, object item) => tree.Items.Contains(item);
        
        public static void ItemAdded<TParent>(
            this VirtualizingTreeView tree,
            TParent parent,
            Func<TParent, TParent> getParent
        ) where TParent : class
        {
            // Expanded items are recorded first because the collapse and expand of parent below
            // can close them; any found closed afterwards are expanded again.
            System.Collections.Generic.List<object> expandedItems = tree.Items.Cast<object>()
                .Where(tree.IsExpanded)
                .ToList();
            // Expands ancestors down to parent via getParent, rebinds its row, then collapses and
            // re-expands it to rebuild its children.
            tree.ExpandTo(parent, getParent);
            tree.DataBindItem(parent);
            tree.Collapse(parent);
            tree.Expand(parent);
            foreach (var expandedItem in expandedItems)
                if (!tree.IsExpanded(expandedItem))
                    tree.Expand(expandedItem);
        }

        /// <summary>
        /// The window runs from one before RoundedIndex up to Index + VisibleItemsCount, exclusive;
        /// e.g. RoundedIndex 10, Index 10 and 5 visible gives 9 through 14.
        /// </summary>
        public static bool IsVisible(this VirtualizingScrollRect rect, int index) =>
            index >= rect.RoundedIndex - 1 && index < rect.Index + rect.VisibleItemsCount;

        public static void CheckAndFixSelection(this VirtualizingTreeView treeView)
        {
            var visibleItemIndex = treeView.VisibleItemIndex;
            var raiseRebindEvent = false;
            for (var i = 0; i < treeView.VisibleItemsCount; ++i)
            {
                var index = visibleItemIndex + i;
                var item = treeView.GetItemAt(index);
                var selected = treeView.GetItemContainer(item).IsSelected;
                bool isSelected = treeView.IsItemSelected(item);
                // Stops at the first visible row whose container flag differs from the tree's
                // selection, logs a warning and rebinds all visible rows once.
                if (selected != isSelected)
                {
                    raiseRebindEvent = true;
                    Debug.LogWarning($"Visual selection of {item} is wrong! ({selected}!={isSelected})\n Rebinding visual items to fix erros!");
                    break;
                }
            }

            if (raiseRebindEvent)
                treeView.DataBindVisible();
        }
    }
}
