// Stand-in for Curvy Splines (FluffyUnderware.Curvy), a paid spline engine: a smooth curve through
// the CurvySplineSegment children of its object, in their order (cubic pieces with Catmull-Rom
// handles by default), open or closed, measured by arc length, with an up vector carried along it
// without twisting. Positions are in the spline's local space unless Space.World is asked for.
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySpline : MonoBehaviour
    {
        private const int SamplesPerSegment = 32;

        [SerializeField]
        private bool _closed;

        private readonly List<CurvySplineSegment> _controlPoints = new List<CurvySplineSegment>();
        private Vector3[] _points = new Vector3[0];
        private float[] _handles = new float[0];
        private bool _builtClosed;
        private int _segmentCount;
        private Vector3[] _samples = new Vector3[0];
        private Vector3[] _ups = new Vector3[0];
        private float[] _distances = new float[0];

        /// <summary>
        /// A closed spline goes on from its last control point back to its first.
        /// </summary>
        public bool Closed
        {
            get => _closed;
            set => _closed = value;
        }

        public List<CurvySplineSegment> ControlPointsList
        {
            get
            {
                Refresh();
                return _controlPoints;
            }
        }

        public int ControlPointCount => ControlPointsList.Count;

        public CurvySplineSegment this[int index] => ControlPointsList[index];

        /// <summary>
        /// The length of the curve, in the spline's local units.
        /// </summary>
        public float Length
        {
            get
            {
                Refresh();
                return _distances.Length == 0 ? 0f : _distances[_distances.Length - 1];
            }
        }

        /// <summary>
        /// The position (TF, 0 at the start, 1 at the end) at a distance along the curve, the
        /// distance first brought onto the curve as the clamping says.
        /// </summary>
        public float DistanceToTF(float distance, CurvyClamping clamping = CurvyClamping.Clamp)
        {
            Refresh();
            return _segmentCount == 0 ? 0f : DistanceToU(ClampDistance(distance, clamping)) / _segmentCount;
        }

        public Vector3 InterpolateByDistance(float distance, Space space = Space.Self)
        {
            Refresh();
            var local = PositionAt(DistanceToU(ClampDistance(distance, CurvyClamping.Clamp)));
            return space == Space.World ? transform.TransformPoint(local) : local;
        }

        /// <summary>
        /// The unit direction of the curve at a distance along it; forward where it has none.
        /// </summary>
        public Vector3 GetTangentByDistance(float distance, Space space = Space.Self)
        {
            Refresh();
            var local = TangentAt(DistanceToU(ClampDistance(distance, CurvyClamping.Clamp)));
            return space == Space.World ? transform.TransformDirection(local) : local;
        }

        /// <summary>
        /// The up vector at a TF, taken between the nearest approximation points.
        /// </summary>
        public Vector3 GetOrientationUpFast(float tf, Space space = Space.Self)
        {
            Refresh();
            var local = Vector3.up;
            if (_ups.Length > 1)
            {
                var position = Mathf.Clamp01(tf) * (_ups.Length - 1);
                var index = Mathf.Min((int)position, _ups.Length - 2);
                local = Vector3.Lerp(_ups[index], _ups[index + 1], position - index).normalized;
            }
            else if (_ups.Length == 1)
            {
                local = _ups[0];
            }

            return space == Space.World ? transform.TransformDirection(local) : local;
        }

        /// <summary>
        /// Points along the curve, a fixed number per segment, from its start to its end.
        /// </summary>
        public Vector3[] GetApproximation(Space space = Space.Self)
        {
            Refresh();
            var points = (Vector3[])_samples.Clone();
            if (space == Space.World)
            {
                for (var i = 0; i < points.Length; i++)
                {
                    points[i] = transform.TransformPoint(points[i]);
                }
            }

            return points;
        }

        /// <summary>
        /// The up vector at each point of <see cref="GetApproximation"/>.
        /// </summary>
        public Vector3[] GetApproximationUpVectors(Space space = Space.Self)
        {
            Refresh();
            var ups = (Vector3[])_ups.Clone();
            if (space == Space.World)
            {
                for (var i = 0; i < ups.Length; i++)
                {
                    ups[i] = transform.TransformDirection(ups[i]);
                }
            }

            return ups;
        }

        /// <summary>
        /// Gathers the control points and, when they or their settings changed, measures the curve again.
        /// </summary>
        private void Refresh()
        {
            _controlPoints.Clear();
            for (var i = 0; i < transform.childCount; i++)
            {
                var segment = transform.GetChild(i).GetComponent<CurvySplineSegment>();
                if (segment != null)
                {
                    _controlPoints.Add(segment);
                }
            }

            var changed = _builtClosed != _closed || _points.Length != _controlPoints.Count;
            for (var i = 0; !changed && i < _points.Length; i++)
            {
                changed = _points[i] != _controlPoints[i].transform.localPosition
                          || _handles[i] != _controlPoints[i].AutoHandleDistance;
            }

            if (changed)
            {
                Build();
            }
        }

        private void Build()
        {
            var count = _controlPoints.Count;
            _points = new Vector3[count];
            _handles = new float[count];
            for (var i = 0; i < count; i++)
            {
                _points[i] = _controlPoints[i].transform.localPosition;
                _handles[i] = _controlPoints[i].AutoHandleDistance;
            }

            _builtClosed = _closed;
            _segmentCount = count < 2 ? 0 : (_closed ? count : count - 1);
            var sampleCount = count == 0 ? 0 : _segmentCount * SamplesPerSegment + 1;
            _samples = new Vector3[sampleCount];
            _distances = new float[sampleCount];
            _ups = new Vector3[sampleCount];
            var previousTangent = Vector3.zero;
            for (var k = 0; k < sampleCount; k++)
            {
                var u = (float)k / SamplesPerSegment;
                _samples[k] = PositionAt(u);
                _distances[k] = k == 0 ? 0f : _distances[k - 1] + Vector3.Distance(_samples[k - 1], _samples[k]);

                // The up vector turns with the tangent from one point to the next, starting from the
                // spline's up.
                var tangent = TangentAt(u);
                var up = k == 0 ? Vector3.up : Quaternion.FromToRotation(previousTangent, tangent) * _ups[k - 1];
                up -= Vector3.Dot(up, tangent) * tangent;
                if (up.sqrMagnitude < 1e-8f)
                {
                    up = Vector3.Cross(tangent, Vector3.right);
                }

                _ups[k] = up.normalized;
                previousTangent = tangent;
            }
        }

        private float ClampDistance(float distance, CurvyClamping clamping)
        {
            var length = _distances.Length == 0 ? 0f : _distances[_distances.Length - 1];
            if (length <= 0f)
            {
                return 0f;
            }

            switch (clamping)
            {
                case CurvyClamping.Loop:
                    return Mathf.Repeat(distance, length);
                case CurvyClamping.PingPong:
                    return Mathf.PingPong(distance, length);
                default:
                    return Mathf.Clamp(distance, 0f, length);
            }
        }

        /// <summary>
        /// The curve parameter (segment index plus the fraction of that segment) at a distance
        /// already on the curve, found in the table of measured approximation points.
        /// </summary>
        private float DistanceToU(float distance)
        {
            var last = _distances.Length - 1;
            if (last < 1)
            {
                return 0f;
            }

            int low = 0, high = last;
            while (high - low > 1)
            {
                var middle = (low + high) / 2;
                if (_distances[middle] <= distance)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }

            var span = _distances[high] - _distances[low];
            var fraction = span > 0f ? Mathf.Clamp01((distance - _distances[low]) / span) : 0f;
            return (low + fraction) / SamplesPerSegment;
        }

        private Vector3 PositionAt(float u)
        {
            if (_points.Length == 0)
            {
                return Vector3.zero;
            }

            if (_segmentCount == 0)
            {
                return _points[0];
            }

            GetSegment(u, out var a, out var c1, out var c2, out var b, out var t);
            var s = 1f - t;
            return s * s * s * a + 3f * s * s * t * c1 + 3f * s * t * t * c2 + t * t * t * b;
        }

        private Vector3 TangentAt(float u)
        {
            if (_segmentCount == 0)
            {
                return Vector3.forward;
            }

            GetSegment(u, out var a, out var c1, out var c2, out var b, out var t);
            var s = 1f - t;
            var derivative = 3f * s * s * (c1 - a) + 6f * s * t * (c2 - c1) + 3f * t * t * (b - c2);
            if (derivative.sqrMagnitude < 1e-10f)
            {
                derivative = b - a;
            }

            return derivative.sqrMagnitude < 1e-10f ? Vector3.forward : derivative.normalized;
        }

        /// <summary>
        /// The cubic Bezier piece that the parameter falls in: its ends, its two handles, and the
        /// parameter within it.
        /// </summary>
        private void GetSegment(float u, out Vector3 a, out Vector3 c1, out Vector3 c2, out Vector3 b, out float t)
        {
            var segment = Mathf.Clamp((int)u, 0, _segmentCount - 1);
            t = Mathf.Clamp01(u - segment);
            var next = (segment + 1) % _points.Length;
            a = _points[segment];
            b = _points[next];
            c1 = a + Direction(segment) * (_handles[segment] / 2f);
            c2 = b - Direction(next) * (_handles[next] / 2f);
        }

        /// <summary>
        /// From a point's previous neighbour to its next; an open spline's ends mirror their one
        /// neighbour.
        /// </summary>
        private Vector3 Direction(int index)
        {
            var count = _points.Length;
            var point = _points[index];
            Vector3 previous, next;
            if (_closed)
            {
                previous = _points[(index + count - 1) % count];
                next = _points[(index + 1) % count];
            }
            else
            {
                previous = index > 0 ? _points[index - 1] : 2f * point - _points[index + 1];
                next = index < count - 1 ? _points[index + 1] : 2f * point - _points[index - 1];
            }

            return next - previous;
        }
    }
}
