/*
 * Records and replays a drag-and-drop reparenting in a tree view as an undoable command. The
 * constructor captures every dragged item's parent and sibling index, performs the drop through
 * TreeViewExtensions.HandleDataDrop, then captures them again, so _from holds the state before the
 * drop and _to the state after it. Do and Undo both go through Execute with those two snapshots
 * swapped. Execute moves each item in the data model through the parenting handler and keeps the
 * tree view's hierarchy and sibling order in step, then reports both snapshots to the optional
 * callback.
 */
using System;
using System.Linq;
using Battlehub.UIControls;

namespace ELNERA.XRProj
{
    public class DropCommand<TParent, TItem> : ICommandUndoRedo, IDisposable
        where TParent : class
        where TItem : class
    {
        /// <summary>
        /// Receives the snapshots as (from, to): on Do, from is the pre-drop state and to the
        /// post-drop state; on Undo they are swapped.
        /// </summary>
        public delegate void OnDropCallback(DropInfo<TParent, TItem>[] from, DropInfo<TParent, TItem>[] to);

        private readonly VirtualizingTreeView _treeView;
        private readonly IParentingHandler<TParent, TItem> _handler;
        private readonly OnDropCallback _onExecute;
        private readonly DropInfo<TParent, TItem>[] _from;
        private readonly DropInfo<TParent, TItem>[] _to;

        public string Group { get; }

        public DropCommand(ItemDropArgs args, VirtualizingTreeView treeView, IParentingHandler<TParent, TItem> handler,
            OnDropCallback onExecute, string group = "")
        {
            Group = group;
            _treeView = treeView;
            _handler = handler;
            _onExecute = onExecute;

            var items = args.DragItems.Cast<TItem>().ToArray();
            _from = GetDropInfo(items);
            // The order matters: the first snapshot must be taken before the drop mutates the
            // data, and the second after it, or Do and Undo would restore the same state.
            TreeViewExtensions.HandleDataDrop(args, _handler);
            _to = GetDropInfo(items);
        }

        /// <summary>
        /// Matches only an identical group string; commands built without a group all share the
        /// empty default.
        /// </summary>
        public bool CheckGroup(string group)
        {
            return group == Group;
        }

        public void Do()
        {
            Execute(_to, _from);
        }

        public void Undo()
        {
            Execute(_from, _to);
        }

        /// <summary>
        /// Works in two passes: every item is first detached from its current parent, and only then
        /// are items reinserted in array order, so no item is removed after another has already
        /// been placed at its recorded index.
        /// </summary>
        private void Execute(DropInfo<TParent, TItem>[] to, DropInfo<TParent, TItem>[] from)
        {
            var parentChanged = new bool[to.Length];
            for (var i = 0; i < to.Length; i++)
            {
                var info = to[i];
                var item = info.Target;
                var parent = _handler.GetParent(item);
                // Captured before removal, since the tree view is only reparented for items whose
                // parent actually differs from the target.
                parentChanged[i] = parent != info.Parent;
                _handler.Remove(parent, item);
            }

            for (var i = 0; i < to.Length; i++)
            {
                var info = to[i];
                DropItem(info.Parent, parentChanged[i], info.Target, info.Index);
            }

            _onExecute?.Invoke(from, to);
        }

        /// <summary>
        /// Inserts into the data model, then orders the item in the tree view. If another child
        /// follows the new index, the item is placed before it; otherwise, if the parent has other
        /// children, it is placed after the tree view's last child. For example, inserting at index
        /// 2 of 5 children places it before the child at index 3, while inserting at index 4 of 5
        /// places it after the last child. A parent with a single child needs no ordering.
        /// </summary>
        private void DropItem(TParent newParent, bool changeParent, TItem item, int siblingIndex)
        {
            _handler.Insert(newParent, item, siblingIndex);
            var nextIndex = siblingIndex + 1;

            if (changeParent)
            {
                _treeView.ChangeParent(newParent, item);
            }

            var length = _handler.GetLength(newParent);
            if (nextIndex < length)
            {
                var next = _handler.ElementAt(newParent, nextIndex);
                _treeView.SetPrevSibling(next, item);
                return;
            }

            if (length > 1)
            {
                var parentItem = _treeView.GetTreeViewItem(newParent);
                if (parentItem != null)
                {
                    var lastChild = parentItem.LastChild();
                    if (lastChild != null)
                    {
                        _treeView.SetNextSibling(lastChild.Item, item);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one snapshot entry per item from the handler's current parent and index, in the
        /// same order as the items array.
        /// </summary>
        private DropInfo<TParent, TItem>[] GetDropInfo(TItem[] items)
        {
            var result = new DropInfo<TParent, TItem>[items.Length];
            for (var i = 0; i < result.Length; i++)
            {
                var item = items[i];
                var parent = _handler.GetParent(item);
                result[i] = new DropInfo<TParent, TItem>(parent, item, _handler.IndexOf(parent, item));
            }

            return result;
        }

        public void Dispose()
        {
        }
    }
}
