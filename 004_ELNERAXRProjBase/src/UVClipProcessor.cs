using UnityEngine;

namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(UVClip))]
    public class UVClipProcessor : LoopableClipProcessor<UVTrack, UVClip, XRRenderer>
    {
        private static readonly int BaseMapId = Shader.PropertyToID("_BaseMap");

        /// <summary>
        /// Every material's base map takes the offset between the clip's start and end values.
        /// </summary>
        protected override void Internal_Evaluate(UVTrack track, UVClip clip, float normalizedTime, PlayerState state)
        {
            var offset = new Vector2(Mathf.LerpUnclamped(clip.StartU, clip.EndU, normalizedTime),
                Mathf.LerpUnclamped(clip.StartV, clip.EndV, normalizedTime));
            foreach (var material in track.Target.Materials)
            {
                material.SetTextureOffset(BaseMapId, offset);
            }
        }
    }
}
