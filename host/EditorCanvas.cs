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

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the editor in the Lobby scene: what the scene file holds of it. The editor's
    /// objects and canvas (each EditorView that ViewsInstaller binds, with the objects that their
    /// serialized fields reference) go under the parent, in their plainest working form; Build
    /// returns the editor's installers for the scene context, in order. The context menu panel,
    /// a singleton that EditorSceneInstaller reads while it installs, is made first, awake.
    /// </summary>
    public static class EditorCanvas
    {
        public static MonoInstaller[] Build(Transform parent)
        {
            if (ContextMenuPanel.Instance == null)
                BuildContextMenuPanel();

            var editor = Node("Editor", parent);
            Node("EventSystem", parent, typeof(UnityEngine.EventSystems.EventSystem));
            var canvas = Node("EditorCanvas", parent, typeof(Canvas)).GetComponent<Canvas>();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            var windows = (RectTransform)Node("Windows", canvas.transform).transform;

            // The players the timelines and the editor's scene rest on.
            var animation = editor.AddComponent<AnimationPlayer>();
            var animationInstaller = editor.AddComponent<AnimationPlayerInstaller>();
            Set(animationInstaller, "_player", animation);
            Set(animationInstaller, "_pool", Node("Pool", editor.transform, typeof(XRPoolService)).GetComponent<XRPoolService>());
            var procedures = Node("Procedures", editor.transform, typeof(AnimationPlayer), typeof(ProceduresPlayer)).GetComponent<ProceduresPlayer>();
            var proceduresInstaller = editor.AddComponent<ProceduresPlayerInstaller>();
            Set(proceduresInstaller, "_player", procedures);

            // The editor's scene objects.
            var scene = Node("EditorScene", editor.transform, typeof(EditorScene), typeof(UndoManager), typeof(SelectionManager),
                typeof(ConversionManager), typeof(HierarchyIconService), typeof(EditorFrameCamera));
            var editorScene = scene.GetComponent<EditorScene>();
            scene.GetComponent<HierarchyIconService>().Icons = new HierarchyIconService.IconData[0];
            editorScene.AppTitleText = Label("Title", canvas.transform, "");
            var window = Node("WindowActions", canvas.transform, typeof(EditorWindowActions)).GetComponent<EditorWindowActions>();
            Set(window, "_closeButton", Button("Close", window.transform, "x"));
            Set(window, "_minimizeButton", Button("Minimize", window.transform, "_"));
            Set(window, "_fullScreenToggle", Node("FullScreen", window.transform, typeof(Toggle)).GetComponent<Toggle>());

            var viewportCamera = BuildViewportCamera(editor.transform);
            var gizmo = BuildGizmo(editor.transform, viewportCamera.GetComponent<Camera>());

            var sceneInstaller = editor.AddComponent<EditorSceneInstaller>();
            Set(sceneInstaller, "_editor", editorScene);
            Set(sceneInstaller, "_toast", Toast(canvas.transform));
            Set(sceneInstaller, "_pivotEditor", viewportCamera.GetComponent<PivotEditor>());
            Set(sceneInstaller, "_windowParent", windows);
            Set(sceneInstaller, "_converter", scene.GetComponent<ConversionManager>());
            Set(sceneInstaller, "_gizmosHandler", gizmo);
            Set(sceneInstaller, "_dragAndDropService", DragAndDrop(canvas.transform));
            Set(sceneInstaller, "_hierarchyIconService", scene.GetComponent<HierarchyIconService>());
            Set(sceneInstaller, "_colorPicker", Inactive("ColorPicker", windows, typeof(FlexibleColorPicker), typeof(Image)).GetComponent<FlexibleColorPicker>());
            Set(sceneInstaller, "_tagSelectorWindow", Inactive("TagSelectorWindow", windows, typeof(TagSelectorWindow)).GetComponent<TagSelectorWindow>());
            Set(sceneInstaller, "_createProjectDialog", CreateProjectDialog(windows));
            var itemPrefab = InspectorCanvas.ItemPrefab(editor.transform);
            Set(sceneInstaller, "_inspectorItemPrefab", itemPrefab);
            Set(sceneInstaller, "_targetWindowPrefab", InspectorCanvas.TargetWindowPrefab(editor.transform));

            // The views.
            var views = (RectTransform)Node("Views", canvas.transform).transform;
            BuildHierarchy(views);
            BuildLayers(views);
            BuildViewport(views, viewportCamera, gizmo);
            InspectorCanvas.Build(views, itemPrefab);
            BuildPresentation(views, canvas.transform);
            BuildHtml5Runner(views);
            TimelineCanvas.Build(views);
            BuildLibraries(views, editor.transform);

            // The editor's project library (the local projects and the cloud storage).
            var libraryInstaller = editor.AddComponent<SceneLibraryInstaller>();
            Set(libraryInstaller, "_library", Node("ProjectLibrary", editor.transform, typeof(XREditorProjectLibrary)).GetComponent<XREditorProjectLibrary>());

            var viewsInstaller = editor.AddComponent<ViewsInstaller>();
            Set(viewsInstaller, "_canvas", canvas);

            return new MonoInstaller[]
            {
                animationInstaller,
                proceduresInstaller,
                sceneInstaller,
                libraryInstaller,
                editor.AddComponent<EditorProjectManagerInstaller>(),
                viewsInstaller,
                editor.AddComponent<AnimationAnalyzerInstaller>()
            };
        }

        /// <summary>
        /// The right-click menu of lists and timelines (a singleton of the platform's UI).
        /// </summary>
        private static void BuildContextMenuPanel()
        {
            var canvas = new GameObject("ContextMenuCanvas", typeof(RectTransform));
            canvas.SetActive(false);
            canvas.AddComponent<Canvas>();
            var panel = Node("ContextMenu", canvas.transform, typeof(Animator), typeof(ContextMenuPanel)).GetComponent<ContextMenuPanel>();
            var scroll = Node("Scroll", panel.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
            scroll.content = (RectTransform)Node("Content", scroll.transform, typeof(VerticalLayoutGroup)).transform;
            var list = Node("Items", scroll.content, typeof(ContextMenuList)).GetComponent<ContextMenuList>();
            list.ItemContainer = scroll.content;
            var item = Inactive("Item", scroll.content, typeof(Button), typeof(ContextMenuButtton)).GetComponent<ContextMenuButtton>();
            Label("Text", item.transform, "");
            item.IconImage = Node("Icon", item.transform, typeof(Image)).GetComponent<Image>();
            list.ItemPrefab = item;
            panel.ItemList = list;
            canvas.SetActive(true);
        }

        /// <summary>
        /// The viewport's camera: navigation, its input, and the pivot editor that picks on it.
        /// </summary>
        private static GameObject BuildViewportCamera(Transform parent)
        {
            var camera = Node("ViewportCamera", parent, typeof(Camera), typeof(NavigationCamera), typeof(ViewportCameraInput), typeof(PivotEditor));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        /// <summary>
        /// The transform gizmo: one handle per tool, each off until it has a target; W, E and R
        /// pick them.
        /// </summary>
        private static TransformGizmoHandler BuildGizmo(Transform parent, Camera camera)
        {
            var handler = Node("TransformGizmo", parent, typeof(TransformGizmoHandler)).GetComponent<TransformGizmoHandler>();
            handler.Bindings = new[]
            {
                Binding<PositionHandle>(handler.transform, RuntimeTool.Move, KeyCode.W, camera),
                Binding<RotationHandle>(handler.transform, RuntimeTool.Rotate, KeyCode.E, camera),
                Binding<ScaleHandle>(handler.transform, RuntimeTool.Scale, KeyCode.R, camera)
            };
            return handler;
        }

        private static ToolBinding Binding<T>(Transform parent, RuntimeTool tool, KeyCode key, Camera camera) where T : BaseHandle
        {
            var handle = Node(tool + "Handle", parent, typeof(T)).GetComponent<T>();
            handle.Camera = camera;
            return new ToolBinding { Id = tool, Key = key, Handle = handle };
        }

        private static void BuildHierarchy(Transform views)
        {
            var view = Inactive("Hierarchy", views, typeof(HierarchyView));
            var hierarchy = view.GetComponent<HierarchyView>();
            Set(hierarchy, "_searchInput", Input("Search", view.transform));

            var tree = Node("Tree", view.transform, typeof(VirtualizingTreeView), typeof(TransformHierarchyHotkeys), typeof(VirtualizingScrollRect));
            var treeView = tree.GetComponent<VirtualizingTreeView>();
            treeView.ItemContainerPrefab = TreeItemPrefab(tree.transform);
            hierarchy.TreeView = treeView;

            var selection = Node("Selection", view.transform, typeof(HierarchySelectionController)).GetComponent<HierarchySelectionController>();
            selection.HierarchyTreeView = treeView;
            selection.Scroll = tree.GetComponent<VirtualizingScrollRect>();

            var menu = Node("ContextMenu", view.transform, typeof(Battlehub.UIControls.MenuControl.Menu), typeof(HierarchyEditMenu));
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
            var item = row.GetComponent<HierarchyTreeItem>();
            Set(item, "_iconImage", Node("Icon", row.transform, typeof(Image)).GetComponent<Image>());
            var renamer = Node("Name", row.transform, typeof(UITextRenamer)).GetComponent<UITextRenamer>();
            renamer.LabelText = Label("Label", renamer.transform, "");
            renamer.EditInput = UndoInput("Edit", renamer.transform);
            renamer.EditInput.gameObject.SetActive(false);
            item.RenameField = renamer;
            return row;
        }

        private static void BuildLayers(Transform views)
        {
            var view = Inactive("Layers", views, typeof(InteractableUIGroup), typeof(LayersView));
            var layers = view.GetComponent<LayersView>();
            layers.NewLayerName = Input("NewLayerName", view.transform);
            layers.AddNewLayerButton = Button("AddLayer", view.transform, "+");
            var scroll = Node("Scroll", view.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
            scroll.content = (RectTransform)Node("Content", scroll.transform).transform;
            layers.ScrollView = scroll;

            var list = Node("LayerList", view.transform, typeof(DesktopLayerList)).GetComponent<DesktopLayerList>();
            list.ItemContainer = scroll.content;
            var row = Inactive("Layer", view.transform, typeof(DesktopLayerItem)).GetComponent<DesktopLayerItem>();
            row.NameField = Input("Name", row.transform);
            row.AddButton = Button("Add", row.transform, "+");
            row.RemoveButton = Button("Remove", row.transform, "-");
            row.DeleteButton = Button("Delete", row.transform, "x");
            row.OptionsButton = Button("Options", row.transform, "...");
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
            var view = Inactive("Viewport", views, typeof(ViewportView), typeof(CameraViewport), typeof(MouseRect), typeof(ViewportSelection), typeof(ViewportDropHandler));
            // It covers the screen from its top left corner, as the viewport's code reads it.
            var rect = (RectTransform)view.transform;
            rect.pivot = new Vector2(0, 1);
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            rect.anchoredPosition = new Vector2(0, Screen.height);
            var viewport = view.GetComponent<ViewportView>();
            var cameraViewport = view.GetComponent<CameraViewport>();
            cameraViewport.CameraInput = camera.GetComponent<ViewportCameraInput>();
            viewport.cameraViewport = cameraViewport;
            view.GetComponent<MouseRect>().SelectionRect = (RectTransform)Node("SelectionRect", view.transform, typeof(Image)).transform;
            var dropGizmo = new GameObject("DropGizmo");
            dropGizmo.SetActive(false);
            dropGizmo.transform.SetParent(camera.transform.parent, false);
            view.GetComponent<ViewportDropHandler>().DropGizmo = dropGizmo.transform;

            var toolbar = Node("Toolbar", view.transform, typeof(CanvasGroup));
            Set(viewport, "_toolbar", toolbar.GetComponent<CanvasGroup>());
            Set(viewport, "_dropToGround", Button("DropToGround", toolbar.transform, "Drop"));
            Set(viewport, "_fullScreenToggle", Node("FullScreen", toolbar.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(viewport, "_fullScreenParent", (RectTransform)views.parent);

            var tools = Node("GizmoToolbar", toolbar.transform, typeof(TransformGizmoToolbar)).GetComponent<TransformGizmoToolbar>();
            Set(tools, "_toggles", gizmo.Bindings.Select(b => new ToolToggle
            {
                Tool = b.Id,
                Toggle = Node(b.Id + "Tool", toolbar.transform, typeof(Toggle)).GetComponent<Toggle>()
            }).ToArray());
            var space = Node("Space", toolbar.transform, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            space.options.Add(new TMP_Dropdown.OptionData("Local"));
            space.options.Add(new TMP_Dropdown.OptionData("Global"));
            Set(tools, "_spaceDropdown", space);
            view.SetActive(true);
        }

        /// <summary>
        /// The presentations view: the VR switch, the import button and the join view with its
        /// meeting lobby.
        /// </summary>
        private static void BuildPresentation(Transform views, Transform canvas)
        {
            var view = Inactive("Presentations", views, typeof(PresentationView));
            var presentation = view.GetComponent<PresentationView>();
            Set(presentation, "_vrToggle", Node("VR", view.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(presentation, "_vrWarningText", Label("VRWarning", view.transform, ""));
            Set(presentation, "_importButton", Button("Import", view.transform, "Import"));

            var join = Node("Join", view.transform, typeof(JoinPresentationView)).GetComponent<JoinPresentationView>();
            Set(join, "_meetingLobby", MeetingLobby(canvas));
            Set(presentation, "_joinView", join);
            view.SetActive(true);
        }

        private static MeetingLobbyView MeetingLobby(Transform parent)
        {
            var lobby = Inactive("MeetingLobby", parent, typeof(DisplayGroup), typeof(MeetingLobbyView)).GetComponent<MeetingLobbyView>();
            var t = lobby.transform;
            Set(lobby, "_closeButton", Button("Close", t, "x"));
            Set(lobby, "_projectNameText", Label("ProjectName", t, ""));
            Set(lobby, "_projectDateText", Label("ProjectDate", t, ""));
            Set(lobby, "_nicknameInput", Input("Nickname", t));
            Set(lobby, "_statusText", Label("Status", t, ""));
            Set(lobby, "_interactionPanel", Node("Interaction", t, typeof(InteractableUIGroup)).GetComponent<InteractableUIGroup>());

            var rooms = Node("Rooms", t, typeof(RoomList)).GetComponent<RoomList>();
            rooms.ItemContainer = rooms.transform;
            var room = Inactive("Room", rooms.transform, typeof(RoomItem)).GetComponent<RoomItem>();
            Set(room, "_nameText", Label("Name", room.transform, ""));
            Set(room, "_counterText", Label("Counter", room.transform, ""));
            Set(room, "_isPrivateToggle", Node("Private", room.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(room, "_codeText", Label("Code", room.transform, ""));
            Set(room, "_joinButton", Button("Join", room.transform, "Join"));
            rooms.ItemPrefab = room;
            Set(lobby, "_roomList", rooms);

            var create = Node("CreateRoom", t, typeof(CreateRoomPanel)).GetComponent<CreateRoomPanel>();
            Set(create, "_nameInput", Input("Name", create.transform));
            Set(create, "_codeText", Label("Code", create.transform, ""));
            Set(create, "_toast", Toast(create.transform));
            Set(create, "_isPrivateToggle", Node("Private", create.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(create, "_copyCodeButton", Button("CopyCode", create.transform, "Copy"));
            Set(create, "_createButton", Button("Create", create.transform, "Create"));
            Set(lobby, "_createRoomPanel", create);

            var join = Node("PrivateRoom", t, typeof(PrivateRoomPanel)).GetComponent<PrivateRoomPanel>();
            Set(join, "_nameText", Label("Name", join.transform, ""));
            Set(join, "_pasteCodeButton", Button("Paste", join.transform, "Paste"));
            Set(join, "_isPrivateToggle", Node("Private", join.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(join, "_playerCountText", Label("Players", join.transform, ""));
            Set(join, "_codeInput", Input("Code", join.transform));
            Set(join, "_joinButton", Button("Join", join.transform, "Join"));
            Set(lobby, "_privateRoomPanel", join);
            lobby.gameObject.SetActive(true);
            return lobby;
        }

        private static void BuildHtml5Runner(Transform views)
        {
            var view = Inactive("Html5Runner", views, typeof(Html5RunnerWindow));
            var runner = view.GetComponent<Html5RunnerWindow>();
            var urls = Node("Urls", view.transform, typeof(Html5UrlList)).GetComponent<Html5UrlList>();
            urls.ItemContainer = urls.transform;
            urls.ItemPrefab = Inactive("Url", urls.transform, typeof(Button), typeof(TextMeshProUGUI), typeof(Html5UrlItem)).GetComponent<Html5UrlItem>();
            Set(runner, "_urlList", urls);
            Set(runner, "_pathInput", Input("Path", view.transform));
            Set(runner, "_browseButton", Button("Browse", view.transform, "..."));
            Set(runner, "_startButton", Button("Start", view.transform, "Start"));
            Set(runner, "_stopButton", Button("Stop", view.transform, "Stop"));
            runner.Tab = Node("Html5RunnerTab", views, typeof(EditorTab)).GetComponent<EditorTab>();
            view.SetActive(true);
        }

        /// <summary>
        /// The libraries: media, models, library objects and projects, each a list with its sort,
        /// search and tag controls, and a row prefab; the icon service they share.
        /// </summary>
        private static void BuildLibraries(Transform views, Transform editor)
        {
            var icons = Node("LibraryIcons", editor, typeof(LibraryIconService)).GetComponent<LibraryIconService>();
            foreach (var field in new[] { "IconDatas", "_namedIconDatas" })
            {
                var info = typeof(LibraryIconService).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
                info.SetValue(icons, Array.CreateInstance(info.FieldType.GetElementType(), 0));
            }

            var media = Inactive("Media", views, typeof(LibraryMediaView)).GetComponent<LibraryMediaView>();
            media.MediaList = LibraryList<LibraryMediaList, LibraryMediaItem>(media.transform);
            media.ImportButton = Button("Import", media.transform, "Import");
            media.gameObject.SetActive(true);

            var models = Inactive("Models", views, typeof(LibraryModelView)).GetComponent<LibraryModelView>();
            Set(models, "_modelList", LibraryList<LibraryModelList, LibraryModelItem>(models.transform));
            Set(models, "_importButton", Button("Import", models.transform, "Import"));
            models.gameObject.SetActive(true);

            var objects = Inactive("Objects", views, typeof(LibraryObjectsView)).GetComponent<LibraryObjectsView>();
            var objectList = Node("List", objects.transform, typeof(LibraryObjectList)).GetComponent<LibraryObjectList>();
            objectList.ItemContainer = objectList.transform;
            var objectItem = Inactive("Item", objectList.transform, typeof(LibraryObjectItem)).GetComponent<LibraryObjectItem>();
            objectItem.IconImage = Node("Icon", objectItem.transform, typeof(Image)).GetComponent<Image>();
            objectItem.NameText = Label("Name", objectItem.transform, "");
            objectList.ItemPrefab = objectItem;
            objects.List = objectList;
            objects.gameObject.SetActive(true);

            var library = Inactive("Library", views, typeof(ELNERA.XRProj.Library.LibraryView)).GetComponent<ELNERA.XRProj.Library.LibraryView>();
            library.Tab = Node("LibraryTab", views, typeof(EditorTab)).GetComponent<EditorTab>();
            library.gameObject.SetActive(true);

            var scenes = Inactive("Scenes", views, typeof(SceneLibraryView)).GetComponent<SceneLibraryView>();
            Set(scenes, "_importButton", Button("Import", scenes.transform, "Import"));
            Set(scenes, "_createButton", Button("Create", scenes.transform, "Create"));
            Set(scenes, "_projectList", LibraryList<ProjectsLibraryListView, SceneFileItem>(scenes.transform));
            scenes.gameObject.SetActive(true);
        }

        private static TList LibraryList<TList, TItem>(Transform parent) where TList : Component where TItem : Component
        {
            var list = Node("List", parent, typeof(TList)).GetComponent<TList>();
            var dropdown = Node("Sort", list.transform, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            Set(list, "_sortDropdown", dropdown);
            Set(list, "_sortReverseToggle", Node("SortReverse", list.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(list, "_searchInput", Input("Search", list.transform));
            var tag = Node("Tags", list.transform, typeof(Image), typeof(Button));
            tag.GetComponent<Button>().targetGraphic = tag.GetComponent<Image>();
            Node("Used", tag.transform, typeof(Image));
            Set(list, "_tagButton", tag.GetComponent<Button>());
            Set(list, "ItemContainer", list.transform);

            var item = Inactive("Item", list.transform, typeof(UnityEngine.EventSystems.EventTrigger), typeof(TItem)).GetComponent<TItem>();
            Set(item, "_previewImage", Node("Preview", item.transform, typeof(RawImage)).GetComponent<RawImage>());
            var renamer = Node("Name", item.transform, typeof(UITextRenamer)).GetComponent<UITextRenamer>();
            renamer.LabelText = Label("Label", renamer.transform, "");
            renamer.EditInput = UndoInput("Edit", renamer.transform);
            Set(item, "_nameText", renamer);
            Set(item, "_menuButton", Button("Menu", item.transform, "..."));
            var tags = Node("TagMarks", item.transform, typeof(TagMarkView)).GetComponent<TagMarkView>();
            tags.ItemContainer = tags.transform;
            tags.ItemPrefab = Inactive("Mark", tags.transform, typeof(Image), typeof(TagMark)).GetComponent<TagMark>();
            Set(item, "_tagsPanel", tags);
            var operation = Node("Operation", item.transform);
            Set(item, "_operationPanel", operation);
            Set(item, "_operationDescriptionText", Label("Description", operation.transform, ""));
            Set(item, "_operationProgressSlider", Node("Progress", operation.transform, typeof(Slider)).GetComponent<Slider>());
            Set(list, "ItemPrefab", item);
            return list;
        }

        private static Toast Toast(Transform parent)
        {
            var toast = Inactive("Toast", parent, typeof(Toast)).GetComponent<Toast>();
            Set(toast, "_text", Label("Text", toast.transform, ""));
            return toast;
        }

        private static DragAndDropService DragAndDrop(Transform parent)
        {
            var service = Node("DragAndDrop", parent, typeof(Image), typeof(DragAndDropService)).GetComponent<DragAndDropService>();
            Set(service, "Image", service.GetComponent<Image>());
            return service;
        }

        private static CreateProjectDialog CreateProjectDialog(Transform parent)
        {
            var dialog = Inactive("CreateProjectDialog", parent, typeof(CreateProjectDialog)).GetComponent<CreateProjectDialog>();
            Set(dialog, "_inputName", Input("Name", dialog.transform));
            Set(dialog, "_confirmButton", Button("Confirm", dialog.transform, "OK"));
            Set(dialog, "_cancelButton", Button("Cancel", dialog.transform, "Cancel"));
            return dialog;
        }

        private static UndoToggle UndoToggle(string name, Transform parent)
        {
            return Node(name, parent, typeof(Toggle), typeof(UndoToggle)).GetComponent<UndoToggle>();
        }

        private static UndoInputField UndoInput(string name, Transform parent)
        {
            var input = Input(name, parent);
            return input.gameObject.AddComponent<UndoInputField>();
        }

        private static TMP_InputField Input(string name, Transform parent)
        {
            var input = Node(name, parent, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            input.textComponent = Label("Text", input.transform, "");
            return input;
        }

        private static Button Button(string name, Transform parent, string text)
        {
            var button = Node(name, parent, typeof(Button)).GetComponent<Button>();
            Label("Label", button.transform, text);
            return button;
        }

        private static TextMeshProUGUI Label(string name, Transform parent, string text)
        {
            var label = Node(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        private static GameObject Inactive(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        private static GameObject Node(string name, Transform parent, params Type[] components)
        {
            var go = Inactive(name, parent, components);
            go.SetActive(true);
            return go;
        }

        /// <summary>Sets a serialized field, as the scene file does.</summary>
        private static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }

            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
