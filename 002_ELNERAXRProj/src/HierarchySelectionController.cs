/*
 * Keeps the hierarchy tree view and the selection manager in step in both directions.
 * _ignoreEvents makes a change started on one side return early if it comes back through the other
 * side's handler during the same call. Also registers the Delete and F2 hotkeys for the hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battlehub.UIControls;
using ELNERA.XRPlatform;
using ELNERA.XRProj.Events;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class HierarchySelectionController : MonoBehaviour
    {
        [UnityEngine.Serialization.FormerlySerializedAs("HierarchyView")]
        public VirtualizingTreeView HierarchyTreeView;

        public VirtualizingScrollRect Scroll;

        [Inject] private XRPlatform.IEventSystem _eventSystem;
        [Inject] private IHotkeyManager _hotkeyManager;
        [Inject] private EditorSceneManager _sceneManager;
        [Inject] private ISelectionManager _selectionManager;

        private bool _ignoreEvents;

        private void Awake()
        {
            HierarchyTreeView.SelectionChanged += (_, _) => HierarchyTreeSelected();
            _eventSystem.AddListener<TransformSelectionChanged>(@event => SelectionChanged(@event.Items));

            _hotkeyManager.RegisterCommand("Delete", "Hierarchy", false, TryDelete, KeyCode.Delete);
            _hotkeyManager.RegisterCommand("Rename", "Hierarchy", false, TryRenameSelected, KeyCode.F2);
        }

        private void TryDelete()
        {
            // Stops if nothing is selected or the scene manager refuses the selection as a whole.
            // The objects that pass are then filtered one by one.
            if (_selectionManager.Count <= 0 || !_sceneManager.CanDelete(_selectionManager.Selected))
                return;

            Transform[] selected = _selectionManager.Selected.Where(t => t.CanDelete()).ToArray();
            _sceneManager.DeleteObjects(selected);
        }

        private void TryRenameSelected()
        {
            // Renaming needs exactly one selected, editable object. The cast expects the tree's
            // row to be a HierarchyTreeItem.
            if (_selectionManager.Count != 1 || !_selectionManager[0].IsEditable())
                return;

            Transform selected = _selectionManager.Selected[0];
            HierarchyTreeItem treeViewItem = (HierarchyTreeItem)HierarchyTreeView.GetTreeViewItem(selected);
            treeViewItem.PopRename();
        }

        private void HierarchyTreeSelected()
        {
            if (_ignoreEvents)
                return;
            _ignoreEvents = true;

            // Clearing and re-adding happen inside one Modify call.
            _selectionManager.Modify(() =>
            {
                _selectionManager.Clear();
                if (HierarchyTreeView.SelectedItemsCount > 0)
                    _selectionManager.Add(HierarchyTreeView.SelectedItems.Cast<Transform>());
            });

            _ignoreEvents = false;
        }

        public void UpdateSelection() => SelectionChanged(_selectionManager.Selected);

        private void SelectionChanged(IEnumerable<Transform> selection)
        {
            if (_ignoreEvents)
                return;
            _ignoreEvents = true;

            Transform[] selectionArray = selection.ToArray();

            HierarchyTreeView.SelectedItems = selectionArray;
            // Keeps only selected objects with no selected descendant and expands their parents
            // once each. For example, with A and its child B selected, A is dropped because B is
            // inside it, and expanding to A reveals both.
            selectionArray
                .Where(t => selectionArray.All(t1 => t1 == t || !t1.IsChildOf(t)))
                .Select(t => t.parent)
                .Distinct()
                .ForEach(t => HierarchyTreeView.ExpandTo(t, t1 => t1.parent));

            // Only a single selection is scrolled to, and only if its row is out of view.
            if (selectionArray.Length == 1)
                HierarchyFocus(selectionArray[0]);

            HierarchyTreeView.CheckAndFixSelection();

            _ignoreEvents = false;
        }

        private void HierarchyFocus(Transform target)
        {
            int index = HierarchyTreeView.IndexOf(target);
            if (!Scroll.IsVisible(index))
                HierarchyTreeView.ScrollIntoView(target);
        }
    }
}
