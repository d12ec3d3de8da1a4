/*
 * Clip that moves its target along an XRSpline, choosing which local axes of the target serve as
 * forward and up along the path and whether each is flipped.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class SplineClip : LoopableClip
    {
        [SerializeField]
        private XRSpline _spline;
        /// <summary>
        /// Forward and up must differ; the processor skips evaluation when they are equal.
        /// </summary>
        public TransformAxis ForwardAxis = TransformAxis.Z;
        public TransformAxis UpAxis = TransformAxis.Y;
        
        [SerializeField]
        private bool _invertForward;
        
        [SerializeField]
        private bool _invertUp;

        public bool InvertForward
        {
            get => _invertForward;
            set => _invertForward = value;
        }

        public bool InvertUp
        {
            get => _invertUp;
            set => _invertUp = value;
        }

        public XRSpline Spline
        {
            get => _spline;
            set => _spline = value;
        }

        public SplineClip()
        {

        }

        public SplineClip(XRSpline spline, TransformAxis forwardAxis, TransformAxis upAxis)
        {
            Spline = spline;
            ForwardAxis = forwardAxis;
            UpAxis = upAxis;
        }
    }
}
