using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using FluffyUnderware.Curvy;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A path in the scene: a curve through its <see cref="XRSplinePoint"/> children, in their
    /// order, that objects can follow (<see cref="SplineClip"/>) and that can be drawn as a line.
    /// Points are given in the spline's local space.
    /// </summary>
    [RequireComponent(typeof(CurvySpline))]
    [LibraryId("Spline")]
    [DefaultFolder("Splines")]
    public class XRSpline : LibraryObject, IPropertiesSerializationCallbacks
    {
        [SerializeField]
        private bool _closed;

        [SerializeField]
        private bool _draw;

        [SerializeField]
        private float _width = 0.05f;

        [SerializeField]
        private bool _alignmentView = true;

        private LineRenderer _line;

        public CurvySpline Curve => gameObject.GetOrCreateComponent<CurvySpline>();

        /// <summary>
        /// A closed spline goes on from its last point back to its first.
        /// </summary>
        public bool Closed
        {
            get => _closed;
            set
            {
                _closed = value;
                Curve.Closed = value;
            }
        }

        /// <summary>
        /// Whether the curve is drawn as a line in the scene.
        /// </summary>
        public bool Draw
        {
            get => _draw;
            set => _draw = value;
        }

        /// <summary>
        /// The width of the drawn line, multiplied at each point by its WidthMultiplier.
        /// </summary>
        public float Width
        {
            get => _width;
            set => _width = value;
        }

        /// <summary>
        /// The drawn line faces the camera; otherwise it lies in the spline's own plane.
        /// </summary>
        public bool AlignmentView
        {
            get => _alignmentView;
            set => _alignmentView = value;
        }

        private void Awake()
        {
            Curve.Closed = _closed;
        }

        private void LateUpdate()
        {
            UpdateLine();
        }

        public int PointCount => Curve.ControlPointCount;

        public XRSplinePoint GetSplinePoint(int index) => Curve[index].GetComponent<XRSplinePoint>();

        public Vector3 GetPoint(int index) => Curve[index].transform.localPosition;

        public void SetPoint(int index, Vector3 point) => Curve[index].transform.localPosition = point;

        public IReadOnlyList<Vector3> GetPoints() =>
            Curve.ControlPointsList.Select(p => p.transform.localPosition).ToList();

        /// <summary>
        /// Moves the points to the given positions, adding or removing points at the end so that
        /// there are as many.
        /// </summary>
        public void SetPoints(IEnumerable<Vector3> points)
        {
            var list = points.ToList();
            while (PointCount > list.Count)
            {
                RemovePoint(PointCount - 1);
            }

            for (var i = 0; i < list.Count; i++)
            {
                if (i < PointCount)
                {
                    SetPoint(i, list[i]);
                }
                else
                {
                    AddPoint(list[i]);
                }
            }
        }

        public XRSplinePoint AddPoint(Vector3 point) => InsertPoint(PointCount, point);

        /// <summary>
        /// Creates a point object under the spline, placed so that it comes at the index in the
        /// curve's order.
        /// </summary>
        public XRSplinePoint InsertPoint(int index, Vector3 point)
        {
            var points = Curve.ControlPointsList;
            var siblingIndex = index < points.Count
                ? points[index].transform.GetSiblingIndex()
                : (points.Count > 0 ? points[points.Count - 1].transform.GetSiblingIndex() + 1 : transform.childCount);

            var splinePoint = New<XRSplinePoint>("Point");
            var pointTransform = splinePoint.transform;
            pointTransform.SetParent(transform, false);
            pointTransform.SetSiblingIndex(siblingIndex);
            pointTransform.localPosition = point;
            return splinePoint;
        }

        public void RemovePoint(int index)
        {
            var point = Curve[index].gameObject;
            point.transform.SetParent(null);
            Destroy(point);
        }

        /// <summary>
        /// Keeps the line of a drawn spline on the curve; a spline that is not drawn has its line
        /// turned off.
        /// </summary>
        private void UpdateLine()
        {
            if (_line == null)
            {
                if (!_draw)
                {
                    return;
                }

                _line = gameObject.GetOrCreateComponent<LineRenderer>();
            }

            _line.enabled = _draw;
            if (!_draw)
            {
                return;
            }

            var shape = Curve.GetApproximation(Space.World);
            _line.useWorldSpace = true;
            _line.alignment = _alignmentView ? LineAlignment.View : LineAlignment.TransformZ;
            _line.positionCount = shape.Length;
            _line.SetPositions(shape);
            _line.widthMultiplier = _width;

            // The width goes from each point's multiplier to the next, the points spread evenly
            // along the line; a closed line ends at its first point's.
            var points = Curve.ControlPointsList;
            var segments = points.Count < 2 ? 1 : (_closed ? points.Count : points.Count - 1);
            var keys = new List<Keyframe>();
            for (var i = 0; i <= points.Count; i++)
            {
                if (i == points.Count && !(_closed && points.Count > 1))
                {
                    break;
                }

                var splinePoint = points[i % points.Count].GetComponent<XRSplinePoint>();
                keys.Add(new Keyframe((float)i / segments, splinePoint != null ? splinePoint.WidthMultiplier : 1f));
            }

            _line.widthCurve = new AnimationCurve(keys.ToArray());
        }

        public void BeforeSerialize()
        {
        }

        public void AfterDeserialize()
        {
            Curve.Closed = _closed;
        }
    }
}
