using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using static ELNERA.Host.LicenseScene;
using static ELNERA.Host.Prefabs;
using PresentationScene = ELNERA.XRPlatform.PresentationScene;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the Presentation scene (build index 2), which a presentation loads before its
    /// project, and of the sub-scene that a scene loader loads by name ("Meeting", index 3): the
    /// scene context with the scene's installers, the objects they bind, and the player spawner,
    /// with their serialized references set. The application gives the player prefab, which the
    /// spawner's resolver names.
    /// </summary>
    public static class PresentationScenes
    {
        public const string Meeting = "Meeting";

        public static void Register()
        {
            SceneManager.RegisterScene((int)XRAppScene.Presentation, XRAppScene.Presentation.ToString(), BuildPresentation);
            SceneManager.RegisterScene((int)XRAppScene.Presentation + 1, Meeting, BuildMeeting);
        }

        private static void BuildPresentation()
        {
            var context = new GameObject("SceneContext");
            context.SetActive(false);
            var sceneContext = context.AddComponent<SceneContext>();
            var root = new GameObject("Presentation");
            root.SetActive(false);

            var scene = root.AddComponent<PresentationScene>();
            var sceneInstaller = context.AddComponent<PresentationSceneInstaller>();
            Set(sceneInstaller, "_scene", scene);

            var baseVR = MeetingInstaller(context, root.transform);

            // The procedures player drives the scene's animation player.
            var players = Object3D("Players", root.transform, typeof(AnimationPlayer), typeof(ProceduresPlayer));
            var animation = context.AddComponent<AnimationPlayerInstaller>();
            Set(animation, "_player", players.GetComponent<AnimationPlayer>());
            Set(animation, "_pool", Object3D("Pools", root.transform, typeof(XRPoolService)).GetComponent<XRPoolService>());
            var procedures = context.AddComponent<ProceduresPlayerInstaller>();
            Set(procedures, "_player", players.GetComponent<ProceduresPlayer>());
            Object3D("AnimationPlayerPool", root.transform, typeof(AnimationPlayerPool));

            var extras = context.AddComponent<ProcedureExtrasInstaller>();
            Set(extras, "_procedureTemplate", Resources.Load<TextAsset>("ProcedureTemplate"));
            var hints = Object3D("ProcedureHints", root.transform, typeof(ProcedureHintsService));
            hints.SetActive(false);
            Set(extras, "_hintsPrefab", hints.GetComponent<ProcedureHintsService>());

            var paint = PaintInstaller(context, root.transform);

            Object3D("PresentationConnection", root.transform, typeof(PresentationConnection));
            Object3D("FrameCamera", root.transform, typeof(PresentationFrameCamera));
            var canvas = Root("Canvas", typeof(Canvas));
            BuildMenu(canvas.transform);
            PresentationMedia.Build(root.transform, canvas.transform);

            BuildSpawner(root.transform, null);
            sceneContext.Installers = new MonoInstaller[] { sceneInstaller, baseVR, animation, procedures, extras, paint };
            context.SetActive(true);
            root.SetActive(true);
            canvas.SetActive(true);
        }

        /// <summary>The meeting's bindings: the shared screen, the media manager and the meeting controller.</summary>
        private static BaseVRSceneInstaller MeetingInstaller(GameObject context, Transform root)
        {
            var baseVR = context.AddComponent<BaseVRSceneInstaller>();
            Set(baseVR, "_canvasScreen", BuildCanvasScreen(root));
            // The meeting projects a user's camera through the user-camera source.
            Set(baseVR, "_mediaManager", Object3D("MediaManager", root, typeof(MediaManager), typeof(UserCameraMediaSource)).GetComponent<MediaManager>());
            Set(baseVR, "_remoteActions", Object3D("MeetingController", root, typeof(MeetingController)).GetComponent<MeetingController>());
            return baseVR;
        }

        /// <summary>3D paint's bindings: the paint canvas, the stroke pool and the ruler pool (host/PlayerMenus.cs gives their prefabs).</summary>
        private static Paint3DInstaller PaintInstaller(GameObject context, Transform root)
        {
            var paint = context.AddComponent<Paint3DInstaller>();
            Set(paint, "_strokePool", Object3D("Strokes", root, typeof(StrokePoolService)).GetComponent<StrokePoolService>());
            Set(paint, "_canvas", Object3D("PaintCanvas", root, typeof(PaintCanvas3D)).GetComponent<PaintCanvas3D>());
            var rulers = Object3D("Rulers", root, typeof(Ruler3DPool)).GetComponent<Ruler3DPool>();
            var ruler = Object3D("Ruler", rulers.transform, typeof(Ruler3D));
            ruler.SetActive(false);
            Set(rulers, "_prefab", ruler.GetComponent<Ruler3D>());
            Set(paint, "_rulerPool", rulers);
            PlayerMenus.BuildPaintPools(root);
            return paint;
        }

        /// <summary>
        /// The presentation's menu: exit and reset, and a button for each section of its side panel
        /// (the sections that the presentation's views bring).
        /// </summary>
        private static void BuildMenu(Transform canvas)
        {
            var menu = Child("PresentationMenu", canvas, typeof(PresentationMenu)).GetComponent<PresentationMenu>();
            var panel = Child("SidePanel", canvas, typeof(PresentationMenuPanel)).GetComponent<PresentationMenuPanel>();
            Set(panel, "_header", MenuButton("Header", panel.transform));
            Set(menu, "_sidePanel", panel);
            BuildLocations(Section("Locations", panel.transform));
            BuildLayers(Section("Layers", panel.transform));
            BuildProcedures(Section("Procedures", panel.transform));
            BuildDocument(canvas);
            // The button prefab waits, switched on, under a holder that is off, as an asset would.
            var templates = Child("Templates", menu.transform);
            templates.SetActive(false);
            Set(menu, "_buttonPrefab", MenuButton("MenuButton", templates.transform));
            Set(menu, "_optionsContainer", Child("Options", menu.transform).GetComponent<RectTransform>());
            Set(menu, "_exitButton", Button("ExitButton", menu.transform, "Exit"));
            Set(menu, "_resetButton", Button("ResetButton", menu.transform, "Reset"));
        }

        private static Transform Section(string name, Transform panel)
        {
            var section = Child(name, panel, typeof(PresentationMenuContent)).GetComponent<PresentationMenuContent>();
            section.Descrption = name;
            return section.transform;
        }

        /// <summary>The scene's hotspots: a click takes the player there (and, if chosen, everyone).</summary>
        private static void BuildLocations(Transform section)
        {
            var panel = Child("LocationPanel", section, typeof(CanvasGroup), typeof(LocationPanel)).GetComponent<LocationPanel>();
            var list = Child("Hotspots", panel.transform, typeof(HotspotList)).GetComponent<HotspotList>();
            var item = Child("HotspotItem", list.transform, typeof(HotspotListItem)).GetComponent<HotspotListItem>();
            item.gameObject.SetActive(false);
            item.NameText = Label("Name", item.transform, "");
            item.IconImage = Child("Icon", item.transform, typeof(UnityEngine.UI.RawImage)).GetComponent<UnityEngine.UI.RawImage>();
            list.ItemPrefab = item;
            list.ItemContainer = list.transform;
            Set(panel, "_hotspotList", list);
            Set(panel, "_teleportAll", Child("TeleportAll", panel.transform, typeof(UnityEngine.UI.Toggle)).GetComponent<UnityEngine.UI.Toggle>());
            Set(panel, "_spaced", Child("Spaced", panel.transform, typeof(UnityEngine.UI.Toggle)).GetComponent<UnityEngine.UI.Toggle>());
            Set(panel, "_canvasGroup", panel.GetComponent<CanvasGroup>());
        }

        /// <summary>The scene's layers, each with its flags, and the buttons that change them all.</summary>
        private static void BuildLayers(Transform section)
        {
            var panel = Child("LayersPanel", section, typeof(PresentationLayersPanel)).GetComponent<PresentationLayersPanel>();
            var list = Child("Layers", panel.transform, typeof(PresentationLayersListView)).GetComponent<PresentationLayersListView>();
            var item = Child("LayerItem", list.transform, typeof(PresentationLayerItem)).GetComponent<PresentationLayerItem>();
            item.gameObject.SetActive(false);
            item._nameText = Label("Name", item.transform, "");
            item._hideToggle = Toggle("Hide", item.transform);
            item._xRayToggle = Toggle("XRay", item.transform);
            item._cutToggle = Toggle("Cut", item.transform);
            Set(item, "_identityToggle", Toggle("Identify", item.transform));
            list.ItemPrefab = item;
            list.ItemContainer = list.transform;
            panel.LayersList = list;
            panel.ResetButton = Button("ResetButton", panel.transform, "Reset");
            panel.CutPlaneToggle = Toggle("CutPlane", panel.transform);
            panel.InvertHideButton = Button("InvertHide", panel.transform, "Hide");
            panel.InvertXrayButton = Button("InvertXray", panel.transform, "X-ray");
            panel.InvertCutPlaneButton = Button("InvertCutPlane", panel.transform, "Cut");
            panel.InvertIndentifyButton = Button("InvertIdentify", panel.transform, "Identify");
        }

        /// <summary>The scene's procedures to choose from, and the chosen one's tasks as bookmarks.</summary>
        private static void BuildProcedures(Transform section)
        {
            var dropdown = Child("ProceduresDropdown", section, typeof(TMPro.TMP_Dropdown), typeof(ProceduresDropdown)).GetComponent<ProceduresDropdown>();
            var list = Child("Bookmarks", section, typeof(BookmarkList)).GetComponent<BookmarkList>();
            var item = Child("Bookmark", list.transform, typeof(BookmarkListItem)).GetComponent<BookmarkListItem>();
            item.gameObject.SetActive(false);
            item.NameText = Label("Name", item.transform, "");
            item.IconImage = Child("Icon", item.transform, typeof(UnityEngine.UI.RawImage)).GetComponent<UnityEngine.UI.RawImage>();
            Set(item, "_defaultBookmarkIcon", new Texture2D(1, 1));
            list.ItemPrefab = item;
            list.ItemContainer = list.transform;
            var manager = Child("BookmarkManager", section, typeof(BookmarkManager)).GetComponent<BookmarkManager>();
            Set(manager, "_bookmarkList", list);
            Set(manager, "_proceduresDropdown", dropdown);
        }

        /// <summary>The procedure document, built from the SOP template and following the procedures player; its text takes clicks only with authority.</summary>
        private static void BuildDocument(Transform canvas)
        {
            var document = Child("ProcedureDocument", canvas, typeof(ProcedureLayoutController), typeof(ProcedureRestrictedContent));
            Set(document.AddComponent<XRDocumentBuilder>(), "_controller", document.GetComponent<ProcedureLayoutController>());
            document.AddComponent<ProcedureDocumentControl>();
        }

        private static UnityEngine.UI.Toggle Toggle(string name, Transform parent)
        {
            return Child(name, parent, typeof(UnityEngine.UI.Toggle)).GetComponent<UnityEngine.UI.Toggle>();
        }

        private static PresentationMenuButton MenuButton(string name, Transform parent)
        {
            var button = Child(name, parent, typeof(PresentationMenuButton)).GetComponent<PresentationMenuButton>();
            Set(button, "_nameText", Label("Name", button.transform, ""));
            Set(button, "_iconImage", Child("Icon", button.transform, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>());
            return button;
        }

        /// <summary>The shared screen: its collider, its canvas with a display group, the media player (with its user-camera playback) and the broadcast camera.</summary>
        private static CanvasScreen BuildCanvasScreen(Transform parent)
        {
            var screen = Object3D("CanvasScreen", parent, typeof(BoxCollider), typeof(CanvasScreen)).GetComponent<CanvasScreen>();
            Child("Canvas", screen.transform, typeof(Canvas), typeof(DisplayGroup));
            var player = Object3D("MediaPlayer", screen.transform, typeof(MediaPlayer)).GetComponent<MediaPlayer>();
            Child("UserCamera", player.transform, typeof(UserCameraMediaPlayback));
            Set(screen, "_player", player);
            screen.BroadcastCamera = Object3D("BroadcastCamera", screen.transform, typeof(Camera), typeof(BroadcastCamera)).GetComponent<BroadcastCamera>();
            return screen;
        }

        /// <summary>The spawner, whose resolver gives the monitor player, or the VR player when a headset is asked for; its home, if any, is where players start.</summary>
        private static void BuildSpawner(Transform parent, TeleportPoint home)
        {
            var spawner = Object3D("PlayerSpawner", parent);
            spawner.SetActive(false);
            var resolver = spawner.AddComponent<BasePlayerResolver>();
            Set(resolver, "_monitorPlayerPrefab", PlayerPrefab("ScreenPlayer"));
            Set(resolver, "_xrPlayerPrefab", PlayerPrefab("VRPlayer"));
            Set(spawner.AddComponent<PlayerSpawner>(), "_home", home);
            spawner.SetActive(true);
        }

        /// <summary>An application's player prefab, as the prefab pool holds it by name.</summary>
        private static GameObject PlayerPrefab(string name)
        {
            var pool = Photon.Pun.PhotonNetwork.PrefabPool as BaseNetworking.Zenject.ZenjectPrefabPool;
            return pool != null && pool.ResourceCache.TryGetValue(name, out var prefab) ? prefab : null;
        }

        /// <summary>
        /// The sub-scene that a scene loader opens by name once a room is joined: its context with
        /// the bindings that the players take, a home point tagged "Home", and the spawner that puts
        /// the player there.
        /// </summary>
        private static void BuildMeeting()
        {
            var context = new GameObject("SceneContext");
            context.SetActive(false);
            // The players' tools and panels take what the Presentation scene binds for them: the
            // shared screen with its media, the meeting controller, and 3D paint.
            var sceneContext = context.AddComponent<SceneContext>();
            var baseVR = MeetingInstaller(context, context.transform);
            PresentationMedia.AddMedia(context.transform);
            sceneContext.Installers = new MonoInstaller[] { baseVR, PaintInstaller(context, context.transform) };
            var home = Object3D("Home", null);
            home.SetActive(false);
            home.tag = "Home";
            var point = home.AddComponent<TeleportPoint>();
            Set(point, "_arrowPointer", Marker("Arrow", home.transform));
            Set(point, "_groundMarker", Marker("Ground", home.transform));
            context.SetActive(true);
            home.SetActive(true);
            BuildSpawner(null, point);
        }
    }
}
