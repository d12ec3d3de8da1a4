/*
 * Drives the editor's hierarchy view, its right-click and main menus, the layers view, and the
 * rules for deleting and duplicating objects. Each test starts from an opened editor with a new
 * project. Hotkeys are simulated with Press, which holds a key for one engine step and releases it
 * for the next. Hotkeys only reach a view that has focus, which Focus gives by hovering the view
 * and clicking in it. The tree's rows are read as Transforms from Hierarchy.TreeView.Items, and
 * the selection is read from Selection.Selected.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The editor's hierarchy, its right-click menu, the layers and the editor's object rules,
    /// through the views as the editor's installers bind them in the Lobby scene.
    /// </summary>
    public class HierarchyTests : EditorSceneTest
    {
        public HierarchyTests()
        {
            OpenEditor();
            CreateProject();
        }

        private static void Press(KeyCode key)
        {
            // The key is down for one step and up for the next, so code polling the input sees a
            // full press followed by a release.
            StandInInput.SetKey(key, true);
            StandInEngine.Step();
            StandInInput.SetKey(key, false);
            StandInEngine.Step();
        }

        /// <summary>A click in the view gives it the focus, which its hotkeys need.</summary>
        private static void Focus(EditorView view)
        {
            view.OnPointerEnter(null);
            Press(KeyCode.Mouse0);
            // The pointer leaves again, but the later hotkey presses still work, so the focus
            // outlasts the hover.
            view.OnPointerExit(null);
        }

        /// <summary>
        /// Looked up again on each use through View&lt;T&gt; rather than stored in a field.
        /// </summary>
        private HierarchyView Hierarchy => View<HierarchyView>();

        [Fact]
        public void TheSearchListsTheMatchingObjectsFlatAndClearingItBringsTheTreeBack()
        {
            AddObject<XRObject>("Pump");
            AddObject<XRObject>("Valve");
            var search = Hierarchy.GetComponentInChildren<TMPro.TMP_InputField>();

            // "pu" matches "Pump" even though the case differs, and excludes "Valve". The scene
            // root is not listed either, so the matches come as a flat list rather than under
            // their parents.
            search.text = "pu";
            Assert.Equal(new[] { "Pump" }, Hierarchy.TreeView.Items.Cast<Transform>().Select(t => t.name));

            // Clearing the text puts the tree back, with the scene root as its first row and
            // expanded.
            search.text = "";
            Assert.Equal(ActiveScene.transform, Hierarchy.TreeView.Items.Cast<Transform>().First());
            Assert.True(Hierarchy.TreeView.IsExpanded(ActiveScene.transform));
        }

        [Fact]
        public void TheSearchLeavesOutObjectsHiddenFromTheHierarchy()
        {
            AddObject<XRObject>("Pump");
            // "Pump handle" also contains "pu", but DisableHierarchy keeps it out of the results.
            AddObject<XRObject>("Pump handle").transform.DisableHierarchy();
            var search = Hierarchy.GetComponentInChildren<TMPro.TMP_InputField>();

            search.text = "pu";
            Assert.Equal(new[] { "Pump" }, Hierarchy.TreeView.Items.Cast<Transform>().Select(t => t.name));
        }

        [Fact]
        public void F2RenamesTheSelectedObjectInItsRowAlone()
        {
            var pump = AddObject<XRObject>("Pump");
            var valve = AddObject<XRObject>("Valve");
            // A row exists only once its parents are expanded, and ExpandTo walks up through
            // t.parent to open them; GetTreeViewItem below needs that row.
            Hierarchy.TreeView.ExpandTo(pump.transform, t => t.parent);
            Select(Selection, pump.transform);
            Focus(Hierarchy);

            Press(KeyCode.F2);
            var row = (HierarchyTreeItem)Hierarchy.TreeView.GetTreeViewItem(pump.transform);
            Assert.True(row.RenameField.IsBeenEdited);

            row.RenameField.EditInput.Input.text = "Main pump";
            // Raising onEndEdit after setting the text commits the name, as finishing the edit in
            // the field would.
            row.RenameField.EditInput.Input.onEndEdit.Invoke("Main pump");
            Assert.Equal("Main pump", pump.name);
            // Each row, copied from the row prefab, has its own rename event.
            Assert.Equal("Valve", valve.name);
            // The scene root, which the new project names "Plant", keeps its name as well.
            Assert.Equal("Plant", ActiveScene.name);
        }

        [Fact]
        public void HomeSelectsTheRootAndTheArrowKeysCollapseAndExpand()
        {
            var pump = AddObject<XRObject>("Pump");
            var valve = AddObject<XRObject>("Valve", pump.transform);
            // Expanding down to the valve leaves the pump expanded, which the arrow keys below
            // rely on.
            Hierarchy.TreeView.ExpandTo(valve.transform, t => t.parent);
            Select(Selection, valve.transform);
            Focus(Hierarchy);

            // Home replaces the whole selection with the scene root.
            Press(KeyCode.Home);
            Assert.Equal(new[] { ActiveScene.transform }, Selection.Selected);

            Select(Selection, pump.transform);
            // Left collapses the selected expanded pump. The first Right expands it again, and a
            // second Right on an already expanded row moves the selection to its first child.
            Press(KeyCode.LeftArrow);
            Assert.False(Hierarchy.TreeView.IsExpanded(pump.transform));
            Press(KeyCode.RightArrow);
            Assert.True(Hierarchy.TreeView.IsExpanded(pump.transform));
            Press(KeyCode.RightArrow);
            Assert.Equal(new[] { valve.transform }, Selection.Selected);
        }

        [Fact]
        public void TheRightClickMenuCreatesAFolderInTheSelectedFolder()
        {
            // The folder is the XRFolder that holds the scene's Hotspot; passing true lets the
            // search include inactive objects.
            var folder = ActiveScene.GetComponentInChildren<Hotspot>(true).GetComponentInParent<XRFolder>();
            Select(Selection, folder.transform);
            var menu = Hierarchy.GetComponentInChildren<Battlehub.UIControls.MenuControl.Menu>();

            menu.Open();
            Assert.Contains(menu.Items, i => i.Path == "Rename");
            // Click returns whether the path was found and run.
            Assert.True(menu.Click("Create/Folder"));

            // Single asserts that exactly one folder named "New Folder" now exists under the
            // selected folder.
            var created = folder.GetComponentsInChildren<XRFolder>().Single(f => f.name == "New Folder");
            Assert.Equal(folder.transform, created.transform.parent);
        }

        [Fact]
        public void TheMainMenusItemsAreCopiedUnderItsLabelsAndRunFromThere()
        {
            // CopyContextMenuItems exposes as Target the menu that receives the copied entries.
            var menu = Object.FindObjectOfType<CopyContextMenuItems>().Target;
            AddObject<XRObject>("Pump");
            // The new object marks the scene dirty, so the save below has something to clear.
            Assert.True(SceneManager.IsSceneDirty);

            menu.Open();
            // The copied entries appear in this order and no others, each under its label path.
            Assert.Equal(new[] { "File/Save", "File/ExportHtml5", "File/Close" }, menu.Items.Select(i => i.Path));
            Assert.True(menu.Click("File/Save"));

            // Pump waits until the dirty flag clears, because the save is allowed to finish in a
            // later frame than the click.
            Assert.True(Pump(() => !SceneManager.IsSceneDirty));
        }

        [Fact]
        public void ALayerIsCreatedMovedToTheTopGivenTheSelectionAndHidden()
        {
            var layers = View<LayersView>();
            // The layers tab is opened (its view stays hidden when a project loads).
            layers.Show();
            var manager = ActiveScene.LayerManager;
            var pump = AddObject<XRObject>("Pump");
            var renderer = pump.gameObject.AddComponent<MeshRenderer>();
            var item = pump.gameObject.AddComponent<XRLayerItem>();
            // Registering the item with the manager is what lets layers take the object and hide
            // its renderer.
            manager.RegisterItem(item);
            foreach (var name in new[] { "Pipes", "Valves" })
            {
                layers.NewLayerName.text = name;
                layers.AddNewLayerButton.onClick.Invoke();
            }
            // After the loop the order is Default, Pipes, Valves.
            var valves = manager.Layers.Single(l => l.Name == "Valves");
            var row = layers.LayerList.GetItem(valves.Id);

            // GoToTop puts Valves directly after Default, which stays first: Default, Valves,
            // Pipes.
            row.OnMoveLayer(MoveLayerAction.GoToTop);
            Assert.Equal(new[] { "Default", "Valves", "Pipes" }, manager.Layers.Select(l => l.Name));

            Select(Selection, pump.transform);
            // AddButton adds the objects currently selected to this row's layer.
            row.AddButton.onClick.Invoke();
            Assert.Contains(item, valves.Items);

            // Turning on the toggle sets the Hide flag, and the layer disables the item's
            // renderer; the undo below re-enables it.
            row.HideToggle.Input.isOn = true;
            Assert.True(valves.HasFlag(XRLayerFlag.Hide));
            Assert.False(renderer.enabled);
            Undo.TryUndo();
            Assert.True(renderer.enabled);
        }

        [Fact]
        public void UndoingAnAddToALayerTakesOutOnlyTheObjectsThatItAdded()
        {
            var layers = View<LayersView>();
            layers.Show();
            var manager = ActiveScene.LayerManager;
            // Creates an object and registers a layer item on it, as the layers view needs.
            XRLayerItem Item(string name)
            {
                var item = AddObject<XRObject>(name).gameObject.AddComponent<XRLayerItem>();
                manager.RegisterItem(item);
                return item;
            }
            var pump = Item("Pump");
            var valve = Item("Valve");
            layers.NewLayerName.text = "Pipes";
            layers.AddNewLayerButton.onClick.Invoke();
            var pipes = manager.Layers.Single(l => l.Name == "Pipes");
            var row = layers.LayerList.GetItem(pipes.Id);

            Select(Selection, pump.transform);
            row.AddButton.onClick.Invoke();
            Select(Selection, pump.transform, valve.transform);
            // The second add covers the pump and the valve, but only the valve is new to the
            // layer.
            row.AddButton.onClick.Invoke();
            Assert.Equal(new[] { pump, valve }, pipes.Items);

            Undo.TryUndo();
            // Undoing the second add removes only the valve; the pump, which came from the first
            // add, stays.
            Assert.Equal(new[] { pump }, pipes.Items);
        }

        [Fact]
        public void ALayersOptionsOfferTheMovesItCanMake()
        {
            var layers = View<LayersView>();
            layers.Show();
            foreach (var name in new[] { "Pipes", "Valves" })
            {
                layers.NewLayerName.text = name;
                layers.AddNewLayerButton.onClick.Invoke();
            }

            // Opens the layer's options menu and reports whether the entry for the move, keyed by
            // the enum's name, can be clicked.
            bool Offered(string layer, MoveLayerAction move)
            {
                var id = ActiveScene.LayerManager.Layers.Single(l => l.Name == layer).Id;
                layers.LayerList.GetItem(id).OptionsButton.onClick.Invoke();
                return ContextMenuPanel.Instance.ItemList.Items[move.ToString()].GetComponent<Button>().interactable;
            }

            // Under the default layer, which stays first.
            Assert.False(Offered("Pipes", MoveLayerAction.MoveUp));
            // The order is Default, Pipes, Valves: Pipes can move down but not up past Default,
            // while Valves, being last, can go to the top but not further down.
            Assert.True(Offered("Pipes", MoveLayerAction.MoveDown));
            Assert.True(Offered("Valves", MoveLayerAction.GoToTop));
            Assert.False(Offered("Valves", MoveLayerAction.GoToBottom));
        }

        [Fact]
        public void TheDefaultLayerStaysFirstWhateverTheMove()
        {
            var manager = ActiveScene.LayerManager;
            var pipes = manager.CreateLayer("Pipes");

            // MoveLayer returns the layer's new index, and Pipes already sits at index 1, right
            // under Default, so moving it up or to the top leaves it at 1.
            Assert.Equal(1, manager.MoveLayer(pipes, MoveLayerAction.MoveUp));
            Assert.Equal(1, manager.MoveLayer(pipes, MoveLayerAction.GoToTop));
            // Even sent to the bottom, Default stays at index 0.
            Assert.Equal(0, manager.MoveLayer(manager.Layers[0], MoveLayerAction.GoToBottom));
            Assert.Equal(XRLayerManager.DEFAULT_LAYER_ID, manager.Layers[0].Id);
        }

        [Fact]
        public void AnObjectThatGoesOnlyWithItsRootRefusesDeleteAndAPlainOneIsDeleted()
        {
            var cutPlane = ActiveScene.GetComponentInChildren<CutPlane>(true);
            var pump = AddObject<XRObject>("Pump");
            Focus(Hierarchy);

            // Both the cut plane and the scene root go only with their root, so Delete removes
            // nothing from this mixed selection.
            Select(Selection, cutPlane.transform, ActiveScene.transform);
            Assert.False(cutPlane.transform.CanDelete());
            Assert.False(ActiveScene.transform.CanDelete());
            Press(KeyCode.Delete);
            // The comparison with null uses Unity's check for a destroyed object, so the cut plane
            // is both still alive and still parented.
            Assert.True(cutPlane != null && cutPlane.transform.parent != null);

            Select(Selection, pump.transform);
            Press(KeyCode.Delete);
            Assert.True(pump == null);
            Undo.TryUndo();
            // The same reference compares as non-null again, so undo brings back this very object,
            // not a copy, under the scene root.
            Assert.True(pump != null && pump.transform.IsChildOf(ActiveScene.transform));
        }

        [Fact]
        public void AnObjectSelectedWithItsChildThatHasALayerItemIsDeletedWithIt()
        {
            var pump = AddObject<XRObject>("Pump");
            var valve = AddObject<XRObject>("Valve", pump.transform);
            ActiveScene.LayerManager.RegisterItem(valve.gameObject.AddComponent<XRLayerItem>());
            Focus(Hierarchy);

            // The selection holds both the parent and its child, and the child's registered layer
            // item does not stop the deletion.
            Select(Selection, pump.transform, valve.transform);
            Press(KeyCode.Delete);
            Assert.True(pump == null && valve == null);
        }

        [Fact]
        public void LibraryObjectsAndTimelinesMayBeDuplicatedButTheCutPlaneMayNot()
        {
            var cutPlane = ActiveScene.GetComponentInChildren<CutPlane>(true);
            var home = ActiveScene.GetComponentInChildren<Hotspot>(true);
            var animation = XRAnimation.Create("Fade");
            SceneManager.AddObject(animation);

            // Whether an object can be duplicated depends on whether it carries a DuplicateItem
            // component.
            Assert.False(cutPlane.TryGetComponent(out DuplicateItem _));
            Assert.True(home.TryGetComponent(out DuplicateItem _));
            Assert.True(animation.TryGetComponent(out DuplicateItem _));
            // The cut plane's children are left out of the hierarchy: they are not edited by hand.
            Assert.All(cutPlane.transform.GetChildren(), child => Assert.False(child.IsEditable()));
        }
    }
}
