/*
 * Builds in code the monitor player's two hand controllers, the tools each hand carries and its
 * menus, and separately the chalk stroke pool and ruler that a scene needs for painting. Build
 * makes one input asset for both hands, builds each hand under the eye with its own ToolManager,
 * then a user menu whose "Contents" child becomes the parent of every panel that follows. Its
 * local Tool helper places each tool under a hand's ToolManager and, for right-hand tools only,
 * adds an enabler that ties the tool to the tools panel. Private serialized fields are filled
 * through Set, and objects are made through Object3D, Child and Label, so every reference is in
 * place on the prefab before any of these components is used.
 */
using System;
using System.Linq;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static ELNERA.Host.LicenseScene;
using static ELNERA.Host.Prefabs;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the monitor player's menus and tools: its two hands under its eye
    /// (controllers read through the input asset's "Left" and "Right" actions) with the tools that
    /// their tool managers switch, and its desktop menu (the players list, and the user menu whose
    /// panels switch and set the tools, control the meeting and follow a guided procedure); and, in
    /// the scenes, what the tools take: the stroke pool and ruler (no layout, no art).
    /// </summary>
    public static class PlayerMenus
    {
        /// <summary>The hands, their tools and the menus, in the player prefab (its context injects them).</summary>
        public static void Build(Transform player, Transform eye)
        {
            // Both hands share this one asset; it holds a "Left" and a "Right" map with the same
            // action names, and each hand's source is given its side alongside it.
            var asset = InputAsset();
            var left = BuildHand(eye, VRHand.Left, asset);
            var right = BuildHand(eye, VRHand.Right, asset);
            var menu = Child("Menu", player, typeof(Canvas));
            var userMenu = BuildUserMenu(menu.transform);
            // Every panel below is parented under this transform, found by the name BuildUserMenu
            // gives it; if the two names drift apart, Find returns null and the panel builders
            // fail.
            var contents = userMenu.transform.Find("Contents");
            var panel = BuildToolsPanel(contents);
            // The left hand holds the user menu, the right one the tools that the tools panel switches.
            T Tool<T>(string id, ControllerReferences hand, params Type[] components) where T : Tool
            {
                var manager = hand.GetComponentInChildren<ToolManager>();
                var tool = Object3D(typeof(T).Name, manager.transform, components.Append(typeof(T)).ToArray()).GetComponent<T>();
                tool.Id = id;
                // A reference comparison: only the exact ControllerReferences built for the left
                // hand skips the enabler.
                if (hand == left) return tool;
                var enabler = tool.gameObject.AddComponent<ToolsPanelToolEnabler>();
                enabler.Manager = manager;
                enabler.Tool = tool;
                enabler.Panel = panel;
                enabler.Tooltip = "{Text.Tool." + id + "}";
                return tool;
            }

            // The user menu and UI tools sit on the left hand, and the menu tool is pointed at the
            // menu built above.
            var menuTool = Tool<UserMenuTool>("user_menu", left);
            menuTool.Menu = userMenu;
            Set(menuTool, "_controllerAdapter", Object3D("Adapter", menuTool.transform));
            Tool<UITool>("ui", left);
            // Laser and PhysicsMover are added before LaserTool on the same object, so BuildLaser
            // can fetch both with GetComponent.
            BuildLaser(Tool<LaserTool>("laser", right, typeof(Laser), typeof(PhysicsMover)));
            BuildTeleporter(Tool<TeleporterTool>("teleporter", right, typeof(Teleporter)));
            // The paint tools receive the right hand's own VRController, the same hand whose
            // ToolManager holds them.
            BuildPaint(Tool<Write3DTool>("paint3d", right), right.GetComponent<VRController>());
            BuildSnapshot(Tool<SnapshotTool>("snapshot", right));

            // The controller is placed on the player itself rather than on a hand, and receives
            // the menu tool and both hands' references.
            var controller = Object3D("UserMenuController", player, typeof(UserMenuController)).GetComponent<UserMenuController>();
            controller.MenuTool = menuTool;
            controller.LeftReferences = left;
            controller.RightReferences = right;
            // The players list hangs directly under the Menu canvas, while the panels built next
            // join the user menu's Contents in this order.
            BuildDesktopView(menu.transform);
            BuildMeetingControl(contents);
            BuildPaint3DPanel(contents);
            BuildSnapshotPanel(contents);
            BuildProcedurePanels(contents);
        }

        /// <summary>The scene's chalk stroke pool and its ruler's handles, line and label.</summary>
        public static void BuildPaintPools(Transform root)
        {
            // The root must already contain a StrokePoolService and a Ruler3D somewhere beneath
            // it; passing true also finds them under switched-off objects. If either is absent the
            // lookup returns null and the following line throws.
            var strokes = root.GetComponentInChildren<StrokePoolService>(true);
            var chalk = Object3D("Chalk", strokes.transform, typeof(Write3DStrokePool)).GetComponent<Write3DStrokePool>();
            var stroke = Object3D("Stroke", chalk.transform, typeof(Stroke3D));
            // The stroke is a template for the chalk pool's _prefab, kept switched off so that it
            // never runs or shows by itself.
            stroke.SetActive(false);
            Renderer<LineRender>("Trail", stroke.transform);
            Set(chalk, "_prefab", stroke.GetComponent<Stroke3D>());
            var ruler = root.GetComponentInChildren<Ruler3D>(true);
            // The ruler's two handles, like its measurement text, are children of the ruler object
            // itself.
            Set(ruler, "_handle1", Object3D("Handle1", ruler.transform, typeof(RulerHandle)).GetComponent<RulerHandle>());
            Set(ruler, "_handle2", Object3D("Handle2", ruler.transform, typeof(RulerHandle)).GetComponent<RulerHandle>());
            Set(ruler, "_measureText", Object3D("Measure", ruler.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>());
        }

        /// <summary>A controller: its input, hand model, tool manager, menu socket and radial tools menu.</summary>
        private static ControllerReferences BuildHand(Transform eye, VRHand side, InputActionAsset asset)
        {
            // The object's name comes from the enum value, so VRHand.Left yields "LeftHand"; it
            // carries the input source, the controller and the references that other builders look
            // up.
            var hand = Object3D(side + "Hand", eye, typeof(InputSystemSource), typeof(VRController), typeof(ControllerReferences));
            var source = hand.GetComponent<InputSystemSource>();
            source.Hand = side;
            Set(source, "_inputAsset", asset);
            var model = Object3D("HandModel", hand.transform, typeof(NetworkedAnimator), typeof(VRHandModel));
            Renderer<SkinnedMeshRenderer>("Mesh", model.transform);
            // The controller mesh is a sibling of HandModel under the hand, yet it is referenced
            // by the hand model.
            Set(model.GetComponent<VRHandModel>(), "_controllerRenderer", Renderer<MeshRenderer>("ControllerMesh", hand.transform));
            Object3D("Tools", hand.transform, typeof(ToolManager));
            // MenuSocket is an empty transform, serving only as a position under the hand.
            hand.GetComponent<ControllerReferences>().MenuSocket = Object3D("MenuSocket", hand.transform).transform;
            // The radial menu's container is its own RectTransform, and its tooltip label is a
            // child of it.
            var radial = Child("ToolsMenu", hand.transform, typeof(CanvasGroup), typeof(DisplayGroup), typeof(RadialMenu)).GetComponent<RadialMenu>();
            radial.Controller = hand.GetComponent<VRController>();
            radial.Container = radial.GetComponent<RectTransform>();
            radial.TooltipText = Label("Tooltip", radial.transform, "");
            return hand.GetComponent<ControllerReferences>();
        }

        /// <summary>The controllers' actions, one per button, axis and pose, in a map for each hand.</summary>
        internal static InputActionAsset InputAsset()
        {
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            // Each enum member becomes one action name with a suffix for its kind: a ButtonId
            // member X gives "XButton", and Vector3Id and QuaternionId members both end in "Pose".
            // The query is lazy, so it is enumerated afresh for each map.
            var names = Enum.GetNames(typeof(ButtonId)).Select(n => n + "Button")
                .Concat(Enum.GetNames(typeof(SingleAxisId)).Select(n => n + "Axis"))
                .Concat(Enum.GetNames(typeof(VectorAxisId)).Select(n => n + "Axis"))
                .Concat(Enum.GetNames(typeof(Vector3Id)).Select(n => n + "Pose"))
                .Concat(Enum.GetNames(typeof(QuaternionId)).Select(n => n + "Pose"));
            // Both maps receive the identical list of actions, which carry no bindings here.
            foreach (var map in new[] { asset.AddActionMap("Left"), asset.AddActionMap("Right") })
                foreach (var name in names) map.AddAction(name);
            return asset;
        }

        internal static T Renderer<T>(string name, Transform parent) where T : Component
        {
            // When T is itself a Renderer it receives the material directly; otherwise the
            // Renderer on the same object is used, and if there is none the assignment throws.
            var renderer = Object3D(name, parent, typeof(T)).GetComponent<T>();
            (renderer as Renderer ?? renderer.GetComponent<Renderer>()).material = new Material((Shader)null);
            return renderer;
        }

        internal static void BuildLaser(LaserTool tool)
        {
            var laser = tool.GetComponent<Laser>();
            laser.Cursor = Renderer<SpriteRenderer>("Cursor", tool.transform);
            laser.Mesh = Renderer<SkinnedMeshRenderer>("Beam", tool.transform);
            laser.BaseJoint = Object3D("Base", tool.transform).transform;
            laser.TipJoint = Object3D("Tip", tool.transform).transform;
            tool.Laser = laser;
            tool.Mover = tool.GetComponent<PhysicsMover>();
            // ~0 sets every bit of the mask, so the laser's raycasts consider all layers.
            tool.RaycastMask = ~0;
            // A linear curve from (0,0) to (1,1) returns its input unchanged, so 0.5 maps to 0.5.
            tool.DistanceCurve = AnimationCurve.Linear(0, 0, 1, 1);
            Set(tool, "_controllerAdpater", Object3D("Adapter", tool.transform));
        }

        internal static void BuildTeleporter(TeleporterTool tool)
        {
            // The chained assignment stores the Teleporter on the tool and in the local at once.
            var teleporter = tool.Teleporter = tool.GetComponent<Teleporter>();
            teleporter.DestinationGizmo = Object3D("Destination", tool.transform, typeof(TrailDestinationGizmo)).GetComponent<TrailDestinationGizmo>();
            teleporter.DestinationGizmo.Renderer = Renderer<SkinnedMeshRenderer>("Gizmo", teleporter.DestinationGizmo.transform);
            // The TeleporterTrail is added to the same object that Renderer<LineRender> created,
            // so it shares that object with the trail's renderer.
            teleporter.Trail = Renderer<LineRender>("Trail", tool.transform).gameObject.AddComponent<TeleporterTrail>();
            teleporter.RaycastMask = ~0;
            Set(tool, "_adapterModel", Object3D("Adapter", tool.transform));
        }

        /// <summary>The paint tool's pen, eraser and measure, each acting on the hand's controller.</summary>
        internal static void BuildPaint(Write3DTool tool, VRController hand)
        {
            var pen = Object3D("Pen", tool.transform, typeof(Pen3D)).GetComponent<Pen3D>();
            pen.PenModel = Object3D("PenModel", pen.transform, typeof(PenModel)).GetComponent<PenModel>();
            Renderer<SkinnedMeshRenderer>("Mesh", pen.PenModel.transform);
            pen.PenModel.TipJoint = Object3D("TipJoint", pen.PenModel.transform).transform;
            pen.PenRaycaster = Object3D("Raycaster", pen.transform).transform;
            pen.PenTip = Object3D("Tip", pen.transform).transform;
            pen.OriginalTipPos = Object3D("OriginalTip", pen.transform).transform;
            // BoxCollider is added before Eraser3D, so the eraser's _collider can be read from the
            // same object.
            var eraser = Object3D("Eraser", tool.transform, typeof(BoxCollider), typeof(Eraser3D)).GetComponent<Eraser3D>();
            Set(eraser, "_collider", eraser.GetComponent<BoxCollider>());
            Set(eraser, "_renderer", Renderer<MeshRenderer>("Mesh", eraser.transform));
            var measure = Object3D("Measure", tool.transform, typeof(MeasureTool)).GetComponent<MeasureTool>();
            // The array is ordered pen, eraser, measure, and every entry is bound to the
            // controller that was passed in.
            tool.Tools = new PaintTool3D[] { pen, eraser, measure };
            foreach (var paint in tool.Tools) paint.ActionController = hand;
        }

        /// <summary>The snapshot tool's camera with its render target and preview, and its zoom slider.</summary>
        internal static void BuildSnapshot(SnapshotTool tool)
        {
            // The chained assignment sets the tool's Camera and keeps the SnapshotCamera, which
            // then points at the Unity Camera on its own object.
            var camera = tool.Camera = Object3D("SnapshotCamera", tool.transform, typeof(Camera), typeof(SnapshotCamera)).GetComponent<SnapshotCamera>();
            camera.Camera = camera.GetComponent<Camera>();
            // A 64 by 36 target with a 24-bit depth buffer, an aspect of 64/36, roughly 1.78, or
            // 16:9.
            camera.RenderTarget = new RenderTexture(64, 36, 24);
            // The preview object carries the CanvasGroup, DisplayGroup and RawImage together, and
            // PreviewImage is read back from that same object.
            camera.SnapshotPreview = Child("Preview", tool.transform, typeof(CanvasGroup), typeof(DisplayGroup), typeof(RawImage)).GetComponent<DisplayGroup>();
            camera.PreviewImage = camera.SnapshotPreview.GetComponent<RawImage>();
            camera.SnapshotSound = Object3D("Shutter", tool.transform, typeof(SoundBehaviour)).GetComponent<SoundBehaviour>();
            tool.SnapshotSlider = Child("Zoom", tool.transform, typeof(Slider)).GetComponent<Slider>();
        }

        /// <summary>The user menu with its tab template (a tab with its tooltip), tabs and contents; the menu tool shows and hides it.</summary>
        internal static UserMenu BuildUserMenu(Transform menu)
        {
            // The BoxCollider added with the menu is the one stored as _menuCollider.
            var userMenu = Child("UserMenu", menu, typeof(BoxCollider), typeof(UserMenu)).GetComponent<UserMenu>();
            Set(userMenu, "_menuCollider", userMenu.GetComponent<BoxCollider>());
            var templates = Child("Templates", userMenu.transform);
            // The Templates holder is switched off, so the tab template under it neither shows nor
            // runs.
            templates.SetActive(false);
            Set(userMenu, "_tabPrefab", Child("Tab", templates.transform, typeof(UITooltip), typeof(UserMenuTab)).GetComponent<UserMenuTab>());
            Set(userMenu, "_tabRoot", Child("Tabs", userMenu.transform).transform);
            // The name "Contents" is what Build looks up to parent every panel.
            Set(userMenu, "_contentRoot", Child("Contents", userMenu.transform).transform);
            return userMenu;
        }

        /// <summary>The tools panel: a radio button per tool, sharing the panel's tooltip and group.</summary>
        private static ToolsPanel BuildToolsPanel(Transform contents)
        {
            // The RadioGroup added beside the panel becomes its ButtonGroup further down.
            var panel = Child("ToolsPanel", contents, typeof(ToolsPanel), typeof(RadioGroup)).GetComponent<ToolsPanel>();
            var templates = Child("Templates", panel.transform);
            templates.SetActive(false);
            // The button template holds the radio button, the tooltip and the tool enabler on one
            // object, under a switched-off holder.
            panel.ButtonPrefab = Child("ToolButton", templates.transform, typeof(RadioButton), typeof(UITooltip), typeof(ToolEnablerUIButton)).GetComponent<ToolEnablerUIButton>();
            panel.ButtonPrefab.IconImage = Child("Icon", panel.ButtonPrefab.transform, typeof(Image)).GetComponent<Image>();
            panel.ButtonContainer = Child("Buttons", panel.transform).GetComponent<RectTransform>();
            panel.TooltipComponent = Child("Tooltip", panel.transform, typeof(Tooltip)).GetComponent<Tooltip>();
            // The shared tooltip's label is a child of the tooltip object.
            Set(panel.TooltipComponent, "_text", Label("Text", panel.TooltipComponent.transform, ""));
            panel.ButtonGroup = panel.GetComponent<RadioGroup>();
            return panel;
        }

        /// <summary>The players list, to go to the chosen player or follow it.</summary>
        private static void BuildDesktopView(Transform menu)
        {
            var view = Child("PlayersMenu", menu, typeof(DesktopPlayerMenuView)).GetComponent<DesktopPlayerMenuView>();
            view.PlayerList = Players("Players", view.transform);
            view.GoTo = Button("GoTo", view.transform, "Go to");
            view.LockTo = Child("LockTo", view.transform, typeof(Toggle)).GetComponent<Toggle>();
        }

        private static PlayerDropdown Players(string name, Transform parent)
        {
            // TMP_Dropdown and PlayerDropdown are added together, so the player dropdown sits on
            // the same object as its dropdown.
            return Child(name, parent, typeof(TMP_Dropdown), typeof(PlayerDropdown)).GetComponent<PlayerDropdown>();
        }

        private static Toggle Toggle(string name, Transform parent)
        {
            return Child(name, parent, typeof(Toggle)).GetComponent<Toggle>();
        }

        /// <summary>The meeting control: the target player, its voice, video and projection, teleport, control and remote tools.</summary>
        private static void BuildMeetingControl(Transform contents)
        {
            var panel = Child("MeetingControlPanel", contents, typeof(MeetingControlPanel)).GetComponent<MeetingControlPanel>();
            // The panel's first control selects the player that the other controls act on.
            Set(panel, "_targetPlayerDropdown", Players("Players", panel.transform));
            Set(panel, "_muteVoiceToggle", Toggle("MuteVoice", panel.transform));
            Set(panel, "_voiceText", Label("Voice", panel.transform, "Voice"));
            Set(panel, "_muteVideoToggle", Toggle("MuteVideo", panel.transform));
            Set(panel, "_projectVideoToggle", Toggle("ProjectVideo", panel.transform));
            Set(panel, "_teleportSpacedToggle", Toggle("TeleportSpaced", panel.transform));
            Set(panel, "_teleportButton", Button("Teleport", panel.transform, "Teleport"));
            Set(panel, "_transferControlButton", Button("TransferControl", panel.transform, "Transfer"));
            // The list's item template is a child of the list, and the list itself serves as the
            // item container.
            var list = Child("Tools", panel.transform, typeof(CPToolList)).GetComponent<CPToolList>();
            var item = Child("Tool", list.transform, typeof(CPToolItem)).GetComponent<CPToolItem>();
            item.NameText = Label("Name", item.transform, "");
            item.ToolToggle = Toggle("Toggle", item.transform);
            list.ItemPrefab = item;
            list.ItemContainer = list.transform;
            // This field is set by the name ToolList, without the leading underscore the panel's
            // other fields use.
            Set(panel, "ToolList", list);
        }

        private static RadioButton Radio(string name, Transform parent)
        {
            return Child(name, parent, typeof(RadioButton)).GetComponent<RadioButton>();
        }

        /// <summary>The 3D paint panel: pen, eraser and measure, clear, and the pen's thickness.</summary>
        private static void BuildPaint3DPanel(Transform contents)
        {
            var panel = Child("Paint3DPanel", contents, typeof(Paint3DPanel)).GetComponent<Paint3DPanel>();
            // Empty arrays rather than null, so the panel starts with zero brush and zero colour
            // buttons.
            panel.Brushes = new Brush3DButton[0];
            panel.Colors = new ColorButton[0];
            panel.PenButton = Radio("Pen", panel.transform);
            panel.EraserButton = Radio("Eraser", panel.transform);
            panel.MeasureButton = Radio("Measure", panel.transform);
            panel.ClearButton = Button("Clear", panel.transform, "Clear");
            // The pen's thickness slider is a plain Unity Slider placed under the panel.
            panel.BrushThicknessSlider = Child("Thickness", panel.transform, typeof(Slider)).GetComponent<Slider>();
        }

        /// <summary>The snapshots taken in the session, each a radio button with its picture and a delete button.</summary>
        private static void BuildSnapshotPanel(Transform contents)
        {
            var panel = Child("SnapshotPanel", contents, typeof(SnapshotPanel)).GetComponent<SnapshotPanel>();
            // The chained assignment sets the panel's ThumbsList and keeps the list for the item
            // wiring below.
            var list = panel.ThumbsList = Child("Snapshots", panel.transform, typeof(SnapshotListView)).GetComponent<SnapshotListView>();
            // A thumbnail is a radio button, its picture and the thumbnail component on one
            // object; ImageElement reads that same RawImage.
            var item = Child("Snapshot", list.transform, typeof(RadioButton), typeof(RawImage), typeof(SnapshotThumbnail)).GetComponent<SnapshotThumbnail>();
            item.ImageElement = item.GetComponent<RawImage>();
            item.DeleteButton = Button("Delete", item.transform, "Delete");
            list.ItemPrefab = item;
            list.ItemContainer = list.transform;
        }

        /// <summary>
        /// The guided procedure's task and description panels: they read the scene's procedure
        /// manager as they wake, which a presentation doesn't have, so they wait switched off.
        /// </summary>
        private static void BuildProcedurePanels(Transform contents)
        {
            // Inactive creates the panel switched off, unlike Child.
            var task = Inactive("TaskPanel", contents, typeof(TaskPanel)).GetComponent<TaskPanel>();
            Set(task, "_descriptionText", Label("Description", task.transform, ""));
            Set(task, "_resetButton", Button("Reset", task.transform, "Reset"));
            Set(task, "_previousButton", Button("Previous", task.transform, "Previous"));
            Set(task, "_nextButton", Button("Next", task.transform, "Next"));
            // The bookmark item is a child of its list, which also acts as the container for the
            // copies.
            var bookmarks = Child("Bookmarks", task.transform, typeof(TaskBookmarkList)).GetComponent<TaskBookmarkList>();
            var item = Child("Bookmark", bookmarks.transform, typeof(TaskBookmarkItem)).GetComponent<TaskBookmarkItem>();
            Set(item, "_button", Child("Button", item.transform, typeof(Button)).GetComponent<Button>());
            Set(item, "_iconImage", Child("Icon", item.transform, typeof(Image)).GetComponent<Image>());
            Set(item, "_descriptionText", Label("Description", item.transform, ""));
            bookmarks.ItemPrefab = item;
            bookmarks.ItemContainer = bookmarks.transform;
            Set(task, "_bookmarks", bookmarks);
            // The description panel is also created switched off, and only its text field is set.
            var description = Inactive("ProcedureDescriptionPanel", contents, typeof(ProcedureDescriptionPanel));
            Set(description.GetComponent<ProcedureDescriptionPanel>(), "_descriptionText", Label("Description", description.transform, ""));
        }
    }
}
