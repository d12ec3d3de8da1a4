/*
 * Binds ExternalAnimationClips to an ExternalAnimator and chooses which named clip they play.
 * Reading ClipName falls back to the animator's first clip and stores it. Setting ClipName
 * recollects the tracked properties. Those are a pseudo-property that turns the clip off when
 * reset, plus every property listed in the clip's metadata, reached by reflection. New clips are
 * created with no extrapolation on either side.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a track item that plays animation clips.
    /// </summary>
    public class ExternalAnimationTrack : ActionTrack<ExternalAnimator, ExternalAnimationClip>
    {
        /// <summary>
        /// Serialized; filled lazily by Internal_GetClipName when empty.
        /// </summary>
        [SerializeField]
        private string _clipName;

        /// <summary>
        /// The name of the animation clip being played.
        /// </summary>
        public string ClipName
        {
            get => Internal_GetClipName();
            set => Internal_SetClipName(value);
        }

        protected override TimelineClip CreateClip(string clipName, float start, float duration)
        {
            var clip = (ExternalAnimationClip)base.CreateClip(clipName, start, duration);
            // New clips get LoopMode.None on both sides.
            clip.PostExtrapolate = clip.PreExtrapolate = LoopMode.None;
            return clip;
        }

        protected override IEnumerable<AnimatedProperty> Internal_CollectAnimatedProperties()
        {
            // Checks the field rather than ClipName, so an empty name yields nothing here and the
            // first-clip fallback is not triggered.
            if (string.IsNullOrEmpty(_clipName))
            {
                yield break;
            }

            var clipMeta = Target.GetInfo(ClipName);
            // The captured default is false, and applying it deactivates the clip regardless of
            // the value passed.
            yield return new AnimatedProperty(Target, ClipName, () => false, _ => Target.SetActive(ClipName, false));

            // Each target and property id in the clip metadata becomes a reflection-based
            // AnimatedProperty.
            foreach (var entry in clipMeta.Targets)
            {
                var target = entry.Target;
                foreach (var propId in entry.Properties)
                {
                    yield return new AnimatedProperty(target, propId);
                }
            }
        }


        private void Internal_SetClipName(string clipName)
        {
            // Stored first, so CollectAnimatedProperties sees the new name.
            _clipName = clipName;
            // Need to track the right animation props
            CollectAnimatedProperties();
        }

        private string Internal_GetClipName()
        {
            // Only an empty name triggers the lookup; once set, GetClips is not called again.
            if (string.IsNullOrEmpty(_clipName))
            {
                var clipsInfo = Target.GetClips();
                // Avoid accessing this property multiple time during player update
                if (clipsInfo.Count > 0)
                {
                    // Takes the first clip. With no clips, the name stays empty and is returned as
                    // it is.
                    _clipName = clipsInfo[0].name;
                }
            }
            return _clipName;
        }
    }
}
