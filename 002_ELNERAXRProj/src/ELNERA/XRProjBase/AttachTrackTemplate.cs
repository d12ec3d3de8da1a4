/*
 * Builds an attach sequence as a track group on the target: it becomes visible for 0.5 seconds, is
 * highlighted, then moves. With the defaults, highlight spans 0.5 to 1.5 and the transform clip
 * 1.5 to 3.5, with both keys at zero position and rotation turned off. Unlike the detach sequence
 * it reuses, it adds no hiding clip at the end.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace ELNERA.XRProjBase
{
    public class AttachTrackTemplate : DetachTrackTemplate
    {
        public override TimelineTrack CreateTrack(Component target)
        {
            TrackGroup group = TimelineTrack.Create<TrackGroup>();
            float time = 0f;
            
            VisibilityTrack visibility = TrackTemplates.CreateTrack<VisibilityTrack>(group, target);
            visibility.AddClip(time, 0.5f).Visible = true;
            time += 0.5f;
            
            HighlightTrack highlight = TrackTemplates.CreateTrack<HighlightTrack>(group, target);
            highlight.AddClip(time, HighlightTime);
            time += HighlightTime;
            
            TransformTrack transform = TrackTemplates.CreateTrack<TransformTrack>(group, target);
            TransformClip clip = transform.AddClip(time, DetachTime);
            
            // The first two keys of the new clip are edited directly, so AddClip must create at
            // least two keys.
            TransformData startData = clip.Keys[0].Data;
            startData.Position = Vector3.zero;
            startData.UseRotation = false;
            TransformData endData = clip.Keys[1].Data;
            endData.Position = Vector3.zero;
            endData.UseRotation = false;
            
            return group;
        }
    }
}
