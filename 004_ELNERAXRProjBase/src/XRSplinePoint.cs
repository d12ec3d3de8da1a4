using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using FluffyUnderware.Curvy;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A control point of an <see cref="XRSpline"/>: a child object of the spline that the curve
    /// passes through, with the drawn line's width and the curve's handle length at it.
    /// </summary>
    [RequireComponent(typeof(CurvySplineSegment))]
    public class XRSplinePoint : XRNode, IPropertiesSerializationCallbacks
    {
        [SerializeField]
        private float _widthMultiplier = 1f;

        [SerializeField]
        private float _handlerDistance = 1f / 3f;

        public CurvySplineSegment Segment => gameObject.GetOrCreateComponent<CurvySplineSegment>();

        /// <summary>
        /// The spline's width at this point is XRSpline.Width times this.
        /// </summary>
        public float WidthMultiplier
        {
            get => _widthMultiplier;
            set => _widthMultiplier = value;
        }

        /// <summary>
        /// How far the curve's handles reach towards the neighbouring points (see
        /// CurvySplineSegment.AutoHandleDistance); 0 makes the curve straight here.
        /// </summary>
        public float HandlerDistance
        {
            get => _handlerDistance;
            set
            {
                _handlerDistance = value;
                Segment.AutoHandleDistance = value;
            }
        }

        private void Awake()
        {
            Segment.AutoHandleDistance = _handlerDistance;
        }

        public void BeforeSerialize()
        {
        }

        public void AfterDeserialize()
        {
            Segment.AutoHandleDistance = _handlerDistance;
        }
    }
}
