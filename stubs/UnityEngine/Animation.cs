// Stand-in for UnityEngine.Animation (the legacy animation component): it keeps its clips by name;
// nothing plays (the stand-in engine's clips keep no curves).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animation : Behaviour
    {
        private readonly List<string> _names = new List<string>();
        private readonly List<AnimationClip> _clips = new List<AnimationClip>();

        public bool playAutomatically { get; set; } = true;

        /// <summary>A clip added under a name already used replaces the earlier one.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            var i = _names.IndexOf(newName);
            if (i >= 0)
            {
                _clips[i] = clip;
                return;
            }

            _names.Add(newName);
            _clips.Add(clip);
        }

        public AnimationClip GetClip(string name)
        {
            var i = _names.IndexOf(name);
            return i >= 0 ? _clips[i] : null;
        }
    }
}
