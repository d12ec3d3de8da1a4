/*
 * Adds "Create/Folder" and "Create/EmptyObject" entries to the hierarchy context menu for XRNode
 * selections. Each entry is enabled only when exactly one transform is selected and that transform
 * passes its utility's parent check. Choosing one builds the node, parents it under the selected
 * transform, registers it with the scene manager and then resets its transform.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Order 1 sorts these entries after providers with order 0 (such as DefaultContextMenu) and
    /// before those with higher orders.
    /// </summary>
    [HierarchyContextMenuTarget(typeof(XRNode), 1)]
    public class CreateObjectContextMenu : HierarchyContextMenu
    {
        private readonly EditorSceneManager _sceneManager;
        
        public CreateObjectContextMenu(EditorSceneManager sceneManager)
        {
            _sceneManager = sceneManager;
        }
        public override void AddMenuItems(ContextMenuBuilder contextMenu, IReadOnlyList<Transform> selection)
        {
            // The action lambdas capture this selection list and read its first element only when
            // they are invoked.
            contextMenu.AddOption("Create/Folder", () => AddObjectToScene(CreateFolder(), selection[0]), () => CanCreateFolder(selection));
            contextMenu.AddOption("Create/EmptyObject",() => AddObjectToScene(CreateLocator(), selection[0]), () => CanCreateLocator(selection));
        }

        private void AddObjectToScene(XRNode obj, Transform parent)
        {
            // The node is parented before the scene manager registers it, and the reset runs last,
            // after both steps.
            obj.transform.parent = parent;
            _sceneManager.AddObject(obj);
            obj.transform.Reset();
        }

        private bool CanCreateFolder(IReadOnlyList<Transform> selection)
        {
            if (selection.Count != 1)
            {
                return false;
            }

            return XRFolderUtils.IsValidFolderParent(selection[0]);
        }
        private static XRFolder CreateFolder()
        {
            var obj = XRNode.New<XRFolder>("New Folder");
            // Every new folder gets a fresh FolderId from GuidUtils.
            obj.FolderId = GuidUtils.NewGuid();
            return obj;
        }

        private static bool CanCreateLocator(IReadOnlyList<Transform> selection)
        {
            if (selection.Count != 1)
            {
                return false;
            }

            return XRLocatorUtils.IsValidLocatorParent(selection[0]);
        }

        public static XRLocator CreateLocator()
        {
            return XRLocator.New();
        }
    }
}
