/*
 * Builds the editor's whole object tree for the Lobby scene in code: the players, the scene
 * services, the viewport camera and gizmo, the dialogs and all the views, wired to one another and
 * to the installers that receive them. Build is the entry point. It makes the context menu panel
 * when none exists, then the editor root and the canvas children, and hands the objects that the
 * private helpers return to the installers' fields. Most helpers create a node, fill its
 * component's fields, and return that component, so the caller can pass one object to several
 * consumers. Views are mostly created through Inactive and switched on only after their references
 * are set, so they wake fully wired. The installers come back in the order Build lists them.
 */
using System;
using System.Linq;
using System.Reflection;
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using Battlehub.UIControls;
using Battlehub.UIControls.MenuControl;
using ELNERA.BaseUnity;
using ELNERA.Utilities;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static ELNERA.Host.LicenseScene;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the editor in the Lobby scene: what the scene file holds of it. The editor's
    /// objects go under the parent and its views (each EditorView that ViewsInstaller binds, with
    /// the objects that their serialized fields reference) under the Lobby's canvas, in their
    /// plainest working form; the presentation view joins through the Lobby's meeting lobby. Build
    /// returns the scene context's installers, in order. The context menu panel, a singleton that
    /// EditorSceneInstaller reads while it installs, is made first, awake.
    /// </summary>
    public static class EditorCanvas
    {
        /// <summary>
        /// The canvas must sit on a RectTransform, because the cast below needs one. The screen
        /// size is read once, at build time, for the canvas and the viewport, and nothing here
        /// updates it when the screen is resized later.
        /// </summary>
        public static MonoInstaller[] Build(Transform parent, Canvas canvas, MeetingLobbyView meetingLobby)
        {
            // The panel is built only when no instance exists, so a second call to Build reuses
            // the first panel instead of making a second singleton.
            if (ContextMenuPanel.Instance == null)
                BuildContextMenuPanel();

            // The editor root holds the installers, which are added to it as components, and it is
            // the parent of the non-UI services below.
            var editor = Node("Editor", parent);
            // The event system sits under the parent, beside the editor root rather than inside
            // it.
            Node("EventSystem", parent, typeof(UnityEngine.EventSystems.EventSystem));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            // Windows is the parent of the floating dialogs below: the color picker, the tag
            // selector and the project dialog. The scene installer also receives it as its window
            // parent.
            var windows = (RectTransform)Node("Windows", canvas.transform).transform;

            // The players the timelines and the editor's scene rest on.
            var animation = editor.AddComponent<AnimationPlayer>();
            // The animation player sits on the editor root itself, and its installer receives both
            // that player and the pool.
            var animationInstaller = editor.AddComponent<AnimationPlayerInstaller>();
            Set(animationInstaller, "_player", animation);
            Set(animationInstaller, "_pool", Node("Pool", editor.transform, typeof(XRPoolService)).GetComponent<XRPoolService>());
            // The Procedures node carries an AnimationPlayer of its own next to the
            // ProceduresPlayer, apart from the one on the editor root.
            var procedures = Node("Procedures", editor.transform, typeof(AnimationPlayer), typeof(ProceduresPlayer)).GetComponent<ProceduresPlayer>();
            var proceduresInstaller = editor.AddComponent<ProceduresPlayerInstaller>();
            Set(proceduresInstaller, "_player", procedures);
            // The players that the scene's animation player tools and triggers borrow.
            Node("AnimationPlayerPool", editor.transform, typeof(AnimationPlayerPool));

            // The editor's scene objects.
            var scene = Node("EditorScene", editor.transform, typeof(EditorScene), typeof(UndoManager), typeof(SelectionManager),
                typeof(ConversionManager), typeof(HierarchyIconService), typeof(EditorFrameCamera));
            var editorScene = scene.GetComponent<EditorScene>();
            // The icon table comes from TimelineCanvas.BlankIcons for this element type. The cast
            // holds only if the returned array has exactly that element type.
            scene.GetComponent<HierarchyIconService>().Icons = (HierarchyIconService.IconData[])TimelineCanvas.BlankIcons(typeof(HierarchyIconService.IconData));
            // The title label starts with empty text and is handed to the scene, which sets it
            // later.
            editorScene.AppTitleText = Label("Title", canvas.transform, "");
            var window = Node("WindowActions", canvas.transform, typeof(EditorWindowActions)).GetComponent<EditorWindowActions>();
            // The close and minimize buttons use the single characters "x" and "_" as their
            // visible labels.
            Set(window, "_closeButton", Button("Close", window.transform, "x"));
            Set(window, "_minimizeButton", Button("Minimize", window.transform, "_"));
            Set(window, "_fullScreenToggle", Node("FullScreen", window.transform, typeof(Toggle)).GetComponent<Toggle>());

            // XR starts off; a VR player of this machine turns it on (none can start here).
            Node("DynamicVR", editor.transform, typeof(DynamicVRService));
            // The camera is built before the gizmo, because each gizmo handle is given this
            // camera.
            var viewportCamera = BuildViewportCamera(editor.transform);
            var gizmo = BuildGizmo(editor.transform, viewportCamera.GetComponent<Camera>());

            var sceneInstaller = editor.AddComponent<EditorSceneInstaller>();
            Set(sceneInstaller, "_editor", editorScene);
            // This toast, under the canvas, belongs to the scene installer. The animation errors
            // object below gets a separate toast under itself, so the two never share a text.
            Set(sceneInstaller, "_toast", Toast(canvas.transform));
            // The toast that tells how many animation errors were fixed.
            var errors = Node("AnimationErrors", canvas.transform, typeof(DisplayAnimationErrorMessages));
            Set(errors.GetComponent<DisplayAnimationErrorMessages>(), "_toast", Toast(errors.transform));
            // The pivot editor comes from the viewport camera's object, where BuildViewportCamera
            // added it.
            Set(sceneInstaller, "_pivotEditor", viewportCamera.GetComponent<PivotEditor>());
            Set(sceneInstaller, "_windowParent", windows);
            Set(sceneInstaller, "_converter", scene.GetComponent<ConversionManager>());
            Set(sceneInstaller, "_gizmosHandler", gizmo);
            Set(sceneInstaller, "_dragAndDropService", DragAndDrop(canvas.transform));
            Set(sceneInstaller, "_hierarchyIconService", scene.GetComponent<HierarchyIconService>());
            // The color picker is created inactive under Windows, so it stays hidden until
            // something opens it.
            Set(sceneInstaller, "_colorPicker", Inactive("ColorPicker", windows, typeof(FlexibleColorPicker), typeof(Image)).GetComponent<FlexibleColorPicker>());
            Set(sceneInstaller, "_tagSelectorWindow", TagSelectorCanvas.Build(windows));
            Set(sceneInstaller, "_createProjectDialog", CreateProjectDialog(windows));
            // One inspector item prefab is built here and given both to the scene installer and,
            // further down, to InspectorCanvas.Build, so both use the same object.
            var itemPrefab = InspectorCanvas.ItemPrefab(editor.transform);
            Set(sceneInstaller, "_inspectorItemPrefab", itemPrefab);
            // The target window prefab is built under the editor root, not under the canvas.
            Set(sceneInstaller, "_targetWindowPrefab", InspectorCanvas.TargetWindowPrefab(editor.transform));

            // The main menu is built before the Views node, so it comes earlier among the canvas's
            // children.
            BuildMainMenu(canvas.transform);

            // The views.
            var views = (RectTransform)Node("Views", canvas.transform).transform;
            BuildHierarchy(views);
            BuildLayers(views);
            SplitPanels.Build(views);
            // The viewport needs the camera and gizmo built above: the camera for its input and
            // the gizmo's bindings for its toolbar toggles.
            BuildViewport(views, viewportCamera, gizmo);
            InspectorCanvas.Build(views, itemPrefab);
            BuildPresentation(views, meetingLobby);
            BuildHtml5Runner(views);
            TimelineCanvas.Build(views);
            // The libraries' shared icon service is parented under the editor root, while their
            // views go under Views.
            BuildLibraries(views, editor.transform);

            // The editor's project library (the local projects and the cloud storage).
            var libraryInstaller = editor.AddComponent<SceneLibraryInstaller>();
            // The project library lives on its own node under the editor, and its installer
            // receives only that component.
            Set(libraryInstaller, "_library", Node("ProjectLibrary", editor.transform, typeof(XREditorProjectLibrary)).GetComponent<XREditorProjectLibrary>());

            var viewsInstaller = editor.AddComponent<ViewsInstaller>();
            // The views installer receives the Lobby's canvas itself, not the Views node.
            Set(viewsInstaller, "_canvas", canvas);

            // The procedure document's template and hints, which the procedure inspectors use.
            var extras = editor.AddComponent<ProcedureExtrasInstaller>();
            // Resources.Load returns null when no TextAsset named ProcedureTemplate is found in a
            // Resources folder, so in that case the installer receives null.
            Set(extras, "_procedureTemplate", Resources.Load<TextAsset>("ProcedureTemplate"));
            // The hints object is made inactive and handed over as a prefab, not as a live
            // service.
            var hints = Inactive("ProcedureHints", editor.transform, typeof(ProcedureHintsService));
            Set(extras, "_hintsPrefab", hints.GetComponent<ProcedureHintsService>());

            // The array's order is the order in which the scene context receives the installers.
            // The procedure extras come before the scene installer, and the views installer comes
            // after the library and project manager installers. The project manager and analyzer
            // installers are added with no fields set.
            return new MonoInstaller[]
            {
                animationInstaller,
                proceduresInstaller,
                extras,
                sceneInstaller,
                libraryInstaller,
                editor.AddComponent<EditorProjectManagerInstaller>(),
                viewsInstaller,
                editor.AddComponent<AnimationAnalyzerInstaller>()
            };
        }

        /// <summary>
        /// The main menu bar: its File menu (save, HTML5 export, close) and the menu that gathers
        /// the bar's menus under their labels (as the viewport's right click shows them).
        /// </summary>
        private static void BuildMainMenu(Transform canvas)
        {
            // The bar is a plain node under the canvas. Its buttons and menus are its children.
            var bar = Node("MainMenu", canvas);
            var file = Node("File", bar.transform, typeof(MainMenuButton));
            Label("Label", file.transform, "File");
            // The File menu is a menu with a builder on the same object, and it has its own toast
            // for the saved message.
            var fileMenu = Node("FileMenu", bar.transform, typeof(Battlehub.UIControls.MenuControl.Menu), typeof(SceneFileMenuBuilder));
            Set(fileMenu.GetComponent<SceneFileMenuBuilder>(), "_savedToast", Toast(fileMenu.transform));
            // The File button is linked to its menu directly.
            file.GetComponent<MainMenuButton>().Menu = fileMenu.GetComponent<Battlehub.UIControls.MenuControl.Menu>();

            // The gathering menu lists only the File button, so the File menu's items are the only
            // ones it copies.
            var all = Node("AllMenus", bar.transform, typeof(Battlehub.UIControls.MenuControl.Menu), typeof(CopyContextMenuItems));
            var copy = all.GetComponent<CopyContextMenuItems>();
            copy.Buttons = new[] { file.GetComponent<MainMenuButton>() };
            // The dynamic flag is set through Set, by name, like the other private fields here.
            Set(copy, "_dynamic", true);
        }

        /// <summary>
        /// The right-click menu of lists and timelines (a singleton of the platform's UI).
        /// </summary>
        private static void BuildContextMenuPanel()
        {
            // The root canvas is created with no parent and switched off straight away. The panel,
            // list and item below are therefore built while inactive, and none of them wakes until
            // the last line turns the canvas on.
            var canvas = new GameObject("ContextMenuCanvas", typeof(RectTransform));
            canvas.SetActive(false);
            canvas.AddComponent<Canvas>();
            // The Animator sits beside ContextMenuPanel on the same object.
            var panel = Node("ContextMenu", canvas.transform, typeof(Animator), typeof(ContextMenuPanel)).GetComponent<ContextMenuPanel>();
            var scroll = Node("Scroll", panel.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
            // The scroll's content is a vertical layout, so the items stack top to bottom.
            scroll.content = (RectTransform)Node("Content", scroll.transform, typeof(VerticalLayoutGroup)).transform;
            // The list object itself sits inside the content it fills, because its item container
            // is that same content transform.
            var list = Node("Items", scroll.content, typeof(ContextMenuList)).GetComponent<ContextMenuList>();
            list.ItemContainer = scroll.content;
            // The item template is inactive and lives among the rows, so it is not shown as a row
            // itself.
            var item = Inactive("Item", scroll.content, typeof(Button), typeof(ContextMenuButtton)).GetComponent<ContextMenuButtton>();
            Label("Text", item.transform, "");
            // The icon is the item's second child, after the text label.
            item.IconImage = Node("Icon", item.transform, typeof(Image)).GetComponent<Image>();
            list.ItemPrefab = item;
            panel.ItemList = list;
            // Turning the canvas on last wakes the panel with its list, template and icon already
            // assigned.
            canvas.SetActive(true);
        }

        /// <summary>
        /// The viewport's camera: navigation, its input, and the pivot editor that picks on it.
        /// </summary>
        private static GameObject BuildViewportCamera(Transform parent)
        {
            // One object carries the Camera, the navigation, the input reader and the pivot
            // editor, so each of them finds the others by GetComponent on a single object.
            var camera = Node("ViewportCamera", parent, typeof(Camera), typeof(NavigationCamera), typeof(ViewportCameraInput), typeof(PivotEditor));
            // With this tag, Unity's Camera.main returns this camera while it is enabled.
            camera.tag = "MainCamera";
            // The editor's main camera is the viewport's.
            camera.GetComponent<Camera>().depth = -1;
            // At (0, 0, -10) with the default rotation, the camera looks along +z at the origin
            // from ten units away.
            camera.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        /// <summary>
        /// The transform gizmo: one handle per tool, each off until it has a target; W, E and R
        /// pick them.
        /// </summary>
        private static TransformGizmoHandler BuildGizmo(Transform parent, Camera camera)
        {
            // The handler's bindings are set in Move, Rotate, Scale order, and the viewport's
            // toolbar makes its toggles in the same order.
            var handler = Node("TransformGizmo", parent, typeof(TransformGizmoHandler)).GetComponent<TransformGizmoHandler>();
            handler.Bindings = new[]
            {
                Binding<PositionHandle>(handler.transform, RuntimeTool.Move, KeyCode.W, camera),
                Binding<RotationHandle>(handler.transform, RuntimeTool.Rotate, KeyCode.E, camera),
                Binding<ScaleHandle>(handler.transform, RuntimeTool.Scale, KeyCode.R, camera)
            };
            return handler;
        }

        /// <summary>
        /// The handle's node is named after the tool's enum name, so RuntimeTool.Move gives
        /// "MoveHandle". Each handle draws through the camera it is given.
        /// </summary>
        private static ToolBinding Binding<T>(Transform parent, RuntimeTool tool, KeyCode key, Camera camera) where T : BaseHandle
        {
            var handle = Node(tool + "Handle", parent, typeof(T)).GetComponent<T>();
            handle.Camera = camera;
            return new ToolBinding { Id = tool, Key = key, Handle = handle };
        }

        private static void BuildHierarchy(Transform views)
        {
            // The view stays inactive until its search box, tree, selection, drag and menu
            // children are in place. It is switched on at the end.
            var view = Inactive("Hierarchy", views, typeof(HierarchyView));
            var hierarchy = view.GetComponent<HierarchyView>();
            Set(hierarchy, "_searchInput", Input("Search", view.transform));

            // The tree object also carries the hotkeys and the VirtualizingScrollRect that the
            // selection controller scrolls.
            var tree = Node("Tree", view.transform, typeof(VirtualizingTreeView), typeof(TransformHierarchyHotkeys), typeof(VirtualizingScrollRect));
            var treeView = tree.GetComponent<VirtualizingTreeView>();
            // The row template is parented under the tree it serves.
            treeView.ItemContainerPrefab = TreeItemPrefab(tree.transform);
            hierarchy.TreeView = treeView;

            var selection = Node("Selection", view.transform, typeof(HierarchySelectionController)).GetComponent<HierarchySelectionController>();
            selection.HierarchyTreeView = treeView;
            selection.Scroll = tree.GetComponent<VirtualizingScrollRect>();

            // A row dragged out of the tree goes to the drag-and-drop service (a timeline or the viewport takes it).
            Node("DragAndDrop", view.transform, typeof(HierarchyDragAndDropController)).GetComponent<HierarchyDragAndDropController>().HierarchyTreeView = treeView;
            var menu = Node("ContextMenu", view.transform, typeof(Battlehub.UIControls.MenuControl.Menu), typeof(HierarchyEditMenu));
            // The edit menu is marked dynamic, the same as the main menu's gathering menu.
            Set(menu.GetComponent<HierarchyEditMenu>(), "_dynamic", true);
            view.SetActive(true);
        }

        /// <summary>
        /// A hierarchy row: icon and the name that F2 edits.
        /// </summary>
        private static GameObject TreeItemPrefab(Transform parent)
        {
            // The tree copies its rows with a plain Instantiate; the copies are injected as they wake.
            var row = Inactive("TreeItem", parent, typeof(ZenAutoInjecter), typeof(HierarchyTreeItem));
            // The template is inactive, so the original stays hidden and only its copies show as
            // rows.
            var item = row.GetComponent<HierarchyTreeItem>();
            Set(item, "_iconImage", Node("Icon", row.transform, typeof(Image)).GetComponent<Image>());
            var renamer = Node("Name", row.transform, typeof(UITextRenamer)).GetComponent<UITextRenamer>();
            renamer.LabelText = Label("Label", renamer.transform, "");
            // The rename field is an undo-aware input. It starts hidden, so that only the label
            // shows until a rename begins.
            renamer.EditInput = UndoInput("Edit", renamer.transform);
            renamer.EditInput.gameObject.SetActive(false);
            // The renamer itself, not just its label, is stored as the item's rename field.
            item.RenameField = renamer;
            return row;
        }

        private static void BuildLayers(Transform views)
        {
            // The view also carries an InteractableUIGroup on the same object as the LayersView.
            var view = Inactive("Layers", views, typeof(InteractableUIGroup), typeof(LayersView));
            var layers = view.GetComponent<LayersView>();
            layers.NewLayerName = Input("NewLayerName", view.transform);
            layers.AddNewLayerButton = Button("AddLayer", view.transform, "+");
            var scroll = Node("Scroll", view.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
            // Rows go into the scroll's content, which the list below takes as its item container.
            scroll.content = (RectTransform)Node("Content", scroll.transform).transform;
            layers.ScrollView = scroll;

            var list = Node("LayerList", view.transform, typeof(DesktopLayerList)).GetComponent<DesktopLayerList>();
            list.ItemContainer = scroll.content;
            // The row template sits inactive under the view, not in the content, so it never
            // appears among the real rows.
            var row = Inactive("Layer", view.transform, typeof(DesktopLayerItem)).GetComponent<DesktopLayerItem>();
            row.NameField = Input("Name", row.transform);
            row.AddButton = Button("Add", row.transform, "+");
            row.RemoveButton = Button("Remove", row.transform, "-");
            row.DeleteButton = Button("Delete", row.transform, "x");
            row.OptionsButton = Button("Options", row.transform, "...");
            // The four toggles are undo-aware Toggles, each built by UndoToggle on a node of its
            // own. The identity toggle's node is named "Identify".
            row.HideToggle = UndoToggle("Hide", row.transform);
            row.XrayToggle = UndoToggle("XRay", row.transform);
            row.CutToggle = UndoToggle("Cut", row.transform);
            row.IdentityToggle = UndoToggle("Identify", row.transform);
            list.ItemPrefab = row;
            layers.LayerList = list;
            view.SetActive(true);
        }

        /// <summary>
        /// The viewport: it fills the screen, with its camera, click and rectangle selection, the
        /// drop handler, the picture and visibility toolbars and the gizmo's toolbar.
        /// </summary>
        private static void BuildViewport(Transform views, GameObject camera, TransformGizmoHandler gizmo)
        {
            // The view carries five components on one object, so the selection rectangle, the
            // click selection and the drop handler share its rect.
            var view = Inactive("Viewport", views, typeof(ViewportView), typeof(CameraViewport), typeof(MouseRect), typeof(ViewportSelection), typeof(ViewportDropHandler));
            // It covers the screen from its top left corner, as the viewport's code reads it.
            var rect = (RectTransform)view.transform;
            rect.pivot = new Vector2(0, 1);
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            // On a 1920×1080 screen, the rect is 1920×1080 and its top-left pivot sits 1080 units
            // up from its anchor.
            rect.anchoredPosition = new Vector2(0, Screen.height);
            var viewport = view.GetComponent<ViewportView>();
            var cameraViewport = view.GetComponent<CameraViewport>();
            cameraViewport.CameraInput = camera.GetComponent<ViewportCameraInput>();
            viewport.cameraViewport = cameraViewport;
            view.GetComponent<MouseRect>().SelectionRect = (RectTransform)Node("SelectionRect", view.transform, typeof(Image)).transform;
            // The drop gizmo is a bare, inactive object under the camera's parent, the editor
            // root. The drop handler only receives its transform.
            var dropGizmo = new GameObject("DropGizmo");
            dropGizmo.SetActive(false);
            dropGizmo.transform.SetParent(camera.transform.parent, false);
            view.GetComponent<ViewportDropHandler>().DropGizmo = dropGizmo.transform;

            var toolbar = Node("Toolbar", view.transform, typeof(CanvasGroup));
            // The toolbar's CanvasGroup lets the viewport control the whole toolbar through one
            // component.
            Set(viewport, "_toolbar", toolbar.GetComponent<CanvasGroup>());
            Set(viewport, "_dropToGround", Button("DropToGround", toolbar.transform, "Drop"));
            Set(viewport, "_fullScreenToggle", Node("FullScreen", toolbar.transform, typeof(Toggle)).GetComponent<Toggle>());
            // The full-screen parent is the parent of Views, which is the canvas transform handed
            // to Build.
            Set(viewport, "_fullScreenParent", (RectTransform)views.parent);

            var tools = Node("GizmoToolbar", toolbar.transform, typeof(TransformGizmoToolbar)).GetComponent<TransformGizmoToolbar>();
            // One toggle is made per gizmo binding, named from the tool: Move gives "MoveTool".
            // With three bindings, the toolbar gets three toggles in binding order.
            Set(tools, "_toggles", gizmo.Bindings.Select(b => new ToolToggle
            {
                Tool = b.Id,
                Toggle = Node(b.Id + "Tool", toolbar.transform, typeof(Toggle)).GetComponent<Toggle>()
            }).ToArray());
            var visibility = Node("Visibility", toolbar.transform, typeof(ViewportVisibilityToolbar)).GetComponent<ViewportVisibilityToolbar>();
            Set(visibility, "_isolateButton", Button("Isolate", visibility.transform, "Isolate"));
            Set(visibility, "_showAllButton", Button("ShowAll", visibility.transform, "Show all"));
            Set(visibility, "_hideButton", Button("Hide", visibility.transform, "Hide"));
            Set(visibility, "_safeFrameToggle", Node("SafeFrame", visibility.transform, typeof(Toggle)).GetComponent<Toggle>());
            // The safe-frame area is handed over twice: once as the object to show or hide, and
            // once as the rect that takes the popup viewport while the safe frame is on.
            var safeFrame = Node("SafeFrameArea", view.transform);
            Set(visibility, "_safeFrame", safeFrame);
            Set(visibility, "_popupViewport", (RectTransform)Node("PopupViewport", view.transform).transform);
            Set(visibility, "_popupViewportParentWithSafeFrame", (RectTransform)safeFrame.transform);

            var picture = Node("Picture", toolbar.transform, typeof(ViewportPictureView)).GetComponent<ViewportPictureView>();
            picture.ExpandButton = Button("Expand", picture.transform, "v");
            picture.SnapshotButton = Button("Snapshot", picture.transform, "Snapshot");
            // The preview image is a child of the preview container, which the picture view keeps
            // separately.
            picture.PreviewContainer = (RectTransform)Node("Preview", picture.transform).transform;
            picture.PreviewImage = Node("Image", picture.PreviewContainer, typeof(RawImage)).GetComponent<RawImage>();
            Node("SelectionOutline", view.transform, typeof(SelectionOutline));
            // The orientation cube is drawn into the same viewport view, after the outline.
            BuildOrientationCube(view.transform, camera);

            // The options are added in order, so index 0 is Local and index 1 is Global.
            var space = Node("Space", toolbar.transform, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            space.options.Add(new TMP_Dropdown.OptionData("Local"));
            space.options.Add(new TMP_Dropdown.OptionData("Global"));
            Set(tools, "_spaceDropdown", space);
            view.SetActive(true);
        }

        /// <summary>
        /// The orientation cube: a camera of its own, far from the scene, looks at the cube model
        /// (a centre and six axis faces, turned against the viewport camera) and draws it into the
        /// viewport's top left corner; a click on a face turns the viewport camera to look along it.
        /// </summary>
        private static void BuildOrientationCube(Transform viewport, GameObject viewportCamera)
        {
            // The cube's image is 100×100 with a top-left pivot, placed under the viewport view.
            var image = (RectTransform)Node("OrientationCube", viewport, typeof(RawImage)).transform;
            image.pivot = new Vector2(0, 1);
            image.sizeDelta = new Vector2(100, 100);

            // The centre of interest is a plain object under the editor root. The navigation
            // camera and the orientation gizmo are both given this same transform.
            var pivot = new GameObject("CenterOfInterest").transform;
            pivot.SetParent(viewportCamera.transform.parent, false);
            viewportCamera.GetComponent<NavigationCamera>().CenterOrInterest = pivot;

            // The orientation camera stays inactive until its model, image, pivot and toggle are
            // assigned, and is switched on at the end.
            var cube = Inactive("OrientationCamera", viewportCamera.transform.parent, typeof(Camera), typeof(XRSceneGizmo));
            // At (10000, 10000, 0), the orientation camera is far from the scene's objects.
            cube.transform.position = new Vector3(10000, 10000, 0);
            var model = Node("Model", cube.transform, typeof(Camera), typeof(XRSceneGizmoModel)).GetComponent<XRSceneGizmoModel>();
            // Three units along the orientation camera's local z puts the model in front of that
            // camera. The model node carries a Camera of its own as well.
            model.transform.localPosition = new Vector3(0, 0, 3);
            Set(model, "_centerPart", CubePart("Center", model.transform));
            // The axis template goes under an inactive Prefabs node, so the template is never
            // drawn. Only the centre part is placed under the model directly.
            var prefabs = Inactive("Prefabs", cube.transform);
            Set(model, "_axisPrefab", CubePart("Axis", prefabs.transform));

            var gizmo = cube.GetComponent<XRSceneGizmo>();
            Set(gizmo, "_model", model);
            Set(gizmo, "_viewport", image);
            Set(gizmo, "_pivot", pivot);
            // The orthographic toggle is placed in the viewport view, not in the toolbar.
            Set(gizmo, "_ortographicToggle", Node("Orthographic", viewport, typeof(Toggle)).GetComponent<Toggle>());
            cube.SetActive(true);
        }

        /// <summary>
        /// A part starts with an empty Mesh named after the part and a 0.5-unit box collider that
        /// does not depend on that mesh. XRSceneGizmoPart is added last, onto the finished object.
        /// </summary>
        private static XRSceneGizmoPart CubePart(string name, Transform parent)
        {
            var part = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
            part.transform.SetParent(parent, false);
            part.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
            part.GetComponent<MeshRenderer>().material = new Material((Shader)null);
            part.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            return part.AddComponent<XRSceneGizmoPart>();
        }

        /// <summary>
        /// The presentations view: the VR switch, the import button and the join view with its
        /// project list and meeting lobby.
        /// </summary>
        private static void BuildPresentation(Transform views, MeetingLobbyView meetingLobby)
        {
            // The view wakes only after its VR switch, warning label, import button and join view
            // are set.
            var view = Inactive("Presentations", views, typeof(PresentationView));
            var presentation = view.GetComponent<PresentationView>();
            Set(presentation, "_vrToggle", Node("VR", view.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(presentation, "_vrWarningText", Label("VRWarning", view.transform, ""));
            Set(presentation, "_importButton", Button("Import", view.transform, "Import"));

            var join = Node("Join", view.transform, typeof(JoinPresentationView)).GetComponent<JoinPresentationView>();
            // The meeting lobby passed into Build is shared here, not built anew.
            Set(join, "_meetingLobby", meetingLobby);
            // The project list comes from LobbyScene.BuildProjectList, under the join view.
            Set(join, "_projectList", LobbyScene.BuildProjectList(join.transform));
            Set(presentation, "_joinView", join);
            view.SetActive(true);
        }

        private static void BuildHtml5Runner(Transform views)
        {
            var view = Inactive("Html5Runner", views, typeof(Html5RunnerWindow));
            var runner = view.GetComponent<Html5RunnerWindow>();
            var urls = Node("Urls", view.transform, typeof(Html5UrlList)).GetComponent<Html5UrlList>();
            // The URL list uses its own transform as the item container, so the template below
            // sits among its rows while staying inactive.
            urls.ItemContainer = urls.transform;
            urls.ItemPrefab = Inactive("Url", urls.transform, typeof(Button), typeof(TextMeshProUGUI), typeof(Html5UrlItem)).GetComponent<Html5UrlItem>();
            Set(runner, "_urlList", urls);
            Set(runner, "_pathInput", Input("Path", view.transform));
            Set(runner, "_browseButton", Button("Browse", view.transform, "..."));
            Set(runner, "_startButton", Button("Start", view.transform, "Start"));
            Set(runner, "_stopButton", Button("Stop", view.transform, "Stop"));
            // The runner's tab is placed under Views, beside the window rather than inside it.
            runner.Tab = Node("Html5RunnerTab", views, typeof(EditorTab)).GetComponent<EditorTab>();
            view.SetActive(true);
        }

        /// <summary>
        /// The libraries: media, models, library objects and projects, each a list with its sort,
        /// search and tag controls, and a row prefab; the icon service they share.
        /// </summary>
        private static void BuildLibraries(Transform views, Transform editor)
        {
            // The icon service goes under the editor root, apart from the library views.
            var icons = Node("LibraryIcons", editor, typeof(LibraryIconService)).GetComponent<LibraryIconService>();
            foreach (var field in new[] { "IconDatas", "_namedIconDatas" })
            {
                // If no private instance field has this name, GetField returns null and the next
                // line throws. The field must also be an array, because GetElementType returns
                // null for any other type and CreateInstance then throws.
                var info = typeof(LibraryIconService).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
                // Both fields are set to zero-length arrays of their own element type, so the
                // service starts with no icon entries.
                info.SetValue(icons, Array.CreateInstance(info.FieldType.GetElementType(), 0));
            }

            var media = Inactive("Media", views, typeof(LibraryMediaView)).GetComponent<LibraryMediaView>();
            // The media view takes its list through a public member. The models and scenes views
            // get theirs through Set.
            media.MediaList = LibraryList<LibraryMediaList, LibraryMediaItem>(media.transform);
            media.ImportButton = Button("Import", media.transform, "Import");
            media.gameObject.SetActive(true);

            var models = Inactive("Models", views, typeof(LibraryModelView)).GetComponent<LibraryModelView>();
            Set(models, "_modelList", LibraryList<LibraryModelList, LibraryModelItem>(models.transform));
            Set(models, "_importButton", Button("Import", models.transform, "Import"));
            models.gameObject.SetActive(true);

            var objects = Inactive("Objects", views, typeof(LibraryObjectsView)).GetComponent<LibraryObjectsView>();
            // The object list is built inline, not through LibraryList, because it has no sort,
            // search or tag controls.
            var objectList = Node("List", objects.transform, typeof(LibraryObjectList)).GetComponent<LibraryObjectList>();
            objectList.ItemContainer = objectList.transform;
            // The row template carries an EventTrigger, CanvasGroup and DraggableObject, the same
            // as the LibraryList rows, and stays inactive under the list.
            var objectItem = Inactive("Item", objectList.transform, typeof(UnityEngine.EventSystems.EventTrigger), typeof(CanvasGroup), typeof(DraggableObject), typeof(LibraryObjectItem)).GetComponent<LibraryObjectItem>();
            objectItem.GetComponent<DraggableObject>().HoverImage = Node("Hover", objectItem.transform, typeof(Image)).GetComponent<Image>();
            objectItem.IconImage = Node("Icon", objectItem.transform, typeof(Image)).GetComponent<Image>();
            objectItem.NameText = Label("Name", objectItem.transform, "");
            objectList.ItemPrefab = objectItem;
            objects.List = objectList;
            objects.gameObject.SetActive(true);

            var library = Inactive("Library", views, typeof(ELNERA.XRProj.Library.LibraryView)).GetComponent<ELNERA.XRProj.Library.LibraryView>();
            // The library view receives only its tab, which is placed under Views.
            library.Tab = Node("LibraryTab", views, typeof(EditorTab)).GetComponent<EditorTab>();
            library.gameObject.SetActive(true);

            var scenes = Inactive("Scenes", views, typeof(SceneLibraryView)).GetComponent<SceneLibraryView>();
            Set(scenes, "_importButton", Button("Import", scenes.transform, "Import"));
            Set(scenes, "_createButton", Button("Create", scenes.transform, "Create"));
            // The scenes view uses the project list view with SceneFileItem rows.
            Set(scenes, "_projectList", LibraryList<ProjectsLibraryListView, SceneFileItem>(scenes.transform));
            scenes.gameObject.SetActive(true);
        }

        /// <summary>
        /// TList and TItem are constrained only to Component, so the list's ItemContainer and
        /// ItemPrefab are filled by name through Set rather than through typed members. Both types
        /// must declare the field names passed below.
        /// </summary>
        private static TList LibraryList<TList, TItem>(Transform parent) where TList : Component where TItem : Component
        {
            var list = Node("List", parent, typeof(TList)).GetComponent<TList>();
            var dropdown = Node("Sort", list.transform, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            Set(list, "_sortDropdown", dropdown);
            Set(list, "_sortReverseToggle", Node("SortReverse", list.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(list, "_searchInput", Input("Search", list.transform));
            // The tag button uses its own Image as its target graphic. The Used child is an extra
            // image placed on top of it.
            var tag = Node("Tags", list.transform, typeof(Image), typeof(Button));
            tag.GetComponent<Button>().targetGraphic = tag.GetComponent<Image>();
            Node("Used", tag.transform, typeof(Image));
            Set(list, "_tagButton", tag.GetComponent<Button>());
            Set(list, "ItemContainer", list.transform);

            // The row template is inactive and lives inside the list, which also serves as its own
            // item container.
            var item = Inactive("Item", list.transform, typeof(UnityEngine.EventSystems.EventTrigger), typeof(CanvasGroup), typeof(DraggableObject), typeof(TItem)).GetComponent<TItem>();
            item.GetComponent<DraggableObject>().HoverImage = Node("Hover", item.transform, typeof(Image)).GetComponent<Image>();
            Set(item, "_previewImage", Node("Preview", item.transform, typeof(RawImage)).GetComponent<RawImage>());
            var renamer = Node("Name", item.transform, typeof(UITextRenamer)).GetComponent<UITextRenamer>();
            renamer.LabelText = Label("Label", renamer.transform, "");
            // Here the edit input is left showing; only the hierarchy row hides its edit input.
            renamer.EditInput = UndoInput("Edit", renamer.transform);
            Set(item, "_nameText", renamer);
            Set(item, "_menuButton", Button("Menu", item.transform, "..."));
            var tags = Node("TagMarks", item.transform, typeof(TagMarkView)).GetComponent<TagMarkView>();
            tags.ItemContainer = tags.transform;
            tags.ItemPrefab = Inactive("Mark", tags.transform, typeof(Image), typeof(TagMark)).GetComponent<TagMark>();
            // The mark template's Image member is set to its own Image component.
            tags.ItemPrefab.Image = tags.ItemPrefab.GetComponent<Image>();
            Set(item, "_tagsPanel", tags);
            // The operation panel groups a description label and a progress slider, which the item
            // receives separately.
            var operation = Node("Operation", item.transform);
            Set(item, "_operationPanel", operation);
            Set(item, "_operationDescriptionText", Label("Description", operation.transform, ""));
            Set(item, "_operationProgressSlider", Node("Progress", operation.transform, typeof(Slider)).GetComponent<Slider>());
            Set(list, "ItemPrefab", item);
            return list;
        }

        private static Toast Toast(Transform parent)
        {
            // The toast is created inactive, so it stays hidden until it is shown.
            var toast = Inactive("Toast", parent, typeof(Toast)).GetComponent<Toast>();
            Set(toast, "_text", Label("Text", toast.transform, ""));
            return toast;
        }

        private static DragAndDropService DragAndDrop(Transform parent)
        {
            var service = Node("DragAndDrop", parent, typeof(Image), typeof(DragAndDropService)).GetComponent<DragAndDropService>();
            // The service's Image field is filled by name with the Image on the same object.
            Set(service, "Image", service.GetComponent<Image>());
            return service;
        }

        private static CreateProjectDialog CreateProjectDialog(Transform parent)
        {
            // Unlike the color picker, the dialog is created through Node rather than Inactive.
            var dialog = Node("CreateProjectDialog", parent, typeof(CreateProjectDialog)).GetComponent<CreateProjectDialog>();
            Set(dialog, "_inputName", Input("Name", dialog.transform));
            Set(dialog, "_confirmButton", Button("Confirm", dialog.transform, "OK"));
            Set(dialog, "_cancelButton", Button("Cancel", dialog.transform, "Cancel"));
            return dialog;
        }

        private static UndoToggle UndoToggle(string name, Transform parent)
        {
            // The Toggle and the UndoToggle share one object, and only the UndoToggle is returned.
            return Node(name, parent, typeof(Toggle), typeof(UndoToggle)).GetComponent<UndoToggle>();
        }

        private static UndoInputField UndoInput(string name, Transform parent)
        {
            // This builds a plain input through Input, then adds UndoInputField to the same
            // object, so that object carries both components.
            var input = Input(name, parent);
            return input.gameObject.AddComponent<UndoInputField>();
        }

        private static TMP_InputField Input(string name, Transform parent)
        {
            var input = Node(name, parent, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            // The input's text component is a label child with empty text.
            input.textComponent = Label("Text", input.transform, "");
            return input;
        }
    }
}
