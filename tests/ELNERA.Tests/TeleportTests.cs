/*
 * Checks teleporting. A Teleporter casts an arc against colliders (a floor box, a wall tagged
 * DontTeleport, a TeleportPoint) and reports the result through OnTeleport or OnTeleportToPoint. A
 * VRPlayer spawned by PhotonNetwork.Instantiate in an offline room is moved so that its eye, not
 * its root, lands on the target. PlayerPool hands Photon the prefab built by PlayerPrefab and
 * gives the player its camera, and PlayerPositionManager.TeleportAll is checked to move the local
 * player only when self is set. The engine is advanced with Step and Run between actions.
 */
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>Teleport (BaseVR): the controller's arc finds a floor or a teleport point and the VR player moves there.</summary>
    public class TeleportTests : StandInTest
    {
        /// <summary>Gives PhotonNetwork.Instantiate the player prefab, as the project's prefab pool does.</summary>
        internal sealed class PlayerPool : IPunPrefabPool
        {
            /// <summary>
            /// Cloned on each Instantiate call, whatever prefabId is asked for.
            /// </summary>
            public GameObject Prefab;

            public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
            {
                // The clone takes the spawn position and rotation passed to Instantiate.
                var copy = Object.Instantiate(Prefab, position, rotation);
                var player = copy.GetComponent<VRPlayer>();
                // Zenject's injection, before Awake.
                player.Constructor(null, copy.GetComponentInChildren<Camera>(true));
                return copy;
            }

            public void Destroy(GameObject gameObject) => Object.Destroy(gameObject);
        }

        private static Teleporter CreateTeleporter(Transform parent)
        {
            var go = new GameObject("Teleporter");
            // Kept inactive while the gizmo and trail are wired, then activated at the end.
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            var gizmoGo = new GameObject("Gizmo");
            gizmoGo.transform.SetParent(go.transform, false);
            var gizmo = gizmoGo.AddComponent<TrailDestinationGizmo>();
            // The destination gizmo's renderer is a SkinnedMeshRenderer.
            gizmo.Renderer = gizmoGo.AddComponent<SkinnedMeshRenderer>();
            gizmo.Renderer.sharedMaterial = new Material((Shader)null);
            var trail = new GameObject("Trail");
            // Created unparented and moved under the teleporter once its TeleporterTrail is added.
            trail.AddComponent<MeshRenderer>().material = new Material((Shader)null);
            var teleporter = go.AddComponent<Teleporter>();
            teleporter.DestinationGizmo = gizmo;
            teleporter.Trail = trail.AddComponent<TeleporterTrail>();
            teleporter.Trail.transform.SetParent(go.transform, false);
            // ~0 sets every bit, so the arc can hit colliders on any layer.
            teleporter.RaycastMask = ~0;
            go.SetActive(true);
            return teleporter;
        }

        private static void CreateFloor()
        {
            var floor = new GameObject("Floor");
            // A box 1 m thick centred at y = -0.5, so its top face is at y = 0, where the hit
            // point's height is expected.
            floor.transform.position = new Vector3(0, -0.5f, 0);
            floor.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
        }

        /// <summary>A VR player made the way the spawner does it, in an offline room.</summary>
        private static VRPlayer SpawnPlayer()
        {
            // An offline room lets PhotonNetwork.Instantiate run without a server connection.
            NetworkingTests.EnterOfflineRoom();
            // Photon asks this pool for the object instead of loading a prefab by name.
            PhotonNetwork.PrefabPool = new PlayerPool { Prefab = PlayerPrefab() };
            return PhotonNetwork.Instantiate("VRPlayer", Vector3.zero, Quaternion.identity).GetComponent<VRPlayer>();
        }

        /// <summary>A VR player prefab, its eye 1.6 m up and 0.2 m to the side.</summary>
        internal static GameObject PlayerPrefab()
        {
            var prefab = new GameObject("VRPlayer");
            // Inactive, so each clone starts inactive until the pool has set up its VRPlayer.
            prefab.SetActive(false);
            prefab.AddComponent<PhotonView>();
            var eye = new GameObject("Eye");
            eye.transform.SetParent(prefab.transform, false);
            // The eye sits 0.2 m to the side of the root, so moving the eye to a point differs
            // from moving the root there.
            eye.transform.localPosition = new Vector3(0.2f, 1.6f, 0);
            eye.AddComponent<Camera>();
            var fader = new GameObject("Fader");
            fader.transform.SetParent(prefab.transform, false);
            fader.AddComponent<Image>();
            var player = prefab.AddComponent<VRPlayer>();
            // _fader is private, so it is set by reflection.
            SetField(player, "_fader", fader.AddComponent<ScreenFader>());
            // Both hands get a teleporter; the first test uses the right one.
            player.TeleporterL = CreateTeleporter(prefab.transform);
            player.TeleporterR = CreateTeleporter(prefab.transform);
            return prefab;
        }

        [Fact]
        public void TheArcLandsOnTheFloorAndThePlayersEyeIsTakenThere()
        {
            CreateFloor();
            var player = SpawnPlayer();
            // One frame, after which the spawned player is PlayerController.Owner.
            StandInEngine.Step();
            Assert.Same(player, PlayerController.Owner);
            var teleporter = player.TeleporterR;
            teleporter.transform.position = new Vector3(0, 1.5f, 0);

            teleporter.Enable();
            StandInEngine.Step();
            Vector3? target = null;
            teleporter.OnTeleport += p => target = p;
            // Teleport raises OnTeleport before it returns, with the hit point, so target is set
            // right away.
            teleporter.Teleport();

            // Level, at 2 m/s from 1.5 m: the arc meets the floor about 1.1 m ahead.
            Assert.NotNull(target);
            // The hit lies on the floor's top face, to two decimal places.
            Assert.Equal(0f, target.Value.y, 2);
            Assert.InRange(target.Value.z, 1.0f, 1.2f);
            // Sixty frames for the move to finish before the eye is checked.
            StandInEngine.Run(60);
            // The rig moves so that its eye, not its root, stands over the hit point.
            Assert.Equal(target.Value.x, player.EyeTransform.position.x, 3);
            Assert.Equal(target.Value.z, player.EyeTransform.position.z, 3);
            // The root stays on the floor, y = 0, while the eye keeps its 1.6 m height.
            Assert.Equal(0f, player.transform.position.y, 3);
        }

        [Fact]
        public void ATeleportPointOnTheArcWinsOverTheFloorAndANoTeleportSurfaceIsRefused()
        {
            CreateFloor();
            // A teleporter without a player, enough to test what the arc hits.
            var teleporter = CreateTeleporter(null);
            teleporter.transform.position = new Vector3(0, 1.5f, 0);
            var wall = new GameObject("Wall");
            wall.tag = "DontTeleport";
            // A 4 m wall at z = 0.5 stands between the teleporter and the floor hit about 1.1 m
            // ahead, so the arc meets the wall first.
            wall.transform.position = new Vector3(0, 1f, 0.5f);
            wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.1f);
            teleporter.Enable();
            bool teleported = false;
            teleporter.OnTeleport += _ => teleported = true;
            StandInEngine.Step();
            teleporter.Teleport();
            // A hit on a DontTeleport surface raises no event.
            Assert.False(teleported);

            Object.Destroy(wall);
            // Unity carries out Destroy at the end of the frame, so one step is needed before the
            // wall is gone.
            StandInEngine.Step();
            var pointGo = new GameObject("Point");
            pointGo.SetActive(false);
            // The point's box spans z 0.35 to 0.85 and y 0 to 1, across the arc before it reaches
            // the floor.
            pointGo.transform.position = new Vector3(0, 0.5f, 0.6f);
            pointGo.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.5f);
            var point = pointGo.AddComponent<TeleportPoint>();
            foreach (var marker in new[] { "_arrowPointer", "_groundMarker" })
            {
                var m = new GameObject(marker);
                m.AddComponent<MeshRenderer>().material = new Material((Shader)null);
                // The marker fields are private and named like the objects, so they are set by
                // reflection.
                SetField(point, marker, m);
            }
            pointGo.SetActive(true);
            TeleportPoint reached = null;
            teleporter.OnTeleportToPoint += p => reached = p;
            StandInEngine.Step();
            teleporter.Teleport();

            // The point is reported through OnTeleportToPoint, and OnTeleport still does not fire.
            Assert.Same(point, reached);
            Assert.False(teleported);
        }
    

        [Fact]
        public void TeleportingEveryoneMovesTheLocalPlayerOnlyWhenItIncludesItself()
        {
            var player = SpawnPlayer();
            var manager = Create<PlayerPositionManager>("Positions");
            StandInEngine.Step();
            var target = new Vector3(4, 1.7f, -2);

            // Without self the call leaves the local player at the origin even after sixty frames.
            manager.TeleportAll(target, Quaternion.Euler(0, 90, 0), CameraPoseMode.PositionRotation, 1f);
            StandInEngine.Run(60);
            Assert.Equal(Vector3.zero, player.transform.position);

            manager.TeleportAll(target, Quaternion.Euler(0, 90, 0), CameraPoseMode.PositionRotation, 1f, self: true);
            StandInEngine.Run(60);
            // In PositionRotation mode the eye itself, height included, ends at the target, facing it.
            Assert.True(Vector3.Distance(target, player.EyeTransform.position) < 1e-3f);
            // The eye also faces the target rotation's 90° yaw.
            Assert.Equal(90f, player.EyeTransform.eulerAngles.y, 2);
        }
    }
}
