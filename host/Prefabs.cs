using System;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.Utilities;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Photon.Pun;
using UnityEngine;
using Zenject;
using static ELNERA.Host.LicenseScene;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the project's prefab assets that the scenes and the application reference:
    /// each an inactive object with its components and the references its code reads, kept apart
    /// from every scene (no layout, no art).
    /// </summary>
    public sealed class Prefabs
    {
        public PresentationLoader PresentationLoader;
        public LibraryManager LibraryManager;
        public GameObject ScreenPlayer;
        public GameObject VRPlayer;

        /// <summary>Made once, with the application.</summary>
        public static Prefabs Build()
        {
            var root = new GameObject("[Prefabs]");
            root.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(root);
            var prefabs = new Prefabs
            {
                PresentationLoader = Object3D("PresentationLoader", root.transform, typeof(PresentationLoader)).GetComponent<PresentationLoader>(),
                LibraryManager = Object3D("LibraryManager", root.transform, typeof(LibraryManager)).GetComponent<LibraryManager>(),
                ScreenPlayer = BuildScreenPlayer(root.transform),
                VRPlayer = VRPlayerPrefab.Build(root.transform),
            };
            prefabs.LibraryManager.Objects = new LibraryObject[]
            {
                Library<CutPlane>(root.transform, typeof(PlanesClipArea)),
                BuildHotspot(root.transform),
                Library<TriggerObject>(root.transform),
                Library<Desk>(root.transform),
                LibraryPrefabs.Dummy(Library<Dummy>(root.transform)),
                Library<AnimationPlayerTool>(root.transform),
                Library<PolygonModel>(root.transform),
                Library<QrCodeLibObject>(root.transform),
                LibraryPrefabs.LiveImage(Library<LiveImageObject>(root.transform)),
                LibraryPrefabs.Historian(Library<HistorianDataDisplayObject>(root.transform)),
                LibraryPrefabs.MediaPlane(Library<MediaPlaneObject>(root.transform)),
                Library<XRSpline>(root.transform),
            };
            return prefabs;
        }

        /// <summary>
        /// A library object: its component, what it requires, and its serialization. It is kept
        /// switched off, so that neither it nor the library's template of it ever runs.
        /// </summary>
        private static T Library<T>(Transform parent, params Type[] extra) where T : LibraryObject
        {
            var go = Object3D(typeof(T).Name, parent, extra);
            go.SetActive(false);
            go.AddComponent<UnityPrefabSerialization>();
            return go.AddComponent<T>();
        }

        /// <summary>The hotspot's pose is a teleport point, where a presentation spawns its player.</summary>
        private static Hotspot BuildHotspot(Transform parent)
        {
            var hotspot = Library<Hotspot>(parent);
            var teleport = Object3D("TeleportPoint", hotspot.transform, typeof(TeleportPoint)).GetComponent<TeleportPoint>();
            Set(teleport, "_arrowPointer", Marker("Arrow", teleport.transform));
            Set(teleport, "_groundMarker", Marker("Ground", teleport.transform));
            return hotspot;
        }

        internal static GameObject Marker(string name, Transform parent)
        {
            var marker = Object3D(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
            marker.GetComponent<MeshRenderer>().material = new Material((Shader)null);
            return marker;
        }

        /// <summary>
        /// The monitor player: its eye is the navigation camera with the desktop's mouse and keyboard
        /// navigation, and its voice in the call; its own
        /// context (BasePlayerInstaller) gives the player its eye, head and voice.
        /// </summary>
        private static GameObject BuildScreenPlayer(Transform parent)
        {
            var player = Object3D("ScreenPlayer", parent, typeof(PhotonView), typeof(ScreenPlayer));
            var eye = Object3D("Eye", player.transform, typeof(Camera), typeof(NavigationCamera), typeof(XRProj.MonitorCameraInput));
            eye.tag = "MainCamera";
            var head = Head(player.transform);
            Object3D("Voice", player.transform, typeof(XRVoicePlayer));
            PlayerMenus.Build(player.transform, eye.transform);
            var installer = player.AddComponent<BasePlayerInstaller>();
            Set(installer, "_eye", eye.GetComponent<Camera>());
            Set(installer, "_head", head.GetComponent<PlayerHead>());
            player.AddComponent<GameObjectContext>().Installers = new MonoInstaller[] { installer };
            return player;
        }

        /// <summary>A player's head: its name and the container of its user camera's video, shown while the camera is on.</summary>
        internal static GameObject Head(Transform player, params Type[] components)
        {
            var head = Object3D("Head", player, components.Prepend(typeof(PlayerHead)).ToArray()).GetComponent<PlayerHead>();
            head.NameText = Object3D("Name", head.transform, typeof(TMPro.TextMeshPro)).GetComponent<TMPro.TextMeshPro>();
            head.VideoOutputContainer = Object3D("Video", head.transform, typeof(agora_gaming_rtc.VideoSurface));
            head.VideoOutputContainer.SetActive(false);
            return head.gameObject;
        }

        internal static GameObject Object3D(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }
    }
}
