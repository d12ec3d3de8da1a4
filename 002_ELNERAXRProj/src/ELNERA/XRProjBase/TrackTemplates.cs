using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public static class TrackTemplates
    {
        /// <summary>
        /// Create track without adding it to the parent
        /// </summary>
        /// <param name="target"> Can be null if not specified, target object </param>
        public static T CreateTrack<T>([CanBeNull] Component target) where T : ActionTrack
        {
            T track = TimelineTrack.Create<T>();
            if (target != null)
            {
                // Only the target's component of the track's own TargetType is bound. If the
                // target lacks that component, Target ends up null.
                track.Target = target.GetComponent(track.TargetType);
            }
            return track;
        }

        /// <summary>
        /// Create track and add it to the parent
        /// </summary>
        public static T CreateTrack<T>(TrackGroup parent, Component target) where T : ActionTrack
        {
            // The track is parented immediately, so clip times added after this are relative to
            // the group's timeline.
            T track = CreateTrack<T>(target);
            parent.Add(track);
            return track;
        }
        
        public static TrackGroup CreateGroup()
        {
            return TimelineTrack.Create<TrackGroup>();
        }
    }
}
