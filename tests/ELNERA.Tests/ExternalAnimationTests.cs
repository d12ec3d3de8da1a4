/*
 * Checks that clips registered on an ExternalAnimator become playable animations, and that the
 * editor's processing of such an animator adds FreezeParenting only where it should. The first
 * test builds a model with a child transform and registers one clip. It turns the clip into an
 * animation, then plays it through the scene's AnimationPlayer while watching the clip's
 * AnimationState. The second test registers two clips that both target one transform, plus a
 * light, and runs the editor processor once.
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
    /// The clips imported with a model: each becomes an animation whose track plays the clip on
    /// the model's ExternalAnimator.
    /// </summary>
    public class ExternalAnimationTests : LicenseSceneTest
    {
        private readonly AnimationPlayer _player;

        public ExternalAnimationTests()
        {
            OpenScene(XRAppScene.Presentation);
            // Resolved only after OpenScene, since SceneContainer is the container of the scene
            // just opened.
            _player = SceneContainer.Resolve<AnimationPlayer>();
        }

        [Fact]
        public void AnImportedClipPlaysThroughItsAnimationAndIsSwitchedOffAfterItsEnd()
        {
            var model = XRNode.New<XRModel>("Pump");
            var door = new GameObject("Door").transform;
            door.SetParent(model.transform);
            var animator = model.gameObject.AddComponent<ExternalAnimator>();
            var info = new ExternalAnimationInfo(new AnimationClip { name = "Open", length = 2f });
            info.Targets.Add(new ExternalAnimationTarget(door, "localPosition"));
            animator.AddMeta(info);

            // Single also asserts that the one registered clip yields exactly one animation.
            var animation = animator.CreateExternalAnimations().Single();
            var track = animation.GetComponentInChildren<ExternalAnimationTrack>();
            Assert.Equal("Open", animation.Name);
            Assert.Equal("Open", track.ClipName);
            Assert.Equal(2f, track.Clips.Single().Duration);

            // The state is taken before playing, so the asserts below watch the same state the
            // player drives.
            var state = animator.GetState("Open");
            _player.Open(animation);
            _player.Play();
            Assert.True(StandInEngine.RunUntil(() => _player.Time >= 1f));
            Assert.True(state.enabled);
            // At 1 s into a 2 s clip the normalized time is about 1 / 2 = 0.5; the 0.4–0.6 range
            // leaves room for the step that carried the player past 1 s.
            Assert.InRange(state.normalizedTime, 0.4f, 0.6f);
            Assert.True(StandInEngine.RunUntil(() => !_player.IsPlaying));

            // Playback has already ended; the state is disabled only once Stop is called.
            _player.Stop();
            Assert.False(state.enabled);
        }

        [Fact]
        public void TheEditorFreezesEachAnimatedTransformOnceAndNoOtherComponent()
        {
            var model = XRNode.New<XRModel>("Pump");
            var door = new GameObject("Door").transform;
            door.SetParent(model.transform);
            // The lamp is not parented under the model, and its target is a Light rather than a
            // Transform.
            var light = new GameObject("Lamp").AddComponent<Light>();
            var animator = model.gameObject.AddComponent<ExternalAnimator>();
            var open = new ExternalAnimationInfo(new AnimationClip { name = "Open", length = 1f });
            open.Targets.Add(new ExternalAnimationTarget(door, "localPosition"));
            open.Targets.Add(new ExternalAnimationTarget(light, "intensity"));
            var close = new ExternalAnimationInfo(new AnimationClip { name = "Close", length = 1f });
            // The door is targeted by both clips, so a processor that added a freeze per target
            // would leave two on it.
            close.Targets.Add(new ExternalAnimationTarget(door, "localRotation"));
            animator.AddMeta(open);
            animator.AddMeta(close);

            new ELNERA.XRProj.ExternalAnimatorEditorProcessor().Process(animator);

            Assert.Single(door.GetComponents<ELNERA.XRProj.FreezeParenting>());
            Assert.Null(light.GetComponent<ELNERA.XRProj.FreezeParenting>());
        }
    }
}
