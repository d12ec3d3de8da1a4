/*
 * Checks the transform, visibility and UV track processors, either by evaluating single tracks
 * through the processor service or by seeking the scene's AnimationPlayer, then reading the target
 * back. Door and Opening build a shared fixture: an AxisTransform at (1, 0, 0) and a two-second
 * clip to (5, 0, 0), turned 90° about Y. The last test serializes a scene holding such an
 * animation, packs it into a project zip in Load, loads it with the project loader service and
 * plays the copy. That checks the stored key data and targets from end to end. Dispose clears the
 * asset database before the base teardown.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Ionic.Zip;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using XRProj.Project;
using Zenject;

namespace ELNERA.Tests
{
    /// <summary>
    /// The transform, visibility and UV tracks: their processors set the target as the clip says
    /// and the player puts it back, and a project file keeps them.
    /// </summary>
    public class TrackTests : LicenseSceneTest
    {
        private readonly AnimationPlayer _player;
        private readonly IAnimationProcessorService _service;

        public TrackTests()
        {
            OpenScene(XRAppScene.Presentation);
            _player = SceneContainer.Resolve<AnimationPlayer>();
            _service = SceneContainer.Resolve<IAnimationProcessorService>();
        }

        private static AxisTransform Door(Transform parent = null)
        {
            var door = XRNode.New<XRObject>("Door");
            // With worldPositionStays false the door keeps its local values; a null parent leaves
            // it at the root.
            door.transform.SetParent(parent, false);
            var axis = door.gameObject.AddComponent<AxisTransform>();
            axis.LocalPosition = new Vector3(1, 0, 0);
            return axis;
        }

        /// <summary>
        /// A clip of two seconds from the door's pose to (5, 0, 0), turned 90° about Y.
        /// </summary>
        private static TransformTrack Opening(XRAnimation animation, AxisTransform door)
        {
            var track = animation.Add<TransformTrack>();
            track.Target = door;
            // The new clip's second key holds the end pose; its first key takes the door's pose
            // when the clip is added, as the test below asserts.
            var end = track.AddClip(0f, 2f).Keys[1].Data;
            end.Position = new Vector3(5, 0, 0);
            end.Rotation = new Vector3(0, 90, 0);
            return track;
        }

        /// <summary>
        /// Within 0.001 by distance, because interpolated positions are not exact.
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual) =>
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");

        [Fact]
        public void ATransformTrackMovesItsTargetBetweenTwoKeysEasedAsTheLaterKeySaysAndStopPutsItBack()
        {
            var door = Door();
            var animation = XRAnimation.Create("Open");
            var track = Opening(animation, door);
            // A 4-second highlight clip makes the animation outlast the 2-second transform clip,
            // so seeking to 3 stays inside the animation.
            animation.Add<HighlightTrack>().AddClip(0f, 4f);
            var clip = track.Clips.OfType<TransformClip>().Single();
            Assert.Equal(new[] { 0f, 1f }, clip.Keys.Select(k => k.NormalizedTime));
            Assert.Equal(new Vector3(1, 0, 0), clip.Keys[0].Data.Position);

            _player.Open(animation);
            _player.Seek(1f);
            // At 1 s of a 2 s clip the move is linear and halfway: x = 1 + 0.5 * 4 = 3, and the
            // turn is 45°.
            AssertNear(new Vector3(3, 0, 0), door.LocalPosition);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 45, 0), door.LocalRotation) < 0.01f);

            clip.Keys[1].Data.EaseIn = true;
            _player.Seek(1f);
            // With ease in on the later key, the same time gives a quarter of the way, 0.5² =
            // 0.25, so x = 1 + 0.25 * 4 = 2.
            AssertNear(new Vector3(2, 0, 0), door.LocalPosition);

            _player.Seek(3f);
            AssertNear(new Vector3(5, 0, 0), door.LocalPosition); // after the clip the last key holds

            _player.Stop();
            StandInEngine.Step(); // the scene's procedure document lets the stop go in the next frame
            AssertNear(new Vector3(1, 0, 0), door.LocalPosition);
            // Stop also puts the rotation back to identity.
            Assert.Equal(Quaternion.identity, door.LocalRotation);
        }

        [Fact]
        public void AVisibilityClipHidesItsObjectFromItsStartAndItIsShownAgainOnResetOrStop()
        {
            var valve = XRNode.New<XRObject>("Valve");
            var track = TimelineTrack.Create<VisibilityTrack>();
            track.Target = valve;
            // Hides the valve from 1 to 2.
            var clip = track.AddClip(1f, 1f);

            _service.Evaluate(track, 0.5f, new PlayerState(true));
            Assert.True(valve.IsActive);
            _service.Evaluate(track, 1.5f, new PlayerState(true));
            Assert.False(valve.IsActive);
            _service.Evaluate(track, 3f, new PlayerState(true));
            Assert.False(valve.IsActive); // kept after the clip by default

            clip.PostExtrapolate = LayerClipExtrapolation.Reset;
            _service.Evaluate(track, 3f, new PlayerState(true));
            Assert.True(valve.IsActive);

            _service.Evaluate(track, 1.5f, new PlayerState(true));
            // Reset after a time inside the clip shows the valve again.
            _service.Reset(track);
            Assert.True(valve.IsActive);
        }

        [Fact]
        public void AUVClipScrollsTheTextureOffsetAndLoopsAfterItsEnd()
        {
            var belt = XRNode.New<XRObject>("Belt");
            belt.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            var renderer = belt.gameObject.AddComponent<XRRenderer>();
            var track = TimelineTrack.Create<UVTrack>();
            track.Target = renderer;
            var clip = track.AddClip(0f, 2f);
            clip.EndV = 0.5f;
            clip.PostExtrapolate = LoopMode.Loop;
            Vector2 Offset() => renderer.Materials[0].GetTextureOffset("_BaseMap");

            _service.Evaluate(track, 1f, new PlayerState(true));
            // A clip from 0 to 2 with EndV 0.5, looping. At 1 s it is halfway: V is 0.25 and U is
            // 0.5.
            Assert.Equal(new Vector2(0.5f, 0.25f), Offset());
            _service.Evaluate(track, 2.5f, new PlayerState(true));
            // 2.5 s loops back to 0.5 s, a quarter of the way, which gives half the values seen at
            // 1 s.
            Assert.Equal(new Vector2(0.25f, 0.125f), Offset());

            // Reset puts the offset back to zero.
            _service.Reset(track);
            Assert.Equal(Vector2.zero, Offset());
        }

        [Fact]
        public void AProjectFileKeepsAnAnimationOfTransformVisibilityAndUVTracksThatPlaysBack()
        {
            // The global JSON defaults are cleared and the BeforeSceneLoad initializers run again,
            // so the serializer starts from what those initializers set up.
            JsonConvert.DefaultSettings = null;
            RuntimeInitializeOnLoadMethodAttribute.InvokeAll(RuntimeInitializeLoadType.BeforeSceneLoad);
            var scene = XRNode.New<XRScene>("Plant");
            var door = Door(scene.transform);
            var animation = XRAnimation.Create("Open");
            animation.transform.SetParent(scene.transform, false);
            var opening = Opening(animation, door);
            ((TransformClip)opening.Clips[0]).Keys[1].Data.EaseOut = true;
            var hiding = animation.Add<VisibilityTrack>();
            hiding.Target = door.GetComponent<XRObject>();
            hiding.AddClip(1f, 1f);
            var scrolling = animation.Add<UVTrack>();
            scrolling.Target = door.gameObject.AddComponent<XRRenderer>();
            // A UV clip from 0 to 2, with U starting at 0.5.
            scrolling.AddClip(0f, 2f).StartU = 0.5f;

            // Serialize returns the scene as JSON; the out value is not needed.
            var loaded = Load(new Serializer().Serialize(scene.gameObject, out _));
            loaded.gameObject.SetActive(true);

            // Single requires exactly one animation and one door in the loaded scene.
            var copy = loaded.GetObjects<XRAnimation>().Single();
            var loadedDoor = loaded.GetObjects<AxisTransform>().Single();
            // A mesh comes with its model rather than the scene file.
            loadedDoor.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            var frame = copy.GetComponentInChildren<TransformTrack>().Clips.OfType<TransformClip>().Single().Keys[1];
            Assert.True(frame.Data.EaseOut);
            _player.Open(copy);
            // At 1.5 s the transform clip is 0.75 through, and the visibility clip, from 1 to 2,
            // is hiding the door.
            _player.Seek(1.5f);
            // Ease out: 1 - (1 - 0.75)² = 0.9375 of the way from 1 to 5.
            AssertNear(new Vector3(4.75f, 0, 0), loadedDoor.LocalPosition);
            Assert.False(loadedDoor.gameObject.activeSelf);
            // U starts at 0.5 and is 0.75 of the way through, so 0.5 + 0.75 * 0.5 = 0.875, given
            // an end U of 1 as in the UV test's 0.5 at halfway; V stays 0.
            Assert.Equal(new Vector2(0.875f, 0), loadedDoor.GetComponent<XRRenderer>().Materials[0].GetTextureOffset("_BaseMap"));
            _player.Stop();
            StandInEngine.Step(); // the scene's procedure document lets the stop go in the next frame
            // After stop the door is shown again and back at its first key's position.
            Assert.True(loadedDoor.gameObject.activeSelf);
            AssertNear(new Vector3(1, 0, 0), loadedDoor.LocalPosition);
        }

        /// <summary>
        /// Writes the scene into a project file as the editor saves it and loads it as the
        /// presentation does.
        /// </summary>
        private XRScene Load(string sceneJson)
        {
            // The file goes under DataPath.
            var path = Path.Combine(DataPath, "plant.xrf");
            using (var zip = new ZipFile())
            {
                // The zip holds the project meta, a preview PNG, the scene asset and the asset's
                // metadata.
                zip.AddEntry(XRFileProject.PROJ_META_ENTRY, JsonConvert.SerializeObject(new XRProjectMeta { Id = "plant", Name = "Plant", DateModified = DateTime.Now }));
                zip.AddEntry(XRFileProject.PROJ_PREVIEW_ENTRY, new Texture2D(2, 2).EncodeToPNG());
                // Stamps the scene's metadata with XRSceneImporter's current importer version.
                var meta = new AssetMetadata("plant", "Plant.xrs") { SerializedVersion = AssetUtils.GetImporterVersion(typeof(XRSceneImporter)) };
                zip.AddEntry("Assets/plant_Plant.xrs", Encoding.UTF8.GetBytes(sceneJson));
                zip.AddEntry("Assets/plant_Plant.xrs.meta", JsonConvert.SerializeObject(meta));
                zip.Save(path);
            }

            var container = new DiContainer();
            container.Bind<IXRProjectLoaderService>().To<XRProjectLoaderService>().AsSingle();
            // The loader is built in a fresh container with only its own binding, and it reads the
            // zip through PhysicalXRFileProject.
            var task = container.Resolve<IXRProjectLoaderService>().LoadAsync(new PhysicalXRFileProject(path)).AsTask();
            // Reading the project may finish on the thread pool: frames run until it is done.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Waits at most 15 seconds of wall time, stepping frames so work on the main loop can
            // go on.
            while (!task.IsCompleted && clock.Elapsed.TotalSeconds < 15)
            {
                StandInEngine.Step();
                System.Threading.Thread.Sleep(1);
            }

            // A faulted load rethrows its exception here.
            return task.GetAwaiter().GetResult();
        }

        public override void Dispose()
        {
            // XRAssetDatabase is static, so it is cleared so that loaded assets do not carry into
            // the next test.
            XRAssetDatabase.Clear();
            base.Dispose();
        }
    }
}
