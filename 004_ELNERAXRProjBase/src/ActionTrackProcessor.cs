/*
 * Drives an ActionTrack during playback. On each evaluation it applies the track's animated
 * properties, picks the clip that is active at the given time and fires exit and enter callbacks
 * on the animation processor service when that clip changes. It then forwards the evaluation of
 * the chosen clip to the service. Reset exits any active clip and restores the properties, and
 * Invert mirrors clip start times inside the track's span. The service is resolved lazily through
 * Zenject on first use.
 */
using ELNERA.BaseUnity;
using Zenject;

namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(ActionTrack))]
    public class ActionTrackProcessor : TrackProcessor<ActionTrack>
    {
        readonly LazyInject<IAnimationProcessorService> _lazyHandler;
        IAnimationProcessorService AnimationProcessorService => _lazyHandler.Value;
        public ActionTrackProcessor(LazyInject<IAnimationProcessorService> handlerManager) => _lazyHandler = handlerManager;

        public override void Evaluate(ActionTrack track, float time, PlayerState state)
        {
            if (track.Target == null || track.Clips.IsNullOrEmpty())
                return;
            
            track.AnimatedObject.AnimateProperties(track.AnimatedProperties, state);
            
            TimelineClip evalClip = null;
            // Walks backwards and stops at the last clip whose Start is strictly before time. With
            // clips starting at 0, 2 and 5 and time 3, it picks the clip at 2. At time exactly 2
            // it picks the clip at 0. If no clip starts before time, the loop ends on index 0.
            for (var i = track.Clips.Count - 1; i >= 0; --i)
            {
                evalClip = track.Clips[i];
                if (evalClip.Start < time)
                    break;
            }

            // check if current clip contains time
            if (track.CurrentClip != null && !track.CurrentClip.Contains(time))
            {
                // exiting current clip
                AnimationProcessorService.OnExit(track, track.CurrentClip, track.CurrentClip.GetNormalizedTime(time));
                // Cleared here so the enter check below can take a different clip in the same
                // call.
                track.CurrentClip = null;
            }
            // if evaluated clip is not current clip, initialize it
            if (evalClip != null && track.CurrentClip != evalClip && evalClip.Contains(time))
            {
                // entering new current clip
                track.CurrentClip = evalClip;
                // Enter fires only when the picked clip actually contains time, so a gap between
                // clips leaves CurrentClip null.
                AnimationProcessorService.OnEnter(track, track.CurrentClip, track.CurrentClip.GetNormalizedTime(time));
            }
            // Runs even when time lies outside the picked clip, for example before the first clip
            // or in a gap.
            AnimationProcessorService.Evaluate(track, evalClip, evalClip.GetNormalizedTime(time), state);
        }

        public override void Reset(ActionTrack track)
        {
            if (track.CurrentClip != null)
            {
                AnimationProcessorService.OnExit(track, track.CurrentClip);
                track.CurrentClip = null;
            }
            
            var obj = track.AnimatedObject;
            if (obj != null)
                obj.ResetProperties(track.AnimatedProperties);
        }

        public override void Invert(ActionTrack track)
        {
            var start = track.Start;
            var duration = track.Duration;
            
            foreach (var clip in track.Clips)
            {
                // Track start 10, duration 20, clip start 12, duration 3: 2 from start, 18 from
                // end, so the new start is 10 + 18 - 3 = 25. The clip now ends at 28, 2 before the
                // track's end.
                var clipDistFromStart = clip.Start - start;
                var clipDistFromEnd = duration - clipDistFromStart;
                clip.Start = start + clipDistFromEnd - clip.Duration;
                
                AnimationProcessorService.Invert(clip);
            }
            
            // Mirroring reverses the positions of the clips, so the list is re-sorted for the
            // backward search in Evaluate.
            track.SortClips();
        }
    }
}
