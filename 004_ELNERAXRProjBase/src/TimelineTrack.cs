using System;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A track of a timeline: it spans from Start for Duration and holds items (clips or child tracks).
    /// </summary>
    public abstract class TimelineTrack : TimelineNode
    {
        public abstract float Start { get; set; }
        public abstract float Duration { get; set; }

        /// <summary>
        /// Number of items (clips or child tracks) the track holds.
        /// </summary>
        public abstract int ItemCount { get; }

        /// <summary>
        /// Smallest factor the track may be scaled by.
        /// </summary>
        public virtual float MinScale => 0f;

        public virtual bool CanScale => false;

        public float GetEndTime() => Start + Duration;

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
