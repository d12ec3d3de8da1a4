// Stand-in for Battlehub UIControls' VirtualizingTreeView: a row dragged and let go over another row
// of the same tree (see VirtualizingTreeView.cs). The dragged items (the selection, when the
// dragged row is selected, else its own item) are dropped on the row under the pointer: before it
// when let go over its top quarter, after it over its bottom quarter, else as its last child (over
// a row that can't be a parent, before or after it by the half). The drag events that the row
// raises go first.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battlehub.UIControls
{
    public partial class VirtualizingItemContainer
    {
        protected virtual void OnEndDragOverride(PointerEventData eventData) { }
    }

    public partial class VirtualizingTreeViewItem
    {
        protected override void OnEndDragOverride(PointerEventData eventData) => TreeView?.EndDrag(this, eventData);
    }

    public partial class VirtualizingTreeView
    {
        internal void EndDrag(VirtualizingTreeViewItem row, PointerEventData eventData)
        {
            var over = eventData.pointerCurrentRaycast.gameObject;
            var target = over != null ? over.GetComponentInParent<VirtualizingTreeViewItem>() : null;
            if (target == null || target.TreeView != this || !_nodes.TryGetValue(target.Item, out var node)) return;

            var dragItems = row.IsSelected ? _selected.ToArray() : new[] { row.Item };
            var rect = (RectTransform)target.transform;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out var local);
            var height = (local.y - rect.rect.yMin) / rect.rect.height;
            ItemDropAction action;
            if (node.CanBeParent && height > 0.25f && height < 0.75f) action = ItemDropAction.SetLastChild;
            else action = height >= 0.5f ? ItemDropAction.SetPrevSibling : ItemDropAction.SetNextSibling;
            Drop(dragItems, target.Item, action);
        }

        /// <summary>A row can't be dropped on itself or on the rows shown below it.</summary>
        private bool IsDraggedOrBelow(object[] dragItems, object dropTarget) =>
            dragItems.Any(item => ReferenceEquals(item, dropTarget) || _nodes.ContainsKey(item) && Descendants(item).Contains(dropTarget));
    }
}
