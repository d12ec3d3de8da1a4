using System;
using System.Collections.Generic;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A track of a timeline: it spans from Start for Duration and holds items (clips or child tracks).
    /// </summary>
    public abstract class TimelineTrack : TimelineClipNode
    {
        public abstract override float Start { get; set; }
        public abstract override float Duration { get; set; }

        /// <summary>
        /// Number of items (clips or child tracks) the track holds.
        /// </summary>
        public abstract int ItemCount { get; }

        /// <summary>
        /// Smallest factor the track may be scaled by.
        /// </summary>
        public virtual float MinScale => 0f;

        public virtual bool CanScale => false;

        /// <summary>
        /// The clips of this track, or of its child tracks, that hold the time.
        /// </summary>
        public virtual IEnumerable<TimelineClip> GetClipsAt(float time)
        {
            yield break;
        }

        public static T Create<T>() where T : TimelineTrack
        {
            return (T)Create(typeof(T));
        }

        public static TimelineTrack Create(Type type)
        {
            return (TimelineTrack)XRNode.New(type, type.Name);
        }
    }
}
