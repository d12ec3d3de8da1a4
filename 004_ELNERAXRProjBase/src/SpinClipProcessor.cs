/*
 * Turns a spin clip's normalized time into a rotation of the target and manages the lifetime of
 * the clip's arrow gizmo. Because it extends the loopable processor, times beyond the clip are
 * folded by the clip's loop modes before the angle is computed.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(SpinClip))]
    public class SpinClipProcessor : LoopableClipProcessor<SpinTrack, SpinClip, AxisTransform>
    {
        [Inject]
        IXRPoolService _pool;
        protected override void Internal_Evaluate(SpinTrack track, SpinClip clip, float normalizedTime, PlayerState state)
        {
            // Rotate the object over the chosen loops and axis
            float angle = 360 * (clip.Turns) * normalizedTime;

            Vector3 vector = Vector3.zero;
            vector[(int)clip.Axis] = 1;

            // Without Invert the spin is negative about the axis; Invert makes it positive.
            if (!clip.Invert)
            {
                vector *= -1;
            }

            // The spin is applied after the initial rotation, so it turns about the axis as seen
            // in the initially rotated frame.
            track.Target.LocalRotation = Quaternion.Euler(clip.InitialRotation) * Quaternion.Euler(vector * angle);
        }

        protected override void OnEnter(SpinTrack track, SpinClip clip, float normalizedTime)
        {
            base.OnEnter(track, clip, normalizedTime);
            
            // Nothing to do when a gizmo already exists or the arrow is hidden.
            if (clip.Gizmo != null || !clip.ArrowData.Show)
            {
                return;
            }
            
            // SetTarget runs before Refresh because Refresh writes offsets to the constraint
            // source it adds.
            clip.Gizmo = _pool.Spawn<SpinArrowGizmo>();
            clip.Gizmo.SetTarget(track.Target);
            clip.Gizmo.Refresh(clip.Axis, clip.Invert, clip.ArrowData);
        }

        protected override void OnExit(SpinTrack track, SpinClip clip, float normalizedTime)
        {
            base.OnExit(track, clip, normalizedTime);
            
            if (clip.Gizmo == null)
            {
                return;
            }
            
            // Returned to the pool and cleared so the next enter spawns a new one.
            _pool.DisposeObject(clip.Gizmo);
            clip.Gizmo = null;
        }

        protected override void Invert(SpinClip clip)
        {
            clip.Invert = !clip.Invert;
        }
    }
}
