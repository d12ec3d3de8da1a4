using System;
using System.Linq;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static ELNERA.Host.LicenseScene;
using static ELNERA.Host.PlayerMenus;
using static ELNERA.Host.Prefabs;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the VR player prefab (BaseVR): the rig whose eye is the headset's camera, with
    /// its head, voice and fader, the user menu and the input module that the pointers drive, and two
    /// controllers, each with its hand, its UI pointer, its tool manager and tools, and its radial
    /// tools menu. The tools are the monitor player's (host/PlayerMenus.cs): on each hand the hand
    /// itself and the teleporter, on the right the laser, 3D paint and the snapshot camera, on the
    /// left the user menu's tool. Its own context (BasePlayerInstaller) gives the player its eye and
    /// head; its input setup gives the controllers their input, the Input System's actions when no
    /// OpenVR loader runs (none does here), which read at rest. No layout, no art.
    /// </summary>
    public static class VRPlayerPrefab
    {
        public static GameObject Build(Transform parent)
        {
            var player = Object3D("VRPlayer", parent, typeof(VRPlayer), typeof(VRPlayerNetworkSetup), typeof(PlayerPropsManager), typeof(UserMenuController), typeof(RemoteToolEnabler));
            var vr = player.GetComponent<VRPlayer>();
            var eye = Object3D("Eye", player.transform, typeof(Camera), typeof(VRInputModule));
            eye.tag = "MainCamera";
            var head = Head(player.transform, typeof(PlayerLimb));
            head.GetComponent<PlayerLimb>().Type = LimbType.Head;
            Object3D("Voice", player.transform, typeof(XRVoicePlayer));
            Set(vr, "_fader", Child("Fader", eye.transform, typeof(Image), typeof(ScreenFader)).GetComponent<ScreenFader>());
            vr.UserMenu = BuildUserMenu(Child("Menu", player.transform, typeof(Canvas)).transform);
            var left = BuildController(player.transform, VRHand.Left);
            var right = BuildController(player.transform, VRHand.Right);
            vr.LeftController = left.Controller;
            vr.RightController = right.Controller;
            vr.TeleporterL = left.Manager.GetComponentInChildren<Teleporter>(true);
            vr.TeleporterR = right.Manager.GetComponentInChildren<Teleporter>(true);

            // The tools that a meeting's host switches for this player (MeetingControlPanel).
            var remote = player.GetComponent<RemoteToolEnabler>();
            remote.LeftManager = left.Manager;
            remote.RightManager = right.Manager;
            remote.RightTeleporterTool = right.Manager.GetComponentInChildren<TeleporterTool>(true);
            BuildLaser(remote.LaserTool = Tool<LaserTool>(right, "laser", 10, typeof(Laser), typeof(PhysicsMover)));
            BuildPaint(remote.Write3DTool = Tool<Write3DTool>(right, "paint3d", 10), right.Controller);
            BuildSnapshot(remote.SnapshotTool = Tool<SnapshotTool>(right, "snapshot", 10));
            // The menu button enables the user menu's tool on the hand that pressed it, in place of its radial menu.
            remote.MenuTool = Tool<UserMenuTool>(left, "user_menu", 1);
            remote.MenuTool.Menu = vr.UserMenu;
            Set(remote.MenuTool, "_controllerAdapter", Object3D("Adapter", remote.MenuTool.transform));
            var menu = player.GetComponent<UserMenuController>();
            menu.MenuTool = remote.MenuTool;
            menu.LeftReferences = left.Controller.GetComponent<ControllerReferences>();
            menu.RightReferences = right.Controller.GetComponent<ControllerReferences>();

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
        /// A controller: its hand model (with the controller's model that shows the tool's icon), its
        /// UI pointer, its radial menu, and its tools under their manager: the hand, enabled while
        /// touching an interactable, and the teleporter, picked in the radial menu.
        /// </summary>
        private static Hand BuildController(Transform player, VRHand side)
        {
            var controller = Object3D(side + "Controller", player, typeof(VRController), typeof(ControllerReferences));
            controller.GetComponent<ControllerReferences>().MenuSocket = Object3D("MenuSocket", controller.transform).transform;
            var model = Object3D("Hand", controller.transform, typeof(NetworkedAnimator), typeof(VRHandModel), typeof(PlayerLimb));
            var limb = model.GetComponent<PlayerLimb>();
            limb.Type = side == VRHand.Left ? LimbType.LeftHand : LimbType.RightHand;
            limb.Lods = new Renderer[] { Renderer<SkinnedMeshRenderer>("Mesh", model.transform) };
            Set(model.GetComponent<VRHandModel>(), "_controllerRenderer", Renderer<MeshRenderer>("ControllerMesh", controller.transform));
            var hand = new Hand { Controller = controller.GetComponent<VRController>() };
            var pointer = Object3D("UIPointer", controller.transform, typeof(UIPointer)).GetComponent<UIPointer>();
            Set(pointer, "_controller", hand.Controller);
            Set(pointer, "_menu", player.GetComponentInChildren<UserMenu>(true));

            hand.Manager = Object3D("Tools", controller.transform, typeof(ToolManager), typeof(VRHandClipController)).GetComponent<ToolManager>();
            var radial = Child("RadialMenu", controller.transform, typeof(CanvasGroup), typeof(DisplayGroup), typeof(RadialMenu)).GetComponent<RadialMenu>();
            radial.Controller = hand.Controller;
            radial.Container = Child("Items", radial.transform).GetComponent<RectTransform>();
            radial.TooltipText = Label("Tooltip", radial.transform, "");
            var templates = Child("Templates", radial.transform);
            templates.SetActive(false);
            radial.ItemPrefab = Child("Item", templates.transform, typeof(RadialMenuItem)).GetComponent<RadialMenuItem>();
            radial.ItemPrefab.PanelImage = Child("Panel", radial.ItemPrefab.transform, typeof(Image)).GetComponent<Image>();
            radial.ItemPrefab.IconImage = Child("Icon", radial.ItemPrefab.transform, typeof(Image)).GetComponent<Image>();
            hand.Menu = radial.gameObject.AddComponent<ToolsRadialMenu>();
            hand.Menu._menu = radial;
            Set(hand.Menu, "_manager", hand.Manager);

            // The hand takes over from the other tools while it is near something it can grab.
            var interaction = Tool<InteractionHandTool>(hand, "hand", 0).GetComponent<InteractionHand>();
            Set(interaction, "_handSide", side == VRHand.Left ? HandSide.Left : HandSide.Right);
            Set(interaction, "_priorityCollider", Trigger("Priority", interaction.transform));
            var touch = Enabler<TriggerEventToolEnabler>(hand, interaction.GetComponent<Tool>());
            touch.Tag = Tags.Interactable;
            Set(interaction, "_proximityCollider", touch.Trigger = Trigger("Proximity", interaction.transform));
            BuildTeleporter(Tool<TeleporterTool>(hand, "teleporter", 10, typeof(Teleporter)));
            return hand;
        }

        /// <summary>A tool of the hand; one of the radial menu's (priority 10, one at a time) is named there by its term.</summary>
        private static T Tool<T>(Hand hand, string id, uint priority, params Type[] components) where T : Tool
        {
            var tool = Object3D(typeof(T).Name, hand.Manager.transform, components.Append(typeof(T)).ToArray()).GetComponent<T>();
            tool.Id = id;
            tool.Priority = priority;
            if (priority != 10) return tool;
            var enabler = Enabler<RadialMenuToolEnabler>(hand, tool);
            enabler.Menu = hand.Menu;
            enabler.Tooltip = "{Text.Tool." + id + "}";
            return tool;
        }

        private static T Enabler<T>(Hand hand, Tool tool) where T : ToolEnabler
        {
            var enabler = tool.gameObject.AddComponent<T>();
            enabler.Manager = hand.Manager;
            enabler.Tool = tool;
            return enabler;
        }

        private static BroadcastCollider Trigger(string name, Transform parent)
        {
            var go = Object3D(name, parent, typeof(BoxCollider), typeof(BroadcastCollider));
            go.GetComponent<BoxCollider>().isTrigger = true;
            return go.GetComponent<BroadcastCollider>();
        }
    }
}
