// Stand-in for Curvy Splines (FluffyUnderware.Curvy), a paid spline engine: a control point of a
// CurvySpline, a child object of the spline whose local position the curve passes through.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySplineSegment : MonoBehaviour
    {
        [SerializeField]
        private float _autoHandleDistance = 1f / 3f;

        /// <summary>
        /// How far the curve's handles at this point reach towards its neighbours: each handle is
        /// the point plus or minus (next - previous) * AutoHandleDistance / 2. A third gives a
        /// Catmull-Rom curve; 0 gives straight lines.
        /// </summary>
        public float AutoHandleDistance
        {
            get => _autoHandleDistance;
            set => _autoHandleDistance = value;
        }
    }
}
