/*
 * Creates a transform track for an AxisTransform, then writes the target's current local position,
 * inspector Euler angles and local scale into each keyframe of the track's first clip.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class TransformTrackTemplate : GenericTrackTemplate<TransformTrack, AxisTransform>
    {
        public TransformTrackTemplate(string group) : base(group) { }

        public override TimelineTrack CreateTrack(UnityEngine.Component target)
        {
            var track = (TransformTrack) base.CreateTrack(target);
            // Both casts throw InvalidCastException unless the base track is a TransformTrack and
            // the target is an AxisTransform.
            var targetComp = (AxisTransform) target;

            // Last step of cloning: fix keyframes
            foreach (var frame in ((TransformClip)track.Clips[0]).Keys)
            {
                var data = frame.Data;
                data.Position = targetComp.LocalPosition;
                data.Rotation = targetComp.GetInspectorEulerAngles();
                data.Scale = targetComp.LocalScale;
            }
            return track;
        }
    }
}
