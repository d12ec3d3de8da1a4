/*
 * Extension helpers that walk the timeline hierarchy by looking at a component's immediate
 * Transform parent only: tracks sit under groups, clips under action tracks and frames under
 * transform clips. Parent lookups return null at the root, and the relation checks and the depth
 * count rely on the same one-level rule.
 */
using System;
using ELNERA.XRProjBase;
using UnityEngine;
using Object = UnityEngine.Object;


namespace ELNERA.XRProj
{
    public static class EditorTimelineUtils
    {
        public static TrackGroup GetParent(this TimelineTrack track)
        {
            return track.GetComponentInRealParent<TrackGroup>();
        }

        public static TimelineNode GetParentNode(this TimelineNode node)
        {
            return node.GetComponentInRealParent<TimelineNode>();
        }
        public static ActionTrack GetTrack(this TimelineClip clip)
        {
            return clip.GetComponentInRealParent<ActionTrack>();
        }
        
        public static TransformClip GetClip(this TransformFrame frame)
        {
            return frame.GetComponentInRealParent<TransformClip>();
        }

        /// <summary>
        /// A null component logs an ArgumentNullException and returns null instead of throwing;
        /// only the direct parent is searched, never higher ancestors.
        /// </summary>
        private static T GetComponentInRealParent<T>(this Component c)
            where T : Component
        {
            if (c == null)
            {
                Debug.LogException(new ArgumentNullException(nameof(c), "Component should not be null"));
                return null;
            }

            var parent = c.transform.parent;

            return parent != null ? parent.GetComponent<T>() : null;
        }

        public static float GetStart(this TransformFrame frame)
        {
            var clip = frame.GetClip();
            // NormalizedTime is a fraction of the clip's length: Start 2, Duration 4 and
            // NormalizedTime 0.25 give 2 + 4 × 0.25 = 3.
            return clip.Start + (clip.Duration * frame.NormalizedTime);
        }

        public static bool IsParent(this TimelineTrack track, TrackGroup group)
        {
            // Compares transforms directly, so only the immediate parent counts.
            return track.transform.parent == @group.transform;
        }

        public static bool IsTrack(this TimelineClip clip, ActionTrack track)
        {
            return clip.transform.parent == track.transform;
        }

        public static int TrackId(this TimelineClip clip)
        {
            return clip.GetTrack().GetInstanceID();
        }

        public static TTrack WithParent<TTrack, TGroup>(this TTrack track, TGroup parent)
            where TTrack : TimelineTrack
            where TGroup : TrackGroup
        {
            track.transform.parent = parent.transform;
            return track;
        }

        public static int GetDepth(this TimelineTrack track)
        {
            var total = 0;
            // Counts enclosing groups by climbing parent by parent; a track whose parent carries
            // no TrackGroup gives 0, one nested in two groups gives 2.
            for (var group = track.GetParent(); group != null; group = group.GetParent())
            {
                total++;
            }
            return total;
        }
    }
    
}
