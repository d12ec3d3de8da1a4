/*
 * Drives the editor's InspectorView: editing values, renaming, picking a scene component, choosing
 * a catalog layout, locking an axis, zeroing, adding, removing, copying and pasting components,
 * keeping colour palettes, and dragging polygon points in the viewport. Each test opens the editor
 * itself and usually creates a project. The helpers select objects with Show, find a component's
 * inspector with Item and a property's drawer with Row, and type into fields with Type so that
 * each edit becomes one undo step. Most tests end with NoNewErrors, which fails if anything was
 * logged after the first selection was shown.
 */
using System.Linq;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>
    /// The editor's inspector, through InspectorView as the editor's installers bind it:
    /// the selection's components shown one inspector each and renamed, values edited with undo,
    /// components added, removed, copied and pasted, a scene component picked, colour palettes kept,
    /// polygon points dragged in the viewport, the scene's catalog layout, axis limits and the zero
    /// button; then the rules that a needed component stays and a read-only property takes no edits.
    /// </summary>
    public class InspectorTests : EditorSceneTest
    {
        private InspectorView Inspector => View<InspectorView>();

        /// <summary>
        /// AxisTransform is added to every object made here, so the inspector has a transform item
        /// whose rows the tests can edit.
        /// </summary>
        private XRObject NewObject(string name)
        {
            var node = AddObject<XRObject>(name);
            node.gameObject.AddComponent<AxisTransform>();
            return node;
        }

        /// <summary>
        /// Stays null until the first Show, or until a test sets it when it selects without Show;
        /// the count of logged errors at that moment is the baseline.
        /// </summary>
        private int? _errorsBefore;

        /// <summary>No error was logged since a selection was first shown, that is by the inspector's job.</summary>
        private void NoNewErrors()
        {
            // With no baseline, Skip(0) counts every logged error.
            var errors = Errors.Skip(_errorsBefore ?? 0).ToArray();
            // On failure the message lists the new errors, joined by " | ".
            Assert.True(errors.Length == 0, string.Join(" | ", errors));
        }

        private void Show(params Component[] objects)
        {
            // ??= keeps the first baseline, so showing a second object does not hide errors logged
            // while the first one was shown.
            _errorsBefore ??= Errors.Count;
            Select(Selection, objects.Select(o => o.transform).ToArray());
            // One step lets the inspector rebuild its items for the new selection.
            StandInEngine.Step();
        }

        private InspectorItem Item<T>() => Inspector.InspectorList.Items[typeof(T)];

        private static TDrawer Row<TDrawer>(InspectorItem item, string property) where TDrawer : InspectorPropertyDrawerBase
        {
            // Includes inactive drawers, and Single asserts that exactly one drawer has that
            // property name.
            return item.Data.GetComponentsInChildren<TDrawer>(true).Single(d => d.Property.Name == property);
        }

        /// <summary>Types into a field and waits past the pause after which the edit becomes an undo step.</summary>
        private static void Type(UndoInputField field, string text)
        {
            field.Input.text = text;
            for (var i = 0; i < 40; i++) StandInEngine.Step();
        }

        private void UndoLast()
        {
            Undo.TryUndo();
            // The step after undo lets the views refresh before the asserts read them.
            StandInEngine.Step();
        }

        /// <summary>Opens the item's context menu and clicks the entry.</summary>
        private static void ContextMenu(InspectorItem item, string entry)
        {
            item.ShowContextMenu(Vector3.zero, false);
            var button = ContextMenuPanel.Instance.ItemList.Items[entry].GetComponent<Button>();
            // Fails with the entry's name as the message if the entry is disabled, rather than
            // clicking a button that cannot be clicked.
            Assert.True(button.interactable, entry);
            button.onClick.Invoke();
            StandInEngine.Step();
        }

        [Fact]
        public void ThePositionEditedInTheInspectorMovesTheObjectAndUndoPutsItBack()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");

            Show(box);

            var item = Item<AxisTransform>();
            Assert.IsType<AxisTransformInspector>(item.Data);
            Type(Row<Vector3PropertyDrawer>(item, "LocalPosition").Input.XInput, "2.5");
            Assert.Equal(2.5f, box.transform.localPosition.x);

            UndoLast();
            // Undo returns x to 0, where the new object started.
            Assert.Equal(0f, box.transform.localPosition.x);
            NoNewErrors();
        }

        [Fact]
        public void AClipSelectedInATimelineShowsItsInspectorWithoutAddComponent()
        {
            OpenEditor();
            CreateProject();
            var track = TimelineTrack.Create<ColorTrack>();
            var clip = track.AddClip(0, 2);
            // The clip is not selected through Show, so the error baseline is taken here.
            _errorsBefore = Errors.Count;

            // Timeline selections reach the inspector as a TimelineSelectionChanged event raised
            // on the event system, here of type CLIP.
            Container.Resolve<IEventSystem>().Invoke(new TimelineSelectionChanged(new TimelineNode[] { clip }, SelectionType.CLIP));
            StandInEngine.Step();

            Assert.IsType<ColorClipInspector>(Item<ColorClip>().Data);
            // Add Component is disabled while a timeline clip is shown.
            Assert.False(Inspector.AddComponentButton.interactable);
            Type(Row<NumberPropertyDrawer>(Item<ColorClip>(), "Duration").Input, "3.5");
            Assert.Equal(3.5f, clip.Duration);
            NoNewErrors();
        }

        [Fact]
        public void ALayerTrackWithoutALayerManagerShowsItsInspector()
        {
            OpenEditor();
            CreateProject();
            var track = TimelineTrack.Create<LayerTrack>();
            // The track is never given a layer manager, yet the inspector must still build without
            // logging errors.
            _errorsBefore = Errors.Count;

            Container.Resolve<IEventSystem>().Invoke(new TimelineSelectionChanged(new TimelineNode[] { track }, SelectionType.TRACK));
            StandInEngine.Step();

            Assert.IsType<LayerTrackInspector>(Item<LayerTrack>().Data);
            NoNewErrors();
        }

        [Fact]
        public void TwoSelectedObjectsAreEditedTogetherAndMixedValuesShowEmpty()
        {
            OpenEditor();
            CreateProject();
            var left = NewObject("Left");
            var right = NewObject("Right");
            right.transform.localPosition = new Vector3(0, 5, 0);
            Show(left, right);

            var position = Row<Vector3PropertyDrawer>(Item<AxisTransform>(), "LocalPosition").Input;
            // Y differs between the two objects (0 and 5), so its field shows empty, while X,
            // equal on both, shows the shared value.
            Assert.Equal("", position.YInput.Value);
            Type(position.XInput, "4");

            // Typing X changes only X on each object and keeps each Y: (4,0,0) and (4,5,0).
            Assert.Equal(new Vector3(4, 0, 0), left.transform.localPosition);
            Assert.Equal(new Vector3(4, 5, 0), right.transform.localPosition);
            NoNewErrors();
        }

        [Fact]
        public void TheSelectionIsRenamedInTheNameField()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");
            Show(box);

            // The Name field sits in the inspector's header rather than in a component's item, so
            // it is searched over the whole inspector.
            Type(Inspector.GetComponentsInChildren<TextPropertyDrawer>().Single(d => d.Property.Name == "Name").Input, "Crate");
            Assert.Equal("Crate", box.name);

            UndoLast();
            Assert.Equal("Box", box.name);
            NoNewErrors();
        }

        [Fact]
        public void ASceneComponentIsPickedInTheTargetWindow()
        {
            OpenEditor();
            var scene = CreateProject();
            var lobby = scene.AddLibraryObject<Hotspot>();
            lobby.name = "Lobby";
            Show(scene);

            var home = Row<ComponentPropertyDrawer>(Item<XRScene>(), "Home");
            // The Choose button opens the SelectTargetWindow, which lists the scene components
            // that can be picked.
            home.Input.ChooseButton.onClick.Invoke();
            StandInEngine.Step();
            var window = Container.Resolve<SelectTargetWindow>();
            Assert.True(window.gameObject.activeSelf);
            var choice = window.Targets.Single(item => item.Data == lobby);
            ((UnityEngine.EventSystems.IPointerClickHandler) choice).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { clickCount = 2 });
            StandInEngine.Step();

            Assert.Same(lobby, scene.Home);
            Assert.False(window.gameObject.activeSelf);
            // The drawer's label then shows the picked object's name.
            Assert.Equal("Lobby", home.Input.NameText.text);
            NoNewErrors();
        }

        [Fact]
        public void ACustomCatalogLayoutChosenForTheSceneIsKeptWithTheProject()
        {
            OpenEditor();
            var scene = CreateProject();
            // Builds a catalog archive with a meta.json giving its Id and Name and an index.html
            // in the catalog folder.
            var file = System.IO.Path.Combine(DataPath, "brochure.xrcatalog");
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("meta.json", "{\"Id\":\"brochure\",\"Name\":\"Brochure\"}");
                zip.AddEntry(CatalogTemplateFile.CATALOG_FOLDER + "/index.html", "<html></html>");
                zip.Save(file);
            }

            Show(scene);
            // The answer is queued before the layout changes, because choosing Custom is what asks
            // the file browser for a file.
            SFB.StandaloneFileBrowser.QueueAnswer(file);
            // The second layout of the scene is the catalog's: Custom asks for its file.
            var catalog = Item<XRScene>().Data.GetComponentsInChildren<EnumPropertyDrawer>(true).Where(d => d.Property.Name == "Layout").ElementAt(1);
            catalog.Input.Input.value = (int) LayoutMode.Custom;
            StandInEngine.Step();

            // The name read from the archive's meta.json is kept on the project, shown in a label
            // of the scene's inspector, and stored in the template settings for the catalog
            // layout.
            Assert.Equal("Brochure", ProjectManager.FileProject.CustomCatalogTemplate.Name);
            Assert.Contains("Brochure", Item<XRScene>().Data.GetComponentsInChildren<LabelPropertyDrawer>(true).Select(l => l.NameText.text));
            Assert.Equal("Brochure", new ProjectTemplateSettings().Get(ProjectLayout.Catalog).Name);
            NoNewErrors();
        }

        [Fact]
        public void LockingAnAxisInTheConstrainPanelLimitsItToTheCurrentValue()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");
            // With x at 2, locking the X axis sets its limits to (2, 2).
            box.transform.localPosition = new Vector3(2, 0, 0);
            var constrains = box.gameObject.AddComponent<TransformConstrains>();
            Show(box);

            var panel = Item<TransformConstrains>().Data.GetComponentsInChildren<ConstrainPanel>(true).First();
            // Setting the X axis dropdown to Locked is enough; one step applies the change.
            panel.XPanel.ModeDropdown.Input.value = (int) ConstrainMode.Locked;
            StandInEngine.Step();

            var x = constrains.PositionConstrainData.GetData(TransformAxis.X);
            Assert.Equal(ConstrainMode.Locked, x.Mode);
            Assert.Equal(new Vector2(2, 2), x.Limits);
            NoNewErrors();
        }

        [Fact]
        public void ZeroResetsTheTransformAndWithTheScaleLockedItsScale()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");
            box.transform.localPosition = new Vector3(1, 2, 3);
            box.transform.localScale = new Vector3(2, 2, 2);
            Show(box);
            var item = Item<AxisTransform>();

            // With FreezeScale on, Zero also resets the scale: position (1,2,3) becomes 0 and
            // scale (2,2,2) becomes 1.
            Row<TogglePropertyDrawer>(item, "FreezeScale").Input.Input.isOn = true;
            Row<ButtonPropertyDrawer>(item, "Zero").GetComponentInChildren<Button>(true).onClick.Invoke();
            StandInEngine.Step();
            Assert.Equal(Vector3.zero, box.transform.localPosition);
            Assert.Equal(Vector3.one, box.transform.localScale);

            UndoLast();
            // A single undo restores both position and scale, so Zero is one undo step.
            Assert.Equal(new Vector3(1, 2, 3), box.transform.localPosition);
            Assert.Equal(new Vector3(2, 2, 2), box.transform.localScale);
            NoNewErrors();
        }

        [Fact]
        public void AComponentAddedFromTheListCanBeRemovedAndBothUndo()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");
            Show(box);

            Inspector.AddComponentButton.onClick.Invoke();
            // The list's entries are keyed by the component type's name.
            var entry = Inspector.AddComponentList.Items[nameof(TransformConstrains)];
            entry.GetComponent<Button>().onClick.Invoke();
            StandInEngine.Step();
            Assert.NotNull(box.GetComponent<TransformConstrains>());
            Assert.IsType<TransformConstrainsInspector>(Item<TransformConstrains>().Data);

            ContextMenu(Item<TransformConstrains>(), "RemoveComponent");
            Assert.Null(box.GetComponent<TransformConstrains>());
            Assert.False(Inspector.InspectorList.HasItem(typeof(TransformConstrains)));

            // Undo runs in reverse order: the first undo brings back the removed component, and
            // the second takes away the one that was added.
            UndoLast();
            Assert.NotNull(box.GetComponent<TransformConstrains>());
            UndoLast();
            Assert.Null(box.GetComponent<TransformConstrains>());
            NoNewErrors();
        }

        [Fact]
        public void ACustomPivotAddedToAMeshWithoutAColliderRunsWithoutErrors()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");
            // The mesh has a MeshFilter but no collider.
            box.gameObject.AddComponent<MeshFilter>();
            Show(box);

            Inspector.AddComponentButton.onClick.Invoke();
            Inspector.AddComponentList.Items[nameof(CustomPivotComponent)].GetComponent<Button>().onClick.Invoke();
            StandInEngine.Step();
            // Two steps run before the check, so errors logged during the frame after the
            // component is added are counted too.
            StandInEngine.Step();

            Assert.NotNull(box.GetComponent<CustomPivotComponent>());
            NoNewErrors();
        }

        [Fact]
        public void ValuesCopiedFromOneObjectArePastedIntoAnotherAndUndone()
        {
            OpenEditor();
            CreateProject();
            var source = NewObject("Source");
            source.transform.localPosition = new Vector3(1, 2, 3);
            var target = NewObject("Target");

            Show(source);
            ContextMenu(Item<AxisTransform>(), "CopyComponent");
            Show(target);
            // Copy is done while the source is shown, and paste after the target is shown.
            ContextMenu(Item<AxisTransform>(), "PasteComponent");
            Assert.Equal(new Vector3(1, 2, 3), target.transform.localPosition);

            UndoLast();
            // Undoing the paste returns the target to zero, its starting position.
            Assert.Equal(Vector3.zero, target.transform.localPosition);
            NoNewErrors();
        }

        [Fact]
        public void APaletteIsSavedAndReadBack()
        {
            OpenEditor();
            var palettes = Container.Resolve<IColorPaletteService>();
            palettes.Create("Brand").Add(Color.red);
            palettes.SetDefault("Brand");
            // The blue added after SetDefault must also be stored, since the reloaded palette is
            // expected to hold both colours.
            palettes.Get("Brand").Add(Color.blue);

            // A fresh service is built, and Initialize reads back what the first service stored,
            // keeping the colours in order and the default name.
            var reloaded = new ColorPaletteService();
            reloaded.Initialize();
            Assert.Equal(new[] { Color.red, Color.blue }, reloaded.Get("Brand").Colors);
            Assert.Equal("Brand", reloaded.GetDefault().Name);
        }

        [Fact]
        public void APolygonPointDraggedInTheViewportMovesAndUndoPutsItBack()
        {
            OpenEditor();
            CreateProject();
            var polygon = AddObject<PolygonModel>("Floor");
            // The corner is kept as a Vector3 value, so it holds the start position for the
            // comparisons after the drag.
            var corner = polygon.Points[0];
            Show(polygon);
            // The Edit button turns on point editing for the polygon.
            Row<ButtonPropertyDrawer>(Item<PolygonModel>(), "Edit").GetComponentInChildren<Button>(true).onClick.Invoke();

            // The viewport's camera comes to rest on the new object first.
            for (var i = 0; i < 60; i++) StandInEngine.Step();
            var viewport = CameraViewport.Current;
            ((UnityEngine.EventSystems.IPointerEnterHandler) viewport).OnPointerEnter(null);
            var world = polygon.transform.TransformPoint(corner);
            Vector2 point = viewport.Camera.WorldToScreenPoint(world);
            // Clicking the corner's screen point selects it and puts the move handle on it.
            Click(point);
            for (var i = 0; i < 20; i++) StandInEngine.Step();
            // The move handle's x axis starts at the selected point: pressed on it and dragged along it.
            var axis = ((Vector2) viewport.Camera.WorldToScreenPoint(world + Vector3.right) - point).normalized;
            // The press lands 30 px along the axis, on the handle, and the drag ends 90 px along
            // it, a move of 60 px.
            StandInInput.MoveMouse(point + axis * 30);
            StandInInput.SetKey(KeyCode.Mouse0, true);
            StandInEngine.Step();
            StandInInput.MoveMouse(point + axis * 90);
            StandInEngine.Step();
            StandInInput.SetKey(KeyCode.Mouse0, false);
            StandInEngine.Step();

            // x must grow by more than 0.1 while z stays the same to three decimals; the failure
            // message prints the point.
            Assert.True(polygon.Points[0].x > corner.x + 0.1f, polygon.Points[0].ToString());
            Assert.Equal(corner.z, polygon.Points[0].z, 3);
            UndoLast();
            Assert.Equal(corner, polygon.Points[0]);
            NoNewErrors();
        }

        private static void Click(Vector2 position)
        {
            StandInInput.MoveMouse(position);
            StandInInput.SetKey(KeyCode.Mouse0, true);
            StandInEngine.Step();
            StandInInput.SetKey(KeyCode.Mouse0, false);
            StandInEngine.Step();
        }

        [Fact]
        public void AComponentThatAnotherNeedsCannotBeRemoved()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");
            box.gameObject.AddComponent<TransformConstrains>();
            Show(box);

            // TransformConstrains on the box needs AxisTransform, so removing AxisTransform is
            // refused, and both the component and its item stay.
            Item<AxisTransform>().OnTryRemoveComponent.Invoke();
            StandInEngine.Step();

            Assert.NotNull(box.GetComponent<AxisTransform>());
            Assert.True(Inspector.InspectorList.HasItem(typeof(AxisTransform)));
        }

        [Fact]
        public void AReadOnlyTextTakesNoEdits()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");
            // A read-only property whose getter and setter act on the component's name.
            var property = new TextProperty("Name", o => ((Component) o).name, (o, v) => ((Component) o).name = (string) v)
            {
                IsReadOnly = true,
            };
            // FindInputPrefab returns the drawer prefab registered for this kind of property.
            Assert.True(Container.Resolve<InspectorProperties>().FindInputPrefab(property, out var prefab));
            // The drawer is instantiated through the container so that its dependencies are
            // injected.
            var drawer = (TextPropertyDrawer) Container.InstantiatePrefabForComponent<InspectorPropertyDrawerBase>(prefab, Inspector.transform);
            drawer.LoadProperty(property);
            // OnActivate binds the drawer to the box as its target.
            drawer.OnActivate(new object[] { box });

            Type(drawer.Input, "Crate");

            // The name stays "Box" even after typing and the wait that would commit an edit.
            Assert.Equal("Box", box.name);
        }
    }
}
