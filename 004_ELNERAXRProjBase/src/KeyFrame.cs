using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A key of a <see cref="FrameClip{TFrame,TData}"/>: its data at a time given from 0 (the
    /// clip's start) to 1 (its end). Keys are children of their clip.
    /// </summary>
    public abstract class KeyFrame<TData> : TimelineNode
    {
        [SerializeField]
        private float _normalizedTime;

        [SerializeField]
        private TData _data;

        public float NormalizedTime
        {
            get => _normalizedTime;
            set => _normalizedTime = value;
        }

        public TData Data
        {
            get => _data;
            set => _data = value;
        }

        /// <summary>
        /// The clip that holds this key (its parent), or null.
        /// </summary>
        public TimelineClip GetClip()
        {
            var parent = transform.parent;
            return parent != null ? parent.GetComponent<TimelineClip>() : null;
        }
    }
}
