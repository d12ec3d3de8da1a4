// Stand-in for Battlehub UIControls' VirtualizingTreeViewItem: a tree row, knowing its tree, its level and whether its item has children.
namespace Battlehub.UIControls
{
    public partial class VirtualizingTreeViewItem : VirtualizingItemContainer
    {
        public VirtualizingTreeView TreeView { get; internal set; }
        public int Indent { get; internal set; }
        public bool CanExpand { get; internal set; }
        public bool IsExpanded => TreeView != null && TreeView.IsExpanded(Item);

        /// <summary>The row of the last item shown directly under this one, or null.</summary>
        public VirtualizingTreeViewItem LastChild() => TreeView?.LastChildItem(Item);
    }
}
