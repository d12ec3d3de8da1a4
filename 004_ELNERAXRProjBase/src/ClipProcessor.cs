using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Plays clips of type TClip held by tracks of type TTrack on their TTarget.
    /// </summary>
    public abstract class ClipProcessor<TTrack, TClip, TTarget> : IClipProcessor, IAnimationItemProcessor
        where TTrack : ActionTrack<TTarget, TClip>
        where TClip : TimelineClip
        where TTarget : Component
    {
        /// <summary>
        /// By default a clip acts only inside its range (normalized time from 0 to 1).
        /// </summary>
        protected virtual bool ShouldEvaluate(TClip clip, PlayerState state, ref float normalizedTime)
        {
            return normalizedTime >= 0f && normalizedTime <= 1f;
        }

        protected abstract void Internal_Evaluate(TTrack track, TClip clip, float normalizedTime, PlayerState state);

        protected virtual void OnEnter(TTrack track, TClip clip, float normalizedTime)
        {
        }

        protected virtual void OnExit(TTrack track, TClip clip, float normalizedTime)
        {
        }

        protected virtual void Invert(TClip clip)
        {
        }

        void IClipProcessor.OnEnter(ActionTrack track, TimelineClip clip, float normalizedTime) =>
            OnEnter((TTrack)track, (TClip)clip, normalizedTime);

        void IClipProcessor.OnExit(ActionTrack track, TimelineClip clip, float normalizedTime) =>
            OnExit((TTrack)track, (TClip)clip, normalizedTime);

        /// <summary>
        /// Nothing happens without a target, or when the clip says it should not act at this time.
        /// </summary>
        void IClipProcessor.Evaluate(ActionTrack track, TimelineClip clip, float normalizedTime, PlayerState state)
        {
            var typedTrack = (TTrack)track;
            var typedClip = (TClip)clip;
            if (typedTrack.Target == null || !ShouldEvaluate(typedClip, state, ref normalizedTime))
            {
                return;
            }

            Internal_Evaluate(typedTrack, typedClip, normalizedTime, state);
        }

        void IClipProcessor.Invert(TimelineClip clip) => Invert((TClip)clip);
    }
}
