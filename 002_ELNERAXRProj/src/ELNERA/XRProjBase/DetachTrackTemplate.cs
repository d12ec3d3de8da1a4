/*
 * Builds a detach sequence as a track group on an XRObject: highlight, then a transform move, then
 * hiding. With the defaults, highlight runs 0 to 1, the transform clip 1 to 3, and a 0.25-second
 * clip at 3 sets the target invisible.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class DetachTrackTemplate : ScriptableTrackTemplate
    {
        /// <summary>
        /// Both durations are in the timeline's time units and also drive the attach template that
        /// inherits them.
        /// </summary>
        public float HighlightTime = 1;
        public float DetachTime = 2;

        public override System.Type TargetType => typeof(XRObject);

        public override TimelineTrack CreateTrack(Component target)
        {
            TrackGroup group = TimelineTrack.Create<TrackGroup>();
            float time = 0f;
            
            HighlightTrack highlight = TrackTemplates.CreateTrack<HighlightTrack>(group, target);
            highlight.AddClip(time, HighlightTime);
            time += HighlightTime;
            
            TransformTrack transform = TrackTemplates.CreateTrack<TransformTrack>(group, target);
            TransformClip clip = transform.AddClip(time, DetachTime);
            
            // Both keys get zero position and rotation turned off, so only position is keyed here.
            TransformData startData = clip.Keys[0].Data;
            startData.Position = Vector3.zero;
            startData.UseRotation = false;
            TransformData endData = clip.Keys[1].Data;
            endData.Position = Vector3.zero;
            endData.UseRotation = false;
            
            // Advancing time by DetachTime makes the hide clip start right after the move ends.
            time += DetachTime;
            
            VisibilityTrack visibility = TrackTemplates.CreateTrack<VisibilityTrack>(group, target);
            visibility.AddClip(time, 0.25f).Visible = false;
            return group;
        }
    }
}
