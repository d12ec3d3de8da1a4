using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A clip of an action track: it acts from Start for Duration.
    /// </summary>
    public class TimelineClip : TimelineClipNode
    {
        [SerializeField]
        private float _start;

        [SerializeField]
        private float _duration = 1f;

        public override float Start
        {
            get => _start;
            set => _start = value;
        }

        public override float Duration
        {
            get => _duration;
            set => _duration = value;
        }

        public float End => Start + Duration;

        /// <summary>
        /// Smallest factor the clip may be scaled by.
        /// </summary>
        public virtual float MinScale => 0f;

        /// <summary>
        /// True from the clip's start to its end, both included.
        /// </summary>
        public bool Contains(float time)
        {
            return time >= Start && time <= End;
        }

        /// <summary>
        /// 0 at the clip's start, 1 at its end; below 0 before it and above 1 after it. A clip
        /// without duration is at 1 from its start on.
        /// </summary>
        public float GetNormalizedTime(float time)
        {
            if (Duration <= 0f)
            {
                return time < Start ? -1f : (time > Start ? 2f : 1f);
            }

            return (time - Start) / Duration;
        }

        /// <summary>
        /// The track that holds this clip (its parent), or null.
        /// </summary>
        public ActionTrack GetTrack()
        {
            var parent = transform.parent;
            return parent != null ? parent.GetComponent<ActionTrack>() : null;
        }
    }
}
