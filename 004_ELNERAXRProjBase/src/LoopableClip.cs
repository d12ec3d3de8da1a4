/*
 * Base for clips whose time outside their own range can be repeated, storing one LoopMode for the
 * time before the clip and one for after. Pre starts at the enum's default value, while post
 * starts at Clamp, the same as DefaultExtrapolation.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public abstract class LoopableClip : TimelineClipWithExtrapolation<LoopMode>
    {
        [SerializeField]
        LoopMode _preExtrapolate;
        
        [SerializeField]
        LoopMode _postExtrapolate = LoopMode.Clamp;

        public override LoopMode PostExtrapolate
        {
            get => _postExtrapolate;
            set => _postExtrapolate = value;
        }

        public override LoopMode PreExtrapolate
        {
            get => _preExtrapolate;
            set => _preExtrapolate = value;
        }

        protected override LoopMode DefaultExtrapolation => LoopMode.Clamp;
    }
}
