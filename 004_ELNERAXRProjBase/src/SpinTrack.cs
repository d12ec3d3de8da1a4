/*
 * Track of spin clips on an AxisTransform. A new clip gets defaults from the target's mesh bounds:
 * the spin axis is the longest scaled side, and the arrow size is four times the longest of the
 * other two sides. LocalRotation is the only property reported as animated.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class SpinTrack : ActionTrack<AxisTransform, SpinClip>
    {
        protected override TimelineClip CreateClip(string clipName, float start, float duration)
        {
            Transform targetTransform = Target.transform;
            float gizmoSize;
            TransformAxis axis = CalculateAxis(targetTransform, out gizmoSize);
            
            SpinClip clip = (SpinClip)base.CreateClip(clipName, start, duration);
            clip.Axis = axis;
            clip.Invert = false;
            // New clips start with three turns, not inverted.
            clip.Turns = 3;
            clip.ArrowData.Size = gizmoSize;
            return clip;
        }
        
        TransformAxis CalculateAxis(Transform target, out float size)
        {
            var bounds = target.CalculatePreciseMeshBounds(Space.Self);
            Vector3 scaledSize = bounds.size;
            // Multiplied by lossyScale so each side reflects its world size.
            scaledSize = Vector3.Scale(scaledSize, target.lossyScale);
            
            // Get major axis
            int axis = 0;

            // On a tie the lower axis stays; e.g. sizes (2, 5, 5) pick Y.
            for (int i = 1; i < 3; i++)
            {
                if (scaledSize[i] > scaledSize[axis])
                {
                    axis = i;
                }
            }
            
            // Get size (largest size of the other two axii)
            size = GetSizeAxis(axis, scaledSize) * 4;
            return (TransformAxis)axis;
        }

        /// <summary>
        /// E.g. axis Y with sizes (2, 5, 3) returns 3, giving an arrow size of 12.
        /// </summary>
        float GetSizeAxis(int axis, Vector3 boundsSize)
        {
            switch (axis)
            {
                case 0:
                    return Mathf.Max(boundsSize.y, boundsSize.z);
                case 1:
                    return Mathf.Max(boundsSize.x, boundsSize.z);
                default:
                    return Mathf.Max(boundsSize.x, boundsSize.y);
            }
        }
        
        protected override IEnumerable<string> Internal_GetAnimatedPropertyNames()
        {
            yield return "LocalRotation";
        }
    }
}
