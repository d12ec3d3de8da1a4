/*
 * Moves a track's AxisTransform along a clip's Curvy spline: normalized time becomes a distance
 * along the spline, and the target is placed at that point. Its rotation makes the clip's chosen
 * forward and up axes follow the spline's tangent and up. Evaluation does nothing without a
 * spline, or when forward and up name the same axis, which gives no valid basis.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(SplineClip))]
    public class SplineClipProcessor : LoopableClipProcessor<SplineTrack, SplineClip, AxisTransform>
    {
        protected override void Internal_Evaluate(SplineTrack track, SplineClip clip, float normalizedTime,
            PlayerState state)
        {
            AxisTransform target = track.Target;

            if (clip.Spline == null)
            {
                return;
            }

            if (clip.UpAxis == clip.ForwardAxis)
            {
                return;
            }

            CurvySpline curvySpline = clip.Spline.Curve;
            // For example, time 0.25 on a spline 40 units long gives a distance of 10.
            float distance = normalizedTime * curvySpline.Length;
            
            Vector3 vector = Vector3.zero;
                    // Unit vectors along the chosen axes, negated when the clip asks for
                    // inversion.
                    vector[(int)clip.ForwardAxis] = 1;

            Vector3 vector2 = Vector3.zero;
                    vector2[(int)clip.UpAxis] = 1;

            if (clip.InvertForward)
            {
                vector *= -1;
            }
            
            if (clip.InvertUp)
            {
                vector2 *= -1;
            }
            
            InterpolateByDistance(distance, curvySpline, 
                out Vector3 position, 
                out Quaternion rotation,
                vector,
                vector2);

            Transform targetTransform = target.transform;
            targetTransform.position = position;
            targetTransform.rotation = rotation;
        }

        void InterpolateByDistance(float distance, CurvySpline path, out Vector3 pos, out Quaternion orientation, Vector3 forwardAxis, Vector3 upAxis)
        {
            Transform transform = path.transform;
            // Sampled in the spline's local space, then moved to world space by the spline's
            // transform.
            pos = path.InterpolateByDistance(distance, Space.Self);
            pos = transform.TransformPoint(pos);

            // The up vector is read by the TF found with loop clamping, while the tangent is read
            // by distance directly.
            float adjustedDistance = path.DistanceToTF(distance, CurvyClamping.Loop);
            Vector3 forward = path.GetTangentByDistance(distance, Space.Self);
            Vector3 up = path.GetOrientationUpFast(adjustedDistance, Space.Self);

            // Undoes the rotation that takes Z and Y onto the chosen axes; for forward X and up Y
            // it is a -90 degree turn about Y, so the target's X ends up on the tangent.
            Quaternion localCentralize = Quaternion.Inverse(Quaternion.LookRotation(forwardAxis, upAxis));
            
            
            orientation = Quaternion.LookRotation(forward, up);
            // The spline transform's rotation takes the local orientation into world space.
            orientation = transform.rotation * orientation * localCentralize;
        }
    }
}
