// Stand-in for UnityEngine.AnimationState: a clip's play state (on or off, and its clock); nothing is posed.
namespace UnityEngine
{
    public partial class AnimationState
    {
        public AnimationState(AnimationClip clip)
        {
            this.clip = clip;
            name = clip.name;
        }

        public AnimationClip clip { get; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float length => clip.length;

        public float normalizedTime
        {
            get => length > 0f ? time / length : 0f;
            set => time = value * length;
        }
    }
}
