using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A track whose clips act on a target component. The clips are the track's children,
    /// kept sorted by start.
    /// </summary>
    public abstract class ActionTrack : TimelineTrack, IActionTrack
    {
        [SerializeField]
        private List<TimelineClip> _clips = new List<TimelineClip>();

        private List<AnimatedProperty> _animatedProperties;

        public IReadOnlyList<TimelineClip> Clips => _clips;

        /// <summary>
        /// The clip the player is inside of, if any; not saved.
        /// </summary>
        public TimelineClip CurrentClip { get; set; }

        public Component Target { get => Internal_GetTarget(); set => SetTarget(value); }

        public abstract System.Type TargetType { get; }

        protected abstract Component Internal_GetTarget();

        public override int ItemCount => _clips.Count;

        public override bool CanScale => true;

        /// <summary>
        /// The track's largest clip minimum, so that no clip is shrunk below what it allows.
        /// </summary>
        public override float MinScale => _clips.Count == 0 ? 0f : _clips.Max(c => c.MinScale);

        /// <summary>
        /// The start of the earliest clip; 0 without clips. Setting it moves every clip by the same offset.
        /// </summary>
        public override float Start
        {
            get => _clips.Count == 0 ? 0f : _clips.Min(c => c.Start);
            set
            {
                var delta = value - Start;
                foreach (var clip in _clips)
                {
                    clip.Start += delta;
                }
            }
        }

        /// <summary>
        /// From the earliest start to the latest end. Setting it stretches the clips about the track's start.
        /// </summary>
        public override float Duration
        {
            get => _clips.Count == 0 ? 0f : _clips.Max(c => c.End) - Start;
            set
            {
                var duration = Duration;
                if (duration <= 0f)
                {
                    return;
                }

                var start = Start;
                var factor = Mathf.Max(value / duration, MinScale);
                foreach (var clip in _clips)
                {
                    clip.Duration *= factor;
                    clip.Start = start + (clip.Start - start) * factor;
                }
            }
        }

        /// <summary>
        /// Keeps the original values of the target's animated properties; it sits on the target's
        /// object. Null without a target.
        /// </summary>
        public AnimatedObject AnimatedObject
        {
            get
            {
                var target = Target;
                if (target == null)
                {
                    return null;
                }

                var animated = target.GetComponent<AnimatedObject>();
                return animated != null ? animated : target.gameObject.AddComponent<AnimatedObject>();
            }
        }

        /// <summary>
        /// The properties of the target that the clips change, collected when the target or
        /// what the track animates changes.
        /// </summary>
        public IEnumerable<AnimatedProperty> AnimatedProperties
        {
            get
            {
                if (_animatedProperties == null)
                {
                    CollectAnimatedProperties();
                }

                return _animatedProperties;
            }
        }

        protected void CollectAnimatedProperties()
        {
            _animatedProperties = Target != null
                ? Internal_CollectAnimatedProperties().ToList()
                : new List<AnimatedProperty>();
        }

        /// <summary>
        /// By default, the target's properties or fields named by Internal_GetAnimatedPropertyNames.
        /// </summary>
        protected virtual IEnumerable<AnimatedProperty> Internal_CollectAnimatedProperties()
        {
            var target = Target;
            return Internal_GetAnimatedPropertyNames().Select(name => new AnimatedProperty(target, name));
        }

        protected virtual IEnumerable<string> Internal_GetAnimatedPropertyNames()
        {
            yield break;
        }

        public void SetTarget(Component target)
        {
            Internal_SetTarget(target);
        }

        protected abstract void Internal_SetTarget(Component target);

        /// <summary>
        /// The value a property of the target had before the track changed it.
        /// </summary>
        public T GetDefault<T>(string propId)
        {
            var animated = AnimatedObject;
            return animated != null ? animated.GetDefault<T>(Target, propId) : default;
        }

        /// <summary>
        /// Creates a clip for this track without adding it.
        /// </summary>
        public TimelineClip CreateClip(float start, float duration)
        {
            return CreateClip(null, start, duration);
        }

        protected abstract TimelineClip CreateClip(string clipName, float start, float duration);

        public void AddClip(TimelineClip clip)
        {
            clip.transform.SetParent(transform);
            _clips.Add(clip);
            SortClips();
        }

        public void RemoveClip(TimelineClip clip)
        {
            if (CurrentClip == clip)
            {
                CurrentClip = null;
            }

            clip.transform.SetParent(null);
            _clips.Remove(clip);
        }

        /// <summary>
        /// Removes the clip with this instance id, if the track holds it.
        /// </summary>
        public void RemoveClip(int id)
        {
            var clip = _clips.Find(c => c.GetInstanceID() == id);
            if (clip != null)
            {
                RemoveClip(clip);
            }
        }

        /// <summary>
        /// False where the clip would overlap another clip of this track (touching ends are allowed).
        /// </summary>
        public bool ValidateClip(TimelineClip clip)
        {
            return _clips.All(other => other == clip || other.End <= clip.Start || other.Start >= clip.End);
        }

        public override IEnumerable<TimelineClip> GetClipsAt(float time)
        {
            return _clips.Where(c => c.Contains(time));
        }

        /// <summary>
        /// Orders the clips by start; clips that start together keep their order.
        /// </summary>
        public void SortClips()
        {
            var sorted = _clips.OrderBy(c => c.Start).ToList();
            _clips.Clear();
            _clips.AddRange(sorted);
        }
    }

    /// <summary>
    /// An action track whose clips of type TClip act on a target of type TTarget.
    /// </summary>
    public abstract class ActionTrack<TTarget, TClip> : ActionTrack
        where TTarget : Component
        where TClip : TimelineClip
    {
        [SerializeField]
        private TTarget _target;

        public new TTarget Target
        {
            get => _target;
            set => Internal_SetTarget(value);
        }

        public override System.Type TargetType => typeof(TTarget);

        protected override Component Internal_GetTarget() => _target;

        protected override void Internal_SetTarget(Component target)
        {
            _target = (TTarget)target;
            CollectAnimatedProperties();
        }

        protected override TimelineClip CreateClip(string clipName, float start, float duration)
        {
            var clip = XRNode.New<TClip>(clipName);
            clip.Start = start;
            clip.Duration = duration;
            return clip;
        }

        public TClip AddClip(float start, float duration)
        {
            var clip = (TClip)CreateClip(start, duration);
            AddClip(clip);
            return clip;
        }
    }
}
