using System.Collections.Generic;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A track of transform keys: its clips move, turn and scale the target from key to key.
    /// </summary>
    public class TransformTrack : ActionTrack<AxisTransform, TransformClip>
    {
        /// <summary>
        /// A new clip holds two keys, at its start and at its end, both at the target's current
        /// local pose (zero without a target); a clip never has fewer.
        /// </summary>
        protected override TimelineClip CreateClip(string clipName, float start, float duration)
        {
            var clip = (TransformClip)base.CreateClip(clipName, start, duration);
            foreach (var time in new[] { 0f, 1f })
            {
                var data = clip.AddKeyAt(time).Data;
                if (Target != null)
                {
                    data.Position = Target.LocalPosition;
                    data.Rotation = Target.LocalRotation.eulerAngles;
                    data.Scale = Target.LocalScale;
                }
            }

            return clip;
        }

        /// <summary>
        /// Everything a key can set, so all of it is put back when the track resets.
        /// </summary>
        protected override IEnumerable<string> Internal_GetAnimatedPropertyNames()
        {
            yield return "LocalPosition";
            yield return "LocalRotation";
            yield return "LocalScale";
        }
    }
}
