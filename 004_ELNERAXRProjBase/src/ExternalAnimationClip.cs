using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a clip track item that plays an animation clip.
    /// </summary>
    public class ExternalAnimationClip : LoopableClip {
        /// <summary>
        /// By default the clip does not loop or hold outside its range.
        /// </summary>
        protected override LoopMode DefaultExtrapolation => LoopMode.None;
    }
}
