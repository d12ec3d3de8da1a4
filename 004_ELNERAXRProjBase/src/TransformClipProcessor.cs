using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Moves the target of a transform track from key to key. Each of position, rotation and
    /// scale goes between the nearest keys before and after the time that set it; the motion into
    /// a key eases as that key says. After the clip the target holds the last keys' pose.
    /// </summary>
    [AnimationProcessorFor(typeof(TransformClip))]
    public class TransformClipProcessor : ClipProcessor<TransformTrack, TransformClip, AxisTransform>
    {
        protected override bool ShouldEvaluate(TransformClip clip, PlayerState state, ref float normalizedTime)
        {
            if (normalizedTime > 1f)
            {
                normalizedTime = 1f;
            }

            return base.ShouldEvaluate(clip, state, ref normalizedTime);
        }

        protected override void Internal_Evaluate(TransformTrack track, TransformClip clip, float normalizedTime, PlayerState state)
        {
            var target = track.Target;
            if (TryEvaluate(clip, normalizedTime, d => d.UsePosition, d => d.Position, out var position))
            {
                target.LocalPosition = position;
            }

            if (TryEvaluate(clip, normalizedTime, d => d.UseRotation, d => d.Rotation, out var rotation))
            {
                target.LocalRotation = Quaternion.Euler(rotation);
            }

            if (TryEvaluate(clip, normalizedTime, d => d.UseScale, d => d.Scale, out var scale))
            {
                target.LocalScale = scale;
            }
        }

        /// <summary>
        /// The value of one channel at a time: between the keys around it that set the channel,
        /// or the value of the only one on a side. False when no key sets it.
        /// </summary>
        private static bool TryEvaluate(TransformClip clip, float time, System.Func<TransformData, bool> uses,
            System.Func<TransformData, Vector3> value, out Vector3 result)
        {
            var previous = TransformFrameData.Empty;
            var next = TransformFrameData.Empty;
            foreach (var key in clip.Keys)
            {
                var data = key.Data;
                if (data == null || !uses(data))
                {
                    continue;
                }

                if (key.NormalizedTime <= time)
                {
                    previous.Set(key.NormalizedTime, value(data), data.EaseIn, data.EaseOut);
                }
                else if (!next.IsDefined)
                {
                    next.Set(key.NormalizedTime, value(data), data.EaseIn, data.EaseOut);
                }
            }

            if (!previous.IsDefined || !next.IsDefined)
            {
                result = previous.IsDefined ? previous.Value : next.Value;
                return previous.IsDefined || next.IsDefined;
            }

            var progress = (time - previous.Time) / (next.Time - previous.Time);
            progress = EaseFunctions.Evaluate(progress, EaseFunctions.GetEase(next.EaseIn, next.EaseOut));
            result = Vector3.LerpUnclamped(previous.Value, next.Value, progress);
            return true;
        }
    }
}
