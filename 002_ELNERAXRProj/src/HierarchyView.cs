/*
 * Shows the scene's Transform hierarchy in a virtualizing tree view, keeps it in step with object
 * added and removed events, filters it by name search, and turns drag-and-drop into undoable
 * reparenting. The tree fills lazily: ProjectLoaded sets the root, Expanding supplies visible
 * children, and DataBind marks nodes that can expand. While a search term is present the tree
 * becomes a flat list of matches; nodes expanded before the search are re-expanded when it is
 * cleared. BeginDrop vets a drop, HandleDrop moves the items through TransformParenting and its
 * result goes to the undo manager, and OnDropExecute tells IHierarchyItem components about their
 * new parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battlehub.UIControls;
using ELNERA.XRProj.Events;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace ELNERA.XRProj
{
    public class TransformParenting : IParentingHandler<Transform, Transform>
    {
        public Transform GetParent(Transform item) => item.parent;
        /// <summary>
        /// The parent argument is ignored; the index is the item's own sibling index, so this
        /// assumes the item already sits under that parent.
        /// </summary>
        public int IndexOf(Transform parent, Transform item) => item.GetSiblingIndex();
        public int GetLength(Transform parent) => parent.childCount;
        public Transform ElementAt(Transform parent, int index) => parent.GetChild(index);
        public void Add(Transform parent, Transform child)
        {
            child.SetParent(parent);
            // Moving the child to the last sibling slot makes Add append after any existing
            // children.
            child.SetAsLastSibling();
        }
        public void Insert(Transform parent, Transform child, int index)
        {
            child.SetParent(parent);
            child.SetSiblingIndex(index);
        }
        /// <summary>
        /// Detaches the item to the scene root; the parent argument is unused.
        /// </summary>
        public void Remove(Transform parent, Transform item) => item.parent = null;
    }
    
    public class HierarchyView : SceneEditorView
    {
        public const string ID = "Hierarchy";

        public VirtualizingTreeView TreeView;
        [SerializeField] private TMP_InputField _searchInput;
        
        private HierarchySelectionController _selection;
        private IUndoManager _undoManager;
        private IHotkeyManager _hotkeyManager;
        private IHierarchyIconService _iconService;
        private ISelectionManager _selectionManager;
        private readonly TransformParenting _parenting = new TransformParenting();
        private Transform _root;
        private bool _isSearching;

        /// <summary>
        /// Holds the nodes that were expanded when a search began, so they can be expanded again
        /// once the search is cleared.
        /// </summary>
        private Transform[] _expandedItems;

        public override string Id => ID;

        [Inject]
        public void Constructor(
            IUndoManager undoManager,
            IHotkeyManager hotkeyManager,
            ISelectionManager selectionManager,
            IHierarchyIconService iconService)
        {
            _undoManager = undoManager;
            _iconService = iconService;
            _hotkeyManager = hotkeyManager;
            _selectionManager = selectionManager;
        }

        protected override void Awake()
        {
            _selection = GetComponentInChildren<HierarchySelectionController>();
            TreeView.ItemDataBinding += DataBind;
            TreeView.ItemBeginDrop += BeginDrop;
            TreeView.ItemDrop += Drop;
            TreeView.ItemExpanding += Expanding;

            EventSystem.AddListener<ObjectAddedEvent>(e => OnTransformAdded(e.Target));
            EventSystem.AddListener<ObjectRemovedEvent>(e => OnTransformRemoved(e.Target, e.Parent));

            _searchInput.onValueChanged.AddListener(OnChangeSearchTerm);
        }

        private void OnChangeSearchTerm([NotNull] string term)
        {
            var valid = !string.IsNullOrEmpty(term);
            
            // The snapshot is taken only on the switch into search mode. Typing "a" then "ab"
            // captures it on "a"; on "ab" _isSearching is already true, so the flat list's state
            // never overwrites it.
            if (valid && !_isSearching)
                _expandedItems = TreeView.Items
                    .Cast<Transform>()
                    .Where(item => TreeView.IsExpanded(item))
                    .ToArray();
            
            _isSearching = valid;
            
            if (_isSearching)
            {
                // The search lists every matching descendant the hierarchy shows, inactive ones
                // included, as a flat list.
                var items = _root.GetComponentsInChildren<Transform>(true)
                    .Where(t => t.HierarchyEnabled() && MatchesSearch(t))
                    .ToList();
                
                TreeView.Items = items;
            }
            else
            {
                TreeView.Items = new[] {_root};
                
                foreach (var item in _expandedItems)
                    TreeView.Expand(item);
            }

            // The item set has just been replaced, so the selection shown by the tree is rebuilt.
            _selection.UpdateSelection();
        }

        /// <summary>
        /// Matching is a case-insensitive substring test against the current input text.
        /// </summary>
        private bool MatchesSearch(Transform target) => 
            target.name.ToLower().Contains(_searchInput.text.ToLower());
        
        public override void ProjectLoaded(XRScene rootScene)
        {
            _root = rootScene.transform;
            TreeView.Items = new[] {_root};
            TreeView.Expand(_root);
        }

        public override void ProjectUnloaded(XRScene rootScene)
        {
            TreeView.Items = null;
            // Clearing without notifying keeps OnChangeSearchTerm from running against the emptied
            // tree.
            _searchInput.SetTextWithoutNotify(string.Empty);
            _isSearching = false;
        }
        
        private void OnTransformRemoved(Transform target, Transform oldParent)
        {
            // Transforms hidden from the hierarchy were never shown, so there is nothing to
            // remove.
            if (target.HierarchyEnabled())
            {
                // In the normal tree only the node under its old parent is removed. In the flat
                // search list the target and each of its descendants are removed as top-level
                // items.
                if (!_isSearching)
                {
                    TreeView.RemoveChild(oldParent, target);
                }
                else foreach (var child in target.GetComponentsInChildren<Transform>(true))
                    TreeView.RemoveChild(null, child);
            }
        }

        private void OnTransformAdded(Transform target)
        {
            if (!target.HierarchyEnabled())
                return;

            // An item already in the tree is skipped so it is never listed twice.
            if (TreeView.ContainsItem(target))
                return;

            if (_isSearching)
            {
                // While searching, a target that doesn't match the term is not shown.
                if (MatchesSearch(target))
                    TreeView.Add(target);
                else return;
            }
            
            // If the parent is not shown, the call recurses upward. For a new C under an unshown B
            // under a shown A, it recurses to B and ends with ItemAdded on A.
            var parent = target.parent;
            if (!TreeView.ContainsItem(parent))
                OnTransformAdded(parent);
            else TreeView.ItemAdded(parent, t => t.parent);
        }
        
        private void DataBind(object sender, VirtualizingTreeViewItemDataBindingArgs e)
        {
            var target = (Transform) e.Item;
            e.ItemPresenter.GetComponent<HierarchyTreeItem>().Setup(target, _iconService.ResolveIcon(target));
            // HasChildren becomes true only outside search and only if at least one child is
            // hierarchy-enabled, so flat search results have no expand arrow.
            e.HasChildren = false;
            e.CanDrag = true;
            e.CanEdit = false;

            if(_isSearching)
                return;
            
            for (var i = 0; i < target.childCount; i++)
                if (target.GetChild(i).HierarchyEnabled())
                {
                    e.HasChildren = true;
                }
        }

        private void Expanding(object sender, VirtualizingItemExpandingArgs e)
        {
            var parent = (Transform) e.Item;
            // Children are supplied only when a node is expanded, filtered by the same
            // HierarchyEnabled test DataBind uses.
            e.Children = GetChildren(parent);
        }

        private IEnumerable<Transform> GetChildren(Transform target)
        {
            for (var i = 0; i < target.childCount; i++)
            {
                var item = target.GetChild(i);
                if (item.HierarchyEnabled()) yield return item;
            }
        }
        
        private void BeginDrop(object sender, ItemDropCancelArgs e)
        {
            // Drops are refused during search, where the flat list does not show real parents.
            if (_isSearching)
            {
                e.Cancel = true;
                return;
            }

            var target = (Transform) e.DropTarget;
            
            // For SetLastChild the drop target becomes the new parent; for the other actions the
            // item lands beside the target, so the target's parent is the one checked.
            if (e.Action != ItemDropAction.SetLastChild)
                target = target.parent;
            
            if (!target.IsEditable())
            {
                e.Cancel = true;
                return;
            }

            // Every IHierarchyItem in each dragged subtree, inactive objects included, may veto
            // the move; one refusal cancels the whole drop.
            foreach (Transform dragItem in e.DragItems)
                foreach (var item in dragItem.GetComponentsInChildren<IHierarchyItem>(true))
                    if (!item.CanChangeParent(dragItem, target))
                    {
                        e.Cancel = true;
                        return;
                    }
        }
        
        private void Drop(object sender, ItemDropArgs e) =>
            _undoManager.AddCommand(TreeView.HandleDrop(e, _parenting, OnDropExecute));

        private void OnDropExecute(DropInfo<Transform, Transform>[] from, DropInfo<Transform, Transform>[] to)
        {
            // The from and to arrays are paired by index. Only the IHierarchyItem on each dragged
            // object itself is notified, not those on its children.
            for (var i = 0; i < from.Length; i++)
            {
                var prev = from[i];
                var next = to[i];
                var oldParent = prev.Parent;
                var newParent = next.Parent;

                var hierarchyItem = prev.Target.GetComponent<IHierarchyItem>();
                hierarchyItem?.OnParentChanged(oldParent, newParent, next.Index);
            }
        }
    }
}
