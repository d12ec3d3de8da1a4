/*
 * Supplies the Activate, Deactivate, Rename and Delete entries of the hierarchy context menu for
 * XRNode targets. AddMenuItems stores the current selection in a field, and the enable checks and
 * actions read that field when they run. Activation changes go through the undo manager as
 * undoable commands. Deletion is handed to the scene manager, and renaming opens the inline editor
 * of the matching hierarchy tree item.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    [HierarchyContextMenuTarget(typeof(XRNode), 0)]
    public class DefaultContextMenu : HierarchyContextMenu
    {
        private IUndoManager _undoManager;
        private HierarchyView _hierarchyView;
        private EditorSceneManager _sceneManager;
        private IHotkeyManager _hotkeys;
        private ISelectionManager _selectionManager;

        /// <summary>
        /// Overwritten on each AddMenuItems call, so the option callbacks always act on the most
        /// recently shown selection.
        /// </summary>
        private IReadOnlyList<Transform> _selection;

        [Inject]
        public DefaultContextMenu(IUndoManager undo, HierarchyView hierarchyView, EditorSceneManager sceneManager, IHotkeyManager hotkeys, ISelectionManager selection)
        {
            _undoManager = undo;
            _hierarchyView = hierarchyView;
            _sceneManager = sceneManager;
            _hotkeys = hotkeys;
            _selectionManager = selection;
        }


        public override void AddMenuItems(ContextMenuBuilder contextMenu, IReadOnlyList<Transform> selection)
        {
            _selection = selection;

            // Activate is enabled only if the selection is non-empty, every item is editable, and
            // every item has an XRObject that is currently inactive. For example, with one active
            // and one inactive object selected, neither Activate nor Deactivate is enabled.
            contextMenu.AddOption("Activate", () => ToggleActivation(true), () => CanUseOption(selection) && CanToggleDisplay(true), true);
            contextMenu.AddOption("Deactivate", () => ToggleActivation(false), () => CanUseOption(selection) && CanToggleDisplay(false), true);
            contextMenu.AddOption("Rename", Rename, () => CanUseOption(selection) && CanRename(), true);
            contextMenu.AddOption("Delete", Delete, () => CanUseOption(selection) && CanDelete(), true);
        }

        bool CanUseOption(IReadOnlyList<Transform> selection)
        {
            // An empty selection disables every option here, because All would otherwise return
            // true on no items.
            if (selection.Count <= 0) return false;
            return selection.All(s => s.IsEditable());
        }
        private bool CanToggleDisplay(bool on)
        {
            // Returns false if any selected transform lacks an XRObject, so mixed selections
            // cannot be toggled.
            return _selection.Select(t => t.GetComponent<XRObject>()).All(obj => obj != null && obj.IsActive != on);
        }

        private void ToggleActivation(bool on)
        {
            // ToArray takes a snapshot, so redo and undo act on the same objects even after
            // _selection is replaced. Undo sets every object to !on, which restores its prior
            // state because CanToggleDisplay required all of them to start at !on.
            var objs = _selection.Select(t => t.GetComponent<XRObject>()).ToArray();
            _undoManager.AddCommand(
                () => objs.ForEach(o => o.IsActive = on),
                () => objs.ForEach(o => o.IsActive = !on),
                true
            );
        }
        
        private void ToggleObjectsActivation()
        {
            var map = _selectionManager
                .FilterSelect(t => t.GetComponent<XRObject>())
                .Select(xrObject => (xrObject, xrObject.IsActive))
                .ToArray();

            _undoManager.AddCommand(
                () =>
                {
                    foreach (var (obj, on) in map)
                    {
                        obj.IsActive = !on;
                    }
                },
                () =>
                {
                    foreach (var (obj, on) in map)
                    {
                        obj.IsActive = on;
                    }
                }
            );
        }

        private bool CanDelete()
        {
            // Both the scene manager and every individual transform must allow deletion.
            return _sceneManager.CanDelete(_selection) && _selection.All(t => t.CanDelete());
        }
        private void Delete()
        {
            _sceneManager.DeleteObjects(_selection);
        }
        private bool CanRename()
        {
            // Renaming works on a single item only, because Rename edits _selection[0].
            return _selection.Count == 1;
        }
        /// <summary>
        /// Finds the tree item shown for the selected transform and starts its inline rename.
        /// </summary>
        private void Rename()
        {
            ((HierarchyTreeItem)_hierarchyView.TreeView.GetTreeViewItem(_selection[0])).PopRename();
        }
    }
}
