/*
 * Represents a clip whose pre-extrapolation setting disagrees with the checker's rule, and keeps
 * the clip so that setting can be flipped.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class PreExtrapolationError : IAnimationError
    {
        private readonly TimelineClipWithExtrapolation _clip;
        
        public IClipAnalysisData Data { get; }

        public PreExtrapolationError(ExtrapolationAnalysisData data)
        {
            Data = data;
            _clip = data.ExtrapolationClip;
        }

        public void Fix()
        {
            // Toggling is enough because the checker reports only clips whose flag differs from
            // the required value.
            _clip.SetPreExtrapolationEnabled(!_clip.HasPreExtrapolation);
        }
    }
}
