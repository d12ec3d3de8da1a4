using System;
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a track item that can have multiple child tracks.
    /// </summary>
    public class TrackGroup : TimelineTrack
    {
        [SerializeField]
        private List<TimelineTrack> _children = new List<TimelineTrack>();

        public IReadOnlyList<TimelineTrack> Children => _children;

        /// <summary>
        /// Get total number of children tracks.
        /// </summary>
        public override int ItemCount => Children.Count;

        /// <summary>
        /// Gets a child track at a specific index position.
        /// </summary>
        /// <param name="index">The position of the child track.</param>
        public TimelineTrack this[int index] => _children[index];

        /// <summary>
        /// Gets the minimum scale for the track group.
        /// </summary>
        public override float MinScale => Internal_GetMinScale();

        /// <inheritdoc/>
        public override float Start
        {
            get => Internal_GetStart();
            set => Internal_SetStart(value);
        }

        /// <inheritdoc/>
        public override float Duration
        {
            get => Internal_GetDuration();
            set => Internal_SetDuration(value);
        }

        public override bool CanScale => true;

        /// <summary>
        /// Adds a new child track of a given type.
        /// </summary>
        /// <typeparam name="T">The type of the track.</typeparam>
        public T Add<T>() where T : TimelineTrack
        {
            return (T)Add(typeof(T));
        }

        /// <summary>
        /// Adds a new child track of a given type.
        /// </summary>
        /// <param name="type">The type of the track.</param>
        public TimelineTrack Add(Type type)
        {
            var trackClip = TimelineTrack.Create(type);
            Add(trackClip);
            return trackClip;
        }

        /// <summary>
        /// Adds a track child directly.
        /// </summary>
        /// <param name="track">The instance of the track child.</param>
        public virtual void Add(TimelineTrack track)
        {
            track.transform.parent = transform;
            _children.Add(track);
        }

        /// <summary>
        /// Insert a track child directly at a given position.
        /// </summary>
        /// <param name="index">The position to add the track child.</param>
        /// <param name="track">The instance of the track child.</param>
        public virtual void Insert(int index, TimelineTrack track)
        {
            track.transform.parent = transform;
            _children.Insert(index, track);
        }

        /// <summary>
        /// Removes a track child.
        /// </summary>
        /// <param name="track">The instance of the track child.</param>
        public virtual void Remove(TimelineTrack track)
        {
            track.transform.parent = default;
            _children.Remove(track);
        }

        /// <summary>
        /// Removes a track child.
        /// </summary>
        /// <param name="id">The instance id of the track child.</param>
        public void Remove(int id)
        {
            for (var i = 0; i < _children.Count; i++)
            {
                var track = _children[i];
                if (track.GetInstanceID() == id)
                {
                    Remove(track);
                    return;
                }
            }
        }

        public override IEnumerable<TimelineClip> GetClipsAt(float time)
        {
            foreach (var child in _children)
            {
                foreach (var clip in child.GetClipsAt(time))
                {
                    yield return clip;
                }
            }
        }

        /// <summary>
        /// Return the position of a child track.
        /// </summary>
        /// <param name="track">The child track.</param>
        /// <returns>Return the position of a child track.</returns>
        public int IndexOf(TimelineTrack track)
        {
            return _children.IndexOf(track);
        }

        private float Internal_GetMinScale()
        {
            // An empty group reports a minimum scale of zero, so it never limits a parent's
            // rescale.
            if (ItemCount <= 0)
            {
                return 0f;
            }

            // The group's minimum scale is the largest child minimum, so no child is ever shrunk
            // below what it allows.
            var minScale = _children[0].MinScale;
            for (var i = 1; i < _children.Count; i++)
            {
                var childScale = _children[i].MinScale;
                if (childScale > minScale)
                {
                    minScale = childScale;
                }
            }

            return minScale;
        }

        protected virtual float Internal_GetStart()
        {
            if (_children.IsNullOrEmpty())
            {
                return 0f;
            }

            // Children only count once they hold items; the first child's start stands only while
            // no child with items was found.
            var start = _children[0].Start;
            var found = _children[0].ItemCount > 0;
            for (var i = 1; i < _children.Count; i++)
            {
                var clip = _children[i];
                if (clip.ItemCount > 0 && (!found || clip.Start < start))
                {
                    found = true;
                    start = clip.Start;
                }
            }

            return start;
        }

        protected virtual void Internal_SetStart(float value)
        {
            // Every child moves by the same offset, so the spacing between children is kept; for
            // example, a start of 2 set to 5 gives a delta of -3 and each child moves 3 later.
            var delta = Start - value;
            foreach (var clip in Children)
            {
                clip.Start -= delta;
            }
        }

        protected virtual float Internal_GetDuration()
        {
            // Duration runs from the earliest child start to the latest child end.
            return CalcEndTime() - Start;
        }

        /// <summary>
        /// Returns the latest end time among the children, or 0 when there are none.
        /// </summary>
        protected float CalcEndTime()
        {
            if (_children.IsNullOrEmpty())
            {
                return 0;
            }

            var duration = _children[0].GetEndTime();
            for (var i = 1; i < _children.Count; i++)
            {
                var childDuration = _children[i].GetEndTime();
                if (childDuration > duration)
                {
                    duration = childDuration;
                }
            }

            return duration;
        }

        private void Internal_SetDuration(float value)
        {
            // A group of zero duration has nothing to scale, as for an ActionTrack.
            if (Duration <= 0f)
            {
                return;
            }

            var factor = value / Duration;
            // The factor is clamped up to the minimum scale, so the resulting duration can come
            // out longer than the value requested.
            factor = Mathf.Max(factor, MinScale);

            foreach (var child in Children)
            {
                // Offsets are measured from the group start and scaled by the same factor, so the
                // layout stretches about that start; for example, with a factor of 2, a child 3
                // after the start moves to 6 after it.
                var relativeStart = child.Start - Start;
                relativeStart *= factor;

                // Duration is scaled before Start is reassigned, and Start reads the group start,
                // which derives from the children changed earlier in this loop.
                child.Duration = child.Duration * factor;
                child.Start = Start + relativeStart;
            }
        }

        /// <summary>
        /// Reverses only the list order; parenting and times are left unchanged.
        /// </summary>
        public void InvertChildrenList()
        {
            _children.Reverse();
        }
    }
}
