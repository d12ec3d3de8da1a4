// Stand-in for UnityEngine.AnimationClip: an imported clip's name and length; no curves are kept or sampled.
namespace UnityEngine
{
    public partial class AnimationClip : Object
    {
        /// <summary>The clip's length in seconds, as the importer read it.</summary>
        public float length { get; set; }
    }
}
