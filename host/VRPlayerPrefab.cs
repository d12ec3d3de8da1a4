using System;
using System.Linq;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Zenject;
using static ELNERA.Host.LicenseScene;
using static ELNERA.Host.Prefabs;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the VR player prefab (BaseVR): the rig whose eye is the headset's camera, with
    /// its head, voice and fader, the user menu and the input module that the pointers drive, and two
    /// controllers, each with its hand, its tool manager and tools (the hand, the teleporter, on the
    /// right the laser and 3D paint; on the left the user menu's tool), its radial tools menu and its UI
    /// pointer. Its own context (BasePlayerInstaller) gives the player its eye and head; its input setup gives
    /// the controllers their input, the Input System's actions when no OpenVR loader runs (none does
    /// here), which read at rest. Each networked part has its own view. No layout, no art.
    /// </summary>
    public static class VRPlayerPrefab
    {
        public static GameObject Build(Transform parent)
        {
            var player = Net("VRPlayer", parent, typeof(VRPlayer), typeof(VRPlayerNetworkSetup), typeof(PlayerPropsManager), typeof(UserMenuController));
            var vr = player.GetComponent<VRPlayer>();
            var eye = Object3D("Eye", player.transform, typeof(Camera), typeof(VRInputModule));
            eye.tag = "MainCamera";
            var head = Net("Head", player.transform, typeof(PlayerHead), typeof(PlayerLimb));
            head.GetComponent<PlayerLimb>().Type = LimbType.Head;
            Net("Voice", player.transform, typeof(XRVoicePlayer));
            Set(vr, "_fader", Child("Fader", eye.transform, typeof(Image), typeof(ScreenFader)).GetComponent<ScreenFader>());
            vr.UserMenu = BuildUserMenu(player.transform);

            var left = BuildController(player.transform, VRHand.Left, out vr.TeleporterL);
            var right = BuildController(player.transform, VRHand.Right, out vr.TeleporterR);
            vr.LeftController = left.Controller;
            vr.RightController = right.Controller;
            AddTool(right, BuildLaser(right.Controller.transform), "laser");
            AddTool(right, BuildWrite3D(right.Controller), "paint3d");

            // The menu's tool starts on the left hand, where the menu button shows it.
            BuildMenuTool(player, left, right).Menu = vr.UserMenu;
            player.GetComponent<PlayerPropsManager>().Limbs = player.GetComponentsInChildren<PlayerLimb>(true);
            var network = player.GetComponent<VRPlayerNetworkSetup>();
            network.Controllers = new GameObject[0];
            network.SteamVRComponents = new Component[0];

            var installer = player.AddComponent<BasePlayerInstaller>();
            Set(installer, "_eye", eye.GetComponent<Camera>());
            Set(installer, "_head", head.GetComponent<PlayerHead>());
            Set(player.AddComponent<VRPlayerInputSetup>(), "_inputAsset", InputAsset());
            player.AddComponent<GameObjectContext>().Installers = new MonoInstaller[] { installer };
            return player;
        }

        /// <summary>What a controller holds that its builder hands on.</summary>
        private sealed class Hand
        {
            public VRController Controller;
            public ToolManager Manager;
            public ToolsRadialMenu Menu;
        }

        /// <summary>
        /// A controller: its hand model, its UI pointer, its tools under their manager (the hand, enabled
        /// while touching an interactable; the teleporter, picked in the radial menu) and the radial menu.
        /// </summary>
        private static Hand BuildController(Transform player, VRHand side, out Teleporter teleporter)
        {
            var controller = Net(side + "Controller", player, typeof(VRController), typeof(ControllerReferences));
            controller.GetComponent<ControllerReferences>().MenuSocket = Object3D("MenuSocket", controller.transform).transform;
            var hand = new Hand { Controller = controller.GetComponent<VRController>() };
            BuildHandModel(controller.transform, side);
            var pointer = Net("UIPointer", controller.transform, typeof(UIPointer)).GetComponent<UIPointer>();
            Set(pointer, "_controller", hand.Controller);
            Set(pointer, "_menu", player.GetComponentInChildren<UserMenu>(true));

            var tools = Object3D("Tools", controller.transform, typeof(ToolManager), typeof(VRHandClipController));
            hand.Manager = tools.GetComponent<ToolManager>();
            var radial = BuildRadialMenu(controller.transform, hand.Controller);
            hand.Menu = radial.gameObject.AddComponent<ToolsRadialMenu>();
            hand.Menu._menu = radial;
            Set(hand.Menu, "_manager", hand.Manager);

            var interaction = Net("InteractionHand", tools.transform, typeof(InteractionHand), typeof(InteractionHandTool));
            Set(interaction.GetComponent<InteractionHand>(), "_handSide", side == VRHand.Left ? HandSide.Left : HandSide.Right);
            Set(interaction.GetComponent<InteractionHand>(), "_priorityCollider", Trigger("Priority", interaction.transform));
            var proximity = Trigger("Proximity", interaction.transform);
            Set(interaction.GetComponent<InteractionHand>(), "_proximityCollider", proximity);
            // The hand takes over from the other tools while it is near something it can grab.
            var touch = Enabler<TriggerEventToolEnabler>(hand, Tool<InteractionHandTool>(interaction, "hand", 0));
            touch.Tag = Tags.Interactable;
            touch.Trigger = proximity;

            var teleport = Net("Teleporter", tools.transform, typeof(TeleporterTool));
            teleporter = BuildTeleporter(teleport.transform);
            teleport.GetComponent<TeleporterTool>().Teleporter = teleporter;
            Set(teleport.GetComponent<TeleporterTool>(), "_adapterModel", Object3D("Adapter", teleport.transform));
            AddTool(hand, Tool<TeleporterTool>(teleport, "teleporter", 10), "teleporter");
            return hand;
        }

        private static T Tool<T>(GameObject go, string id, uint priority) where T : Tool
        {
            var tool = go.GetComponent<T>();
            tool.Id = id;
            tool.Priority = priority;
            return tool;
        }

        private static T Enabler<T>(Hand hand, Tool tool) where T : ToolEnabler
        {
            var enabler = tool.gameObject.AddComponent<T>();
            enabler.Manager = hand.Manager;
            enabler.Tool = tool;
            return enabler;
        }

        /// <summary>A tool picked in the hand's radial menu, named by its term.</summary>
        private static void AddTool(Hand hand, Tool tool, string id)
        {
            var enabler = Enabler<RadialMenuToolEnabler>(hand, tool);
            enabler.Menu = hand.Menu;
            enabler.Tooltip = "{Text.Tool." + id + "}";
        }

        /// <summary>The hand: its animated model (a skinned mesh), the controller's model that shows the tool's icon, and its limb.</summary>
        private static void BuildHandModel(Transform controller, VRHand side)
        {
            var model = Net("Hand", controller, typeof(Animator), typeof(NetworkedAnimator), typeof(VRHandModel), typeof(PlayerLimb));
            var mesh = Object3D("HandMesh", model.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            mesh.material = new Material((Shader)null);
            var hand = model.GetComponent<VRHandModel>();
            Set(hand, "_controllerRenderer", Marker("ControllerModel", controller).GetComponent<MeshRenderer>());
            Set(hand, "_fingers", new Transform[0]);
            Set(hand, "_palm", model.transform);
            Set(hand, "_gripStates", new HandGripState[0]);
            var limb = model.GetComponent<PlayerLimb>();
            limb.Type = side == VRHand.Left ? LimbType.LeftHand : LimbType.RightHand;
            limb.Lods = new Renderer[] { mesh };
        }

        private static BroadcastCollider Trigger(string name, Transform parent)
        {
            var go = Object3D(name, parent, typeof(BoxCollider), typeof(BroadcastCollider));
            go.GetComponent<BoxCollider>().isTrigger = true;
            return go.GetComponent<BroadcastCollider>();
        }

        /// <summary>The arc, its trail and the gizmo at its end, casting against everything.</summary>
        private static Teleporter BuildTeleporter(Transform parent)
        {
            var go = Object3D("Arc", parent, typeof(Teleporter));
            var teleporter = go.GetComponent<Teleporter>();
            var gizmo = Object3D("Destination", go.transform, typeof(SkinnedMeshRenderer), typeof(TrailDestinationGizmo)).GetComponent<TrailDestinationGizmo>();
            gizmo.Renderer = gizmo.GetComponent<SkinnedMeshRenderer>();
            gizmo.Renderer.sharedMaterial = new Material((Shader)null);
            var trail = Marker("Trail", go.transform);
            teleporter.Trail = trail.AddComponent<TeleporterTrail>();
            teleporter.DestinationGizmo = gizmo;
            teleporter.RaycastMask = ~0;
            return teleporter;
        }

        /// <summary>The laser pointer: its beam from base to tip, the cursor at its tip, and what moves a grabbed object.</summary>
        private static LaserTool BuildLaser(Transform controller)
        {
            var go = Net("LaserTool", controller.GetComponentInChildren<ToolManager>(true).transform, typeof(LaserTool), typeof(PhysicsMover));
            var tool = Tool<LaserTool>(go, "laser", 10);
            var laser = Object3D("Laser", go.transform, typeof(Laser)).GetComponent<Laser>();
            laser.BaseJoint = Object3D("Base", laser.transform).transform;
            laser.TipJoint = Object3D("Tip", laser.transform).transform;
            laser.Mesh = Object3D("Beam", laser.BaseJoint, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            laser.Mesh.material = new Material((Shader)null);
            laser.Cursor = Object3D("Cursor", laser.TipJoint, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            tool.Laser = laser;
            tool.Mover = go.GetComponent<PhysicsMover>();
            tool.DistanceCurve = AnimationCurve.Linear(0, 0, 1, 1);
            tool.RaycastMask = ~0;
            Set(tool, "_controllerAdpater", Object3D("Adapter", go.transform));
            return tool;
        }

        /// <summary>
        /// 3D paint: the pen (its model, its tip and the ray that finds a surface to draw on), the
        /// eraser (its collider and body) and the measuring tool, the pen first.
        /// </summary>
        private static Write3DTool BuildWrite3D(VRController controller)
        {
            var go = Net("Write3DTool", controller.GetComponentInChildren<ToolManager>(true).transform);
            var pen = Net("Pen", go.transform, typeof(Pen3D)).GetComponent<Pen3D>();
            pen.PenModel = Object3D("PenModel", pen.transform, typeof(PenModel)).GetComponent<PenModel>();
            Object3D("Body", pen.PenModel.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>().material = new Material((Shader)null);
            pen.PenModel.TipJoint = Object3D("TipJoint", pen.PenModel.transform).transform;
            pen.PenTip = Object3D("Tip", pen.PenModel.transform).transform;
            pen.PenTip.localPosition = Vector3.forward * pen.PenModel.DistanceToTip;
            pen.OriginalTipPos = Object3D("OriginalTip", pen.transform).transform;
            pen.OriginalTipPos.localPosition = pen.PenTip.localPosition;
            pen.PenRaycaster = pen.transform;
            pen.DrawableLayer = ~0;
            var eraser = Net("Eraser", go.transform, typeof(BoxCollider), typeof(Eraser3D)).GetComponent<Eraser3D>();
            eraser.GetComponent<BoxCollider>().isTrigger = true;
            Set(eraser, "_collider", eraser.GetComponent<BoxCollider>());
            Set(eraser, "_renderer", Marker("Body", eraser.transform).GetComponent<MeshRenderer>());
            var measure = Net("Measure", go.transform, typeof(MeasureTool)).GetComponent<MeasureTool>();
            var tool = Tool<Write3DTool>(go.AddComponent<Write3DTool>().gameObject, "paint3d", 10);
            tool.Tools = new PaintTool3D[] { pen, eraser, measure };
            foreach (var paint in tool.Tools) paint.ActionController = controller;
            return tool;
        }

        /// <summary>The radial menu on the controller, hidden until its button is held, with the item it copies per tool.</summary>
        private static RadialMenu BuildRadialMenu(Transform controller, VRController owner)
        {
            var menu = Child("RadialMenu", controller, typeof(CanvasGroup), typeof(DisplayGroup), typeof(RadialMenu)).GetComponent<RadialMenu>();
            menu.Controller = owner;
            menu.Container = Child("Items", menu.transform).GetComponent<RectTransform>();
            menu.TooltipText = Label("Tooltip", menu.transform, "");
            var templates = Child("Templates", menu.transform);
            templates.SetActive(false);
            var item = Child("Item", templates.transform, typeof(RadialMenuItem)).GetComponent<RadialMenuItem>();
            item.PanelImage = Child("Panel", item.transform, typeof(Image)).GetComponent<Image>();
            item.IconImage = Child("Icon", item.transform, typeof(Image)).GetComponent<Image>();
            menu.ItemPrefab = item;
            return menu;
        }

        /// <summary>The user menu: a collider that the pointers treat as UI, its tabs and the panels they show.</summary>
        private static UserMenu BuildUserMenu(Transform player)
        {
            var menu = Child("UserMenu", player, typeof(Canvas), typeof(BoxCollider), typeof(UserMenu)).GetComponent<UserMenu>();
            Set(menu, "_menuCollider", menu.GetComponent<BoxCollider>());
            Set(menu, "_tabRoot", Child("Tabs", menu.transform).transform);
            Set(menu, "_contentRoot", Child("Content", menu.transform).transform);
            var templates = Child("Templates", menu.transform);
            templates.SetActive(false);
            Set(menu, "_tabPrefab", Child("Tab", templates.transform, typeof(Button), typeof(UserMenuTab), typeof(UITooltip)).GetComponent<UserMenuTab>());
            return menu;
        }

        /// <summary>
        /// The menu button's controller: the user menu's tool sits in the socket of the hand that
        /// pressed it, and is enabled there in place of its radial menu.
        /// </summary>
        private static UserMenuTool BuildMenuTool(GameObject player, Hand left, Hand right)
        {
            var references = left.Controller.GetComponent<ControllerReferences>();
            var go = Net("UserMenuTool", references.MenuSocket, typeof(UserMenuTool));
            var tool = Tool<UserMenuTool>(go, "user_menu", 1);
            Set(tool, "_controllerAdapter", Object3D("Adapter", go.transform));
            var controller = player.GetComponent<UserMenuController>();
            controller.MenuTool = tool;
            controller.LeftReferences = references;
            controller.RightReferences = right.Controller.GetComponent<ControllerReferences>();
            return tool;
        }

        /// <summary>The Input System's actions that the input source reads per hand: a map per side with an action per control.</summary>
        private static InputActionAsset InputAsset()
        {
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            var names = Enum.GetNames(typeof(ButtonId)).Select(n => n + "Button")
                .Concat(Enum.GetNames(typeof(SingleAxisId)).Concat(Enum.GetNames(typeof(VectorAxisId))).Select(n => n + "Axis"))
                .Concat(Enum.GetNames(typeof(Vector3Id)).Concat(Enum.GetNames(typeof(QuaternionId))).Select(n => n + "Pose"));
            foreach (var side in Enum.GetNames(typeof(VRHand)))
            {
                var map = asset.AddActionMap(side);
                foreach (var name in names) map.AddAction(name);
            }

            return asset;
        }

        /// <summary>A networked part: an object with its own view.</summary>
        private static GameObject Net(string name, Transform parent, params Type[] components)
        {
            return Object3D(name, parent, new[] { typeof(PhotonView) }.Concat(components).ToArray());
        }
    }
}
