/*
 * Records a transform's local x into a TransformClip, one UpdateFrame per value, then plays the
 * clip back through a fresh TransformPlayer and collects x after each frame. The playback test
 * covers what happens past the last frame: stop, loop or turn back.
 */
using System.Collections.Generic;
using ELNERA.BaseVR;
using UnityEngine;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>Recording a player's movements (BaseVR): a transform recorded frame by frame and played back.</summary>
    public class RecordingTests : StandInTest
    {
        private static TransformClip Record(params float[] xs)
        {
            var recorder = new GameObject("Hand").AddComponent<TransformRecorder>();
            recorder.ClipAsset = ScriptableObject.CreateInstance<TransformClip>();
            recorder.StartRecording();
            foreach (var x in xs)
            {
                recorder.transform.localPosition = new Vector3(x, 0, 0);
                recorder.UpdateFrame();
            }
            // After stopping, a further move and UpdateFrame must add nothing, which FrameCount of
            // 3 confirms.
            recorder.StopRecording();
            recorder.transform.localPosition = Vector3.one;
            recorder.UpdateFrame();
            return recorder.ClipAsset;
        }

        private static List<float> Play(TransformClip clip, int frames)
        {
            var player = new GameObject("Replay").AddComponent<TransformPlayer>();
            player.SetClip(clip);
            player.Play();
            var xs = new List<float>();
            // Each UpdateFrame advances one recorded frame, so the list holds one x per frame.
            for (var i = 0; i < frames; i++)
            {
                player.UpdateFrame();
                xs.Add(player.transform.localPosition.x);
            }
            return xs;
        }

        [Fact]
        public void ARecordedMovementPlaysBackFrameByFrame()
        {
            var clip = Record(0, 1, 2);

            Assert.Equal(3, clip.FrameCount);
            Assert.Equal(new List<float> { 0, 1, 2 }, Play(clip, 3));
        }

        [Fact]
        public void PlaybackPastTheEndStopsLoopsOrTurnsBack()
        {
            var clip = Record(0, 1, 2);
            var completed = 0;
            clip.OnComplete = new UnityEngine.Events.UnityEvent();
            clip.OnComplete.AddListener(() => completed++);
            Assert.Equal(new List<float> { 0, 1, 2 }, Play(clip, 3));
            // OnComplete fires once, when the third and last frame has played.
            Assert.Equal(1, completed);
            // By default playback holds the last frame: 0, 1, 2, then 2, 2.
            Assert.Equal(new List<float> { 0, 1, 2, 2, 2 }, Play(clip, 5));

            clip.Loop = RecorderClip.LoopMode.Loop;
            // Loop wraps straight back to frame 0 after the last frame.
            Assert.Equal(new List<float> { 0, 1, 2, 0, 1 }, Play(clip, 5));

            clip.Loop = RecorderClip.LoopMode.PingPong;
            // PingPong turns back at the last frame without repeating it: 0, 1, 2, 1, 0, 1, 2.
            Assert.Equal(new List<float> { 0, 1, 2, 1, 0, 1, 2 }, Play(clip, 7));
        }
    }
}
