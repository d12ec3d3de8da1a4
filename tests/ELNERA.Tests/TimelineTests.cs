/*
 * Runs animation playback and the per-track processors without the editor UI, using the
 * Presentation scene's container. Some tests play a whole animation through the resolved
 * AnimationPlayer and step the engine until a time or state is reached. Others call the processor
 * service's Evaluate, Reset and Invert on one track at chosen times and read the target back. Cube
 * gives an object whose first material's base colour ColorOf can read, so colour tracks can be
 * checked. OpenAnimationScene is a static helper that puts the animation installer on another
 * root, for tests that need their own scene context.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using UnityEngine;
using Xunit;
using Zenject;

namespace ELNERA.Tests
{
    /// <summary>
    /// Animations: the player plays an animation's tracks, the processors enter, evaluate,
    /// extrapolate, exit, reset and invert their clips, and triggers play animations.
    /// </summary>
    public class TimelineTests : LicenseSceneTest
    {
        /// <summary>
        /// Both are resolved once per test from the scene container that the constructor opens.
        /// </summary>
        private readonly AnimationPlayer _player;
        private readonly IAnimationProcessorService _service;

        /// <summary>
        /// The Presentation scene, whose context runs the animation installer with the scene's player and pool.
        /// </summary>
        public TimelineTests()
        {
            // The scene must be open first, because both services are resolved from its container.
            OpenScene(XRAppScene.Presentation);
            _player = SceneContainer.Resolve<AnimationPlayer>();
            _service = SceneContainer.Resolve<IAnimationProcessorService>();
        }

        /// <summary>
        /// Activates the inactive root with a scene context running the animation installer (the
        /// scene's player and pool) and any further installers.
        /// </summary>
        internal static SceneContext OpenAnimationScene(GameObject root, AnimationPlayer player, params MonoInstaller[] more)
        {
            // The installer's private _player and _pool fields are set by reflection before the
            // context is added.
            var installer = root.AddComponent<AnimationPlayerInstaller>();
            SetField(installer, "_player", player);
            SetField(installer, "_pool", root.AddComponent<XRPoolService>());
            var context = root.AddComponent<SceneContext>();
            // The installer list is filled before SetActive, because SceneContext installs when
            // the root is activated. The animation installer comes first, then the extra
            // installers in the order given.
            context.Installers = new MonoInstaller[] { installer }.Concat(more).ToArray();
            root.SetActive(true);
            return context;
        }

        private static XRObject Cube(Color color)
        {
            var cube = XRNode.New<XRObject>("Cube");
            // A material with a null shader is enough to carry the base colour.
            var material = new Material((Shader)null);
            material.SetBaseColor(color);
            cube.gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
            // ColorOf reads the colour through XRRenderer's Materials, not through the
            // MeshRenderer.
            cube.gameObject.AddComponent<XRRenderer>();
            return cube;
        }

        private static Color ColorOf(XRObject obj) => obj.GetComponent<XRRenderer>().Materials[0].GetBaseColor();

        [Fact]
        public void PlayingAnAnimationRunsItsClipsToTheEndAndStopRestoresTheObject()
        {
            var cube = Cube(Color.white);
            var animation = XRAnimation.Create("Fade");
            var track = animation.Add<ColorTrack>();
            track.Target = cube;
            // Runs from 0.5 to 1.5, from white to red.
            var clip = track.AddClip(0.5f, 1f);
            clip.StartColor = Color.white;
            clip.EndColor = Color.red;
            clip.Multiply = false;
            var reachedEnd = 0;
            _player.OnReachClipEnd.AddListener(() => reachedEnd++);

            _player.Open(animation);
            _player.Play();
            // At player time 1 the clip is halfway through, so green, which goes from 1 at white
            // to 0 at red, should be near 0.5.
            Assert.True(StandInEngine.RunUntil(() => _player.Time >= 1f));
            var halfway = ColorOf(cube);
            Assert.True(StandInEngine.RunUntil(() => !_player.IsPlaying));

            Assert.InRange(halfway.g, 0.4f, 0.6f);
            // Playback stops exactly at the clip's end, 1.5, even though it advances in frame
            // steps.
            Assert.Equal(1.5f, _player.Time);
            Assert.Equal(Color.red, ColorOf(cube));
            Assert.Equal(1, reachedEnd);

            // Stop rewinds to 0 and puts the cube's colour back.
            _player.Stop();
            Assert.Equal(0f, _player.Time);
            Assert.Equal(Color.white, ColorOf(cube));
        }

        [Fact]
        public void ALoopingPlayerStartsAgainAtTheEnd()
        {
            var animation = XRAnimation.Create("Loop");
            animation.Add<ColorTrack>().Target = Cube(Color.white);
            ((ColorTrack)animation[0]).AddClip(0f, 0.25f);
            var reachedEnd = 0;
            _player.OnReachClipEnd.AddListener(() => reachedEnd++);

            _player.Open(animation);
            _player.Loop = true;
            _player.Play();
            // The limit is 60 and the result is not asserted here; the asserts below report a run
            // that ran out.
            StandInEngine.RunUntil(() => reachedEnd == 2, 60);

            Assert.Equal(2, reachedEnd);
            Assert.True(_player.IsPlaying);
            // Just after the second end the time has wrapped to near 0, and playback continues.
            Assert.InRange(_player.Time, 0f, 0.05f);
        }

        [Fact]
        public void ALayerClipActsOnlyWhereItsExtrapolationSaysAndResetRestoresTheLayer()
        {
            var scene = XRNode.New<XRScene>("Scene");
            var manager = scene.gameObject.AddComponent<XRLayerManager>();
            var wall = Cube(Color.white);
            var item = wall.gameObject.AddComponent<XRLayerItem>();
            // The wall is registered and put into layer walls; the track below targets that
            // manager and layer, with one Hide clip from 1 to 2.
            manager.RegisterItem(item);
            manager.CreateLayer("walls", "Walls");
            manager.AddItemToLayer(item, "walls");
            var track = TimelineTrack.Create<LayerTrack>();
            track.Target = manager;
            track.LayerId = "walls";
            var clip = track.AddClip(1f, 1f, XRLayerFlag.Hide);
            bool Hidden() => !wall.GetComponent<MeshRenderer>().enabled;

            // Called straight on the service, with no player, for one time at a time.
            _service.Evaluate(track, 0.5f, new PlayerState(true));
            Assert.False(Hidden()); // before the clip: not evaluated
            _service.Evaluate(track, 1.5f, new PlayerState(true));
            Assert.True(Hidden());
            Assert.Same(clip, track.CurrentClip);
            // At 3, past the clip, the default post-extrapolation keeps the wall hidden, but
            // CurrentClip is cleared.
            _service.Evaluate(track, 3f, new PlayerState(true));
            Assert.True(Hidden()); // after the clip: kept
            Assert.Null(track.CurrentClip);

            clip.PostExtrapolate = LayerClipExtrapolation.Reset;
            // Set to Reset, the same time past the clip undoes the hide.
            _service.Evaluate(track, 3f, new PlayerState(true));
            Assert.False(Hidden());

            _service.Evaluate(track, 1.5f, new PlayerState(true));
            // Reset after a time inside the clip restores the renderer and clears the layer's
            // flags to None.
            _service.Reset(track);
            Assert.False(Hidden());
            Assert.Equal(XRLayerFlag.None, manager.GetLayer("walls").Flags);
        }

        [Fact]
        public void InvertingMirrorsClipsAndChildTracksInsideTheirSpan()
        {
            var animation = XRAnimation.Create("Assembly");
            var group = animation.Add<TrackGroup>();
            var track = group.Add<ColorTrack>();
            track.Target = Cube(Color.white);
            var first = track.AddClip(0f, 1f);
            var second = track.AddClip(3f, 2f);
            var other = group.Add<HighlightTrack>();
            other.AddClip(5f, 1f);

            // The group spans 0 to 6: colour clips at 0 to 1 and 3 to 5, highlight at 5 to 6.
            // Mirroring each start to 6 - start - duration gives the colour clips 5 and 1 and the
            // highlight clip 0. The tracks therefore swap order, each track starts at its earliest
            // clip, and the span stays 6.
            _service.Invert(group);

            Assert.Equal(new[] { second, first }, track.Clips);
            Assert.Equal(new[] { 1f, 5f }, track.Clips.Select(c => c.Start));
            Assert.Equal(new TimelineTrack[] { other, track }, group.Children);
            Assert.Equal(0f, other.Start);
            Assert.Equal(1f, track.Start);
            Assert.Equal(6f, animation.Duration);
        }

        [Fact]
        public void ALoopingSpinRepeatsAfterItsEndAndStopsWithoutExtrapolation()
        {
            var target = XRNode.New<XRObject>("Wheel").gameObject.AddComponent<AxisTransform>();
            var track = TimelineTrack.Create<SpinTrack>();
            track.Target = target;
            // One turn about Y in 2 seconds, looping after the end: 0.5 s is a quarter turn, which
            // the test expects as -90°, and 2.5 s loops back to 0.5 s.
            var clip = track.AddClip(0f, 2f);
            clip.Axis = TransformAxis.Y;
            clip.Turns = 1;
            clip.ArrowData.Show = false;
            clip.PostExtrapolate = LoopMode.Loop;

            _service.Evaluate(track, 0.5f, new PlayerState(true));
            var quarter = target.LocalRotation;
            _service.Evaluate(track, 2.5f, new PlayerState(true));

            Assert.True(Quaternion.Angle(quarter, Quaternion.Euler(0, -90, 0)) < 0.01f);
            Assert.True(Quaternion.Angle(quarter, target.LocalRotation) < 0.01f);

            // With no extrapolation, a time past the end leaves the rotation set by the last
            // evaluation, at 1 s.
            clip.PostExtrapolate = LoopMode.None;
            _service.Evaluate(track, 1f, new PlayerState(true));
            var half = target.LocalRotation;
            _service.Evaluate(track, 2.5f, new PlayerState(true));
            Assert.Equal(half, target.LocalRotation);
        }

        [Fact]
        public void StretchingAGroupScalesItsChildrenAboutItsStart()
        {
            var group = TimelineTrack.Create<TrackGroup>();
            var empty = group.Add<HighlightTrack>();
            var track = group.Add<ColorTrack>();
            track.Target = Cube(Color.white);
            track.AddClip(1f, 1f);
            track.AddClip(2f, 1f);

            // The group starts at 1, since the empty highlight track is ignored, and spans 1 to 3.
            // A duration of 4 doubles every offset from 1: the clip at 2 moves to 1 + (2 - 1) * 2
            // = 3, and both clips become 2 long.
            group.Duration = 4f;

            Assert.Equal(1f, group.Start); // the empty first track does not count
            Assert.Equal(4f, group.Duration);
            Assert.Equal(new[] { 1f, 3f }, track.Clips.Select(c => c.Start));
            Assert.Equal(new[] { 2f, 2f }, track.Clips.Select(c => c.Duration));

            // A group of zero duration is left as it is.
            var instant = empty.AddClip(2f, 0f);
            // Without the colour track, the only clip is at 2 and 0 long, so the group's span is 0
            // and setting 4 leaves the clip as it is.
            group.Remove(track);
            group.Duration = 4f;
            Assert.Equal((2f, 0f), (instant.Start, instant.Duration));
        }
    
        [Fact]
        public void ATriggerPlaysItsAnimationWhileThePlayersHeadIsInsideIt()
        {
            var cube = Cube(Color.white);
            var animation = XRAnimation.Create("Glow");
            var track = animation.Add<ColorTrack>();
            track.Target = cube;
            var clip = track.AddClip(0f, 0.25f);
            clip.EndColor = Color.red;
            clip.Multiply = false;
            Create<TriggerAnimation>("Door", t =>
            {
                // The trigger box is 2 units on each side and fires on the player's head.
                t.gameObject.AddComponent<TriggerObject>().Size = Vector3.one * 2;
                t.Animation = animation;
                t.Condition.Mode = TriggerMode.PlayerHead;
            });
            // The head carries the tag the PlayerHead condition matches, plus a collider and
            // rigidbody so physics can report it. It starts 10 units away, outside the box.
            var head = new GameObject("Head") { tag = "PlayerHead" };
            head.AddComponent<BoxCollider>();
            head.AddComponent<Rigidbody>();
            head.transform.position = new Vector3(10, 0, 0);

            // Ten frames with the head outside leave the cube white.
            StandInEngine.Run(10);
            Assert.Equal(Color.white, ColorOf(cube));

            head.transform.position = Vector3.zero;
            Assert.True(StandInEngine.RunUntil(() => ColorOf(cube) == Color.red, 120));

            head.transform.position = new Vector3(10, 0, 0);
            Assert.True(StandInEngine.RunUntil(() => ColorOf(cube) == Color.white, 120)); // the player is given back and stopped
        }
    }
}
