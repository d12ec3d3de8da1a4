/*
 * Covers networked state, VR pointing, the shared screen and recorded controllers in the
 * License-scene fixture. Carry does between two views what a room does between clients: it
 * serializes one PhotonView to bytes and deserializes them into another. CreatePart builds
 * networked parts, CreatePointer a right controller with hand model and UI pointer, CreateUI
 * world-space selectables 3 cm ahead, and CreateMeeting the Presentation scene with a loaded
 * project. Frames advance only through StandInEngine.Step and Run, and input values are set
 * through StandInInput, so each assertion follows a known number of frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using agora_gaming_rtc;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// Networked sessions and VR (BaseVR): state replicated through the views' streams, a VR pointer
    /// on the UI, the shared screen's media, and recorded controllers.
    /// </summary>
    public class ReplicationTests : LicenseSceneTest
    {
        /// <summary>
        /// The animator parameter is set and read by this hash on both copies.
        /// </summary>
        private static readonly int Opening = Animator.StringToHash("Opening");

        /// <summary>A part with a networked transform, animator and procedure task; the copy's view belongs to another player.</summary>
        private static GameObject CreatePart(Player owner)
        {
            var go = new GameObject("Part");
            go.SetActive(false);
            go.AddComponent<PhotonView>().Owner = owner;
            go.AddComponent<NetworkedTransform>();
            go.AddComponent<Animator>();
            go.AddComponent<NetworkedAnimator>();
            var task = go.AddComponent<ProcedureTask>();
            task.Transitions = new List<StateMachineTransition>();
            task.DefaultTransitionConditions = new List<ConditionChecker>();
            go.SetActive(true);
            return go;
        }

        /// <summary>What the room does between two clients: the owner's view writes a stream that the copy reads.</summary>
        private static void Carry(GameObject from, GameObject to)
        {
            var view = from.GetComponent<PhotonView>();
            // A writing stream; its bytes are read back into a new reading stream for the
            // receiving view.
            var stream = new PhotonStream(true, null);
            view.SerializeView(stream, new PhotonMessageInfo(PhotonNetwork.LocalPlayer, PhotonNetwork.Time, view));
            // The message info names the sending view's owner as the sender.
            to.GetComponent<PhotonView>().DeserializeView(new PhotonStream(false, stream.ToArray()), new PhotonMessageInfo(view.Owner, PhotonNetwork.Time, view));
        }

        [Fact]
        public void TheOwnersTransformAnimatorAndSyncedValuesReachACopyThroughTheStream()
        {
            NetworkingTests.EnterOfflineRoom();
            var owner = CreatePart(PhotonNetwork.LocalPlayer);
            // Player 2 is not the local player, so the copy's view belongs to someone else and
            // reads the stream.
            var copy = CreatePart(new Player(2, false));
            StandInEngine.Run(2);
            owner.transform.localPosition = new Vector3(1, 2, 3);
            owner.transform.localRotation = Quaternion.Euler(0, 90, 0);
            owner.GetComponent<NetworkedAnimator>().SetFloat(Opening, 0.7f);
            // Marks the task complete with transition 1; Forget drops the returned UniTask without
            // waiting.
            owner.GetComponent<ProcedureTask>().MarkAsComplete(1).Forget();

            Carry(owner, copy);
            StandInEngine.Step();

            Assert.Equal(new Vector3(1, 2, 3), copy.transform.localPosition);
            // The angle is compared to 3 decimal places, since the rotation comes back as floats.
            Assert.Equal(90f, copy.transform.localEulerAngles.y, 3);
            Assert.Equal(0.7f, copy.GetComponent<Animator>().GetFloat(Opening));
            Assert.True(copy.GetComponent<ProcedureTask>().IsComplete(out var transition));
            Assert.Equal(1, transition);

            // The owner keeps its own values; the copy follows Interpolation (0.1 s) behind, and
            // not while its sync is off (something else places it).
            Carry(copy, owner);
            // Sending the copy's stream to the owner changes nothing: the owner stays at (1, 2,
            // 3).
            Assert.Equal(new Vector3(1, 2, 3), owner.transform.localPosition);
            owner.transform.localPosition = new Vector3(3, 2, 3);
            StandInEngine.Run(6);
            Carry(owner, copy);
            StandInEngine.Run(3);
            // Three frames after the new position arrives, x has moved only part of the way from 1
            // to 3; six frames later it is at 3.
            Assert.InRange(copy.transform.localPosition.x, 1.5f, 2.5f);
            StandInEngine.Run(6);
            Assert.Equal(3f, copy.transform.localPosition.x, 3);
            // With sync off the copy is placed at zero and stays there through 12 frames, although
            // the owner is at x = 3.
            copy.GetComponent<NetworkedTransform>().DisableSync();
            copy.transform.localPosition = Vector3.zero;
            Carry(owner, copy);
            StandInEngine.Run(12);
            Assert.Equal(Vector3.zero, copy.transform.localPosition);
        }

        /// <summary>A right controller whose trigger the test pulls, its hand model, and the UI pointer on it.</summary>
        private static (VRController controller, UIPointer pointer) CreatePointer()
        {
            var controllerGo = new GameObject("Controller");
            controllerGo.SetActive(false);
            // The tests move the controller by moving this Rig parent.
            controllerGo.transform.SetParent(new GameObject("Rig").transform, false);
            var source = controllerGo.AddComponent<InputSystemSource>();
            source.Hand = VRHand.Right;
            // The input asset is the one VRInputTests builds, so StandInInput actions reach this
            // right-hand source.
            SetField(source, "_inputAsset", VRInputTests.Asset());
            var controller = controllerGo.AddComponent<VRController>();
            var model = new GameObject("Model");
            model.transform.SetParent(controllerGo.transform, false);
            var mesh = new GameObject("HandMesh");
            mesh.transform.SetParent(model.transform, false);
            // The renderers get materials built from a null shader.
            mesh.AddComponent<SkinnedMeshRenderer>().material = new Material((Shader)null);
            model.AddComponent<NetworkedAnimator>();
            var handModel = model.AddComponent<VRHandModel>();
            var controllerMesh = new GameObject("ControllerMesh").AddComponent<MeshRenderer>();
            controllerMesh.material = new Material((Shader)null);
            SetField(handModel, "_controllerRenderer", controllerMesh);
            var pointerGo = new GameObject("UIPointer");
            pointerGo.transform.SetParent(controllerGo.transform, false);
            var pointer = pointerGo.AddComponent<UIPointer>();
            // The pointer's private controller field is set by reflection.
            SetField(pointer, "_controller", controller);
            controllerGo.SetActive(true);
            return (controller, pointer);
        }

        /// <summary>A UI element of a world-space canvas (a millimetre a unit), 3 cm in front of the controller.</summary>
        private static T CreateUI<T>(Vector2 size) where T : Selectable
        {
            // With scale 0.001, 100 units are 10 cm, so the button is a 10 cm square and the
            // slider 10 cm by 2 cm, centred 3 cm ahead on z.
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.transform.position = new Vector3(0, 0, 0.03f);
            go.transform.localScale = Vector3.one * 0.001f;
            ((RectTransform)go.transform).sizeDelta = size;
            // The Image gives the selectable a graphic for the pointer to hit.
            go.AddComponent<Image>();
            return go.AddComponent<T>();
        }

        [Fact]
        public void AVrPointerPokingAButtonClicksItAndDraggingASliderMovesIt()
        {
            NetworkingTests.EnterOfflineRoom();
            var module = new GameObject("EventSystem").AddComponent<VRInputModule>();
            var (controller, pointer) = CreatePointer();
            var button = CreateUI<Button>(new Vector2(100, 100));
            var clicks = 0;
            button.onClick.AddListener(() => clicks++);
            // The trigger is held fully pressed for the whole test.
            StandInInput.SetAction("Right/TriggerAxis", 1f);
            StandInEngine.Run(2);

            // The pointer is told of the hit: the hand rests on the button, which is pressed, not clicked.
            Assert.Same(pointer, module.Pointer);
            // While the hand rests on the button, the hand model is moved under a HandLocator.
            Assert.Equal("HandLocator", controller.HandModel.transform.parent.name);
            Assert.Equal(0, clicks);
            // Moving the rig 10 cm back takes the pointer off the button; that frame gives the one
            // click and puts the hand back under the controller.
            controller.transform.parent.position = new Vector3(0, 0, -0.1f);
            StandInEngine.Step();
            Assert.Equal(1, clicks);
            Assert.Same(controller.transform, controller.HandModel.transform.parent);


            // The button is hidden, so the pointer can hit only the slider.
            button.gameObject.SetActive(false);
            var slider = CreateUI<Slider>(new Vector2(100, 20));
            slider.gameObject.AddComponent<SliderMove>();
            slider.value = 0.5f;
            // The rig returns to the origin, so the pointer is on the slider, whose value is 0.5.
            controller.transform.parent.position = Vector3.zero;
            StandInEngine.Step();
            // Worked values: 1.5 cm to the right gives 0.6, and 3 cm gives 0.7.
            controller.transform.parent.position = new Vector3(0.015f, 0, 0);
            StandInEngine.Step();
            Assert.Equal(0.6f, slider.value, 4);
            controller.transform.parent.position = new Vector3(0.03f, 0, 0);
            StandInEngine.Step();
            Assert.Equal(0.7f, slider.value, 4);
            // A move across the slider is not its own: it is left to navigation.
            controller.transform.parent.position = new Vector3(0.03f, -0.005f, 0);
            StandInEngine.Step();
            Assert.Equal(0.7f, slider.value, 4);
            // Still 5 mm below, moving left along the slider to 1 cm brings the value back to 0.6.
            controller.transform.parent.position = new Vector3(0.01f, -0.005f, 0);
            StandInEngine.Step();
            Assert.Equal(0.6f, slider.value, 4);
        }

        /// <summary>
        /// The Presentation scene's shared screen and meeting controller, installed by its installers,
        /// with a project loaded offline and the local player spawned in it.
        /// </summary>
        private (MeetingController meeting, CanvasScreen screen, PlayerController player) CreateMeeting()
        {
            // The License scene starts, then the presentation loader opens a project written by
            // SceneTests.WriteProject, offline and with the false flag.
            StartScene();
            var loader = ProjectContext.Instance.Container.Resolve<PresentationLoader>();
            loader.LoadProject(new XRProjBase.PhysicalXRFileProject(SceneTests.WriteProject(DataPath, "plant", "Plant")), JoinPresentationOptions.Offline, false);
            // Pumps for up to 30 frames until the local player is spawned, then runs 2 more so the
            // scene settles.
            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            StandInEngine.Run(2);
            return (Object.FindObjectOfType<MeetingController>(), Object.FindObjectOfType<CanvasScreen>(), PlayerController.Owner);
        }

        [Fact]
        public void ProjectingAUsersCameraShowsItOnTheSharedScreen()
        {
            var (meeting, screen, player) = CreateMeeting();

            // Projecting with true shows the user's camera on the screen; false hides the screen
            // again.
            meeting.ProjectUserCamera(player, true);

            // With no call the local user is uid 0; the stand-in has no camera, so the picture is blank.
            Assert.True(screen.IsVisible);
            Assert.Equal(("UserCamera", "0"), (screen.CurrentMediaSource, screen.CurrentMediaId));
            var playback = Assert.IsType<UserCameraMediaPlayback>(screen.Player.CurrentPlayback);
            var surface = playback.GetComponent<VideoSurface>();
            Assert.True(surface.Enabled);
            // The video surface is enabled for uid 0, the local user.
            Assert.Equal(0u, surface.Uid);
            meeting.ProjectUserCamera(player, false);
            Assert.False(screen.IsVisible);
        }

        [Fact]
        public void TheSharedScreenShownToAPlayerLookingDownStandsItsDistanceAheadEvenStraightDownOverADesk()
        {
            var (_, screen, player) = CreateMeeting();
            var eye = player.EyeTransform;
            // What the screen must not overlap is on the project's Interactable layer (unnamed in the stand-in).
            SetField(screen, "_collisionLayer", (LayerMask)(1 << 8));

            // 3 m ahead, less the overlap test's last 10 cm step back.
            eye.rotation = Quaternion.Euler(60, 0, 0);
            // Worked value: the eye is pitched 60° down and the screen ends 2.9 m from it.
            screen.Show();
            Assert.Equal(2.9f, Vector3.Distance(eye.position, screen.transform.position), 3);

            // Straight down over a desk in reach it stands ahead too; Show runs aside so that a hang fails.
            var desk = new GameObject("Desk") { layer = 8 };
            // A box collider on layer 8, 0.6 m below the eye, lies in the screen's collision
            // layer.
            desk.AddComponent<BoxCollider>();
            desk.transform.position = eye.position + Vector3.down * 0.6f;
            eye.rotation = Quaternion.Euler(90, 0, 0);
            var showing = System.Threading.Tasks.Task.Run(screen.Show);
            // Wait returns false after ten seconds, which fails the test if Show never returns.
            Assert.True(showing.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(2.9f, Vector3.Distance(eye.position, screen.transform.position), 3);
        }

        [Fact]
        public void PlayingAMissingMediaIdLeavesTheScreenAndItsIdAsTheyWere()
        {
            var (meeting, screen, player) = CreateMeeting();
            meeting.ProjectUserCamera(player, true);
            var playback = screen.Player.CurrentPlayback;

            // "404" is an id that does not exist; the screen keeps the current id "0", the same
            // playback and media UID 0.
            screen.PlayMedia("UserCamera", "404");

            Assert.Equal("0", screen.CurrentMediaId);
            Assert.Same(playback, screen.Player.CurrentPlayback);
            Assert.Equal(0u, ((UserCameraMedia)playback.Media).UserUID);
        }

        [Fact]
        public void TheStreamingAssetsSourceImportsTheFolderFilesItCanImport()
        {
            // A uniquely named folder inside streaming assets; it is deleted in the finally block
            // even when an assertion fails.
            var folder = Path.Combine(Application.streamingAssetsPath, "test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var image = new Texture2D(2, 2);
                File.WriteAllBytes(Path.Combine(folder, "photo.png"), image.EncodeToPNG());
                // An upper-case .JPG extension must still be imported, while the .txt file is not.
                File.WriteAllBytes(Path.Combine(folder, "scan.JPG"), image.EncodeToJPG());
                File.WriteAllText(Path.Combine(folder, "notes.txt"), "not media");

                var source = Create<StreamingAssetsMediaSource>("Media", s => s.Folder = Path.GetFileName(folder));

                // The files are read on the thread pool, one after the other, so frames run until they are in.
                var deadline = DateTime.UtcNow.AddSeconds(20);
                while (source.MediaMap.Count < 2 && DateTime.UtcNow < deadline) StandInEngine.Step();
                // Ten more frames after the two images arrive, so a wrongly imported third file
                // would appear before the check.
                StandInEngine.Run(10);
                var images = source.MediaMap.Values.Select(m => Assert.IsType<ImageAsset>(m).Target.name);
                // The names are sorted before comparison, since the import order is not fixed.
                Assert.Equal(new[] { "photo.png", "scan.JPG" }, images.OrderBy(n => n));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ARecordedControllerClipReplaysItsGripFrameByFrame()
        {
            var go = new GameObject("Controller");
            go.SetActive(false);
            go.transform.SetParent(new GameObject("Rig").transform, false);
            var input = go.AddComponent<InputSystemSource>();
            input.Hand = VRHand.Right;
            SetField(input, "_inputAsset", VRInputTests.Asset());
            go.AddComponent<VRController>();
            var recorder = go.AddComponent<ViveControllerRecorder>();
            go.SetActive(true);
            // The recorder writes into a clip created in memory.
            recorder.ClipAsset = ScriptableObject.CreateInstance<ViveControllerClip>();
            recorder.StartRecording();
            foreach (var grip in new[] { 0.2f, 0.5f, 0.9f })
            {
                StandInInput.SetAction("Right/GripAxis", grip);
                StandInEngine.Step();
                // Each grip value is set, one frame runs, and then the recorder takes its frame:
                // three frames for 0.2, 0.5 and 0.9.
                recorder.UpdateFrame();
            }
            recorder.StopRecording();

            var replay = new GameObject("Replay").AddComponent<RecordedControllerSource>();
            replay.SetClip(recorder.ClipAsset);
            replay.Play();
            var grips = new List<float>();
            // Each grip is read before UpdateFrame, so the first read gives the clip's first
            // frame.
            for (var i = 0; i < 3; i++)
            {
                grips.Add(replay.GetSingleAxis(SingleAxisId.Grip));
                replay.UpdateFrame();
            }
            // The replayed grips must match the recorded values exactly and in order.
            Assert.Equal(new[] { 0.2f, 0.5f, 0.9f }, grips);
        }
    }
}
