/*
 * Track of spline clips on an AxisTransform; it reports parent, local position, local rotation and
 * local scale as animated, while SplineClipProcessor itself writes world position and rotation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class SplineTrack : ActionTrack<AxisTransform, SplineClip>
    {
        protected override TimelineClip CreateClip(string clipName, float start, float duration)
        {
            // The cast throws if the base creates a clip of another type.
            return (SplineClip)base.CreateClip(clipName, start, duration);
        }

        protected override IEnumerable<string> Internal_GetAnimatedPropertyNames()
        {
            yield return "Parent";
            yield return "LocalPosition";
            yield return "LocalRotation";
            yield return "LocalScale";
        }
    }
}
