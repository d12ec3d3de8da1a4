using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Plays the animation clips that came with an imported model. Each clip has a play state:
    /// switched on or off, and its clock, set from the timeline's normalized time.
    /// </summary>
    public class ExternalAnimator : MonoBehaviour
    {
        [SerializeField]
        private List<ExternalAnimationInfo> _infos = new List<ExternalAnimationInfo>();
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        /// <summary>
        /// Records one imported clip; a clip of the same name replaces the earlier one.
        /// </summary>
        public void AddMeta(ExternalAnimationInfo info)
        {
            var name = info.Clip.name;
            _infos.RemoveAll(i => i.Clip.name == name);
            _infos.Add(info);
            _states[name] = new AnimationState(info.Clip);
        }

        public IReadOnlyList<AnimationClip> GetClips() => _infos.Select(i => i.Clip).ToList();

        public IEnumerable<ExternalAnimationInfo> GetAllInfos() => _infos;

        /// <summary>
        /// The recorded info of the clip; null for an unknown name.
        /// </summary>
        public ExternalAnimationInfo GetInfo(string clipName) => _infos.FirstOrDefault(i => i.Clip.name == clipName);

        /// <summary>
        /// The play state of the clip, made when first asked for on a copy of the model; null for an
        /// unknown name.
        /// </summary>
        public AnimationState GetState(string clipName)
        {
            if (clipName == null)
            {
                return null;
            }

            if (!_states.TryGetValue(clipName, out var state) && GetInfo(clipName) is ExternalAnimationInfo info)
            {
                _states[clipName] = state = new AnimationState(info.Clip);
            }

            return state;
        }

        /// <summary>
        /// Switches the clip on or off; an unknown name is ignored.
        /// </summary>
        public void SetActive(string clipName, bool active)
        {
            var state = GetState(clipName);
            if (state != null)
            {
                state.enabled = active;
            }
        }

        /// <summary>
        /// Sets the clip's clock to the given fraction of its length, clamped to the clip.
        /// </summary>
        public void EvaluateClip(string clipName, float normalizedTime)
        {
            var state = GetState(clipName);
            if (state != null)
            {
                state.normalizedTime = Mathf.Clamp01(normalizedTime);
            }
        }
    }
}
