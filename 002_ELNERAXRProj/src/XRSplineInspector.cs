/*
 * Point inspector for XRSpline that maps the base class's point accessors onto the spline's own
 * methods. It turns off line drawing, so new points come from a Shift+Ctrl+click shortcut in
 * Update instead of clicks on lines. Deletion removes the control point objects through the scene
 * manager, in a single undo group.
 */
using System.Linq;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// <see cref="GenericPointInspector{T}"/>
    /// </summary>
    [InspectorFor(typeof(XRSpline))]
    public class XRSplineInspector : GenericPointInspector<XRSpline>
    {
        [Inject] private EditorSceneManager _sceneManager;

        private CameraViewport Viewport => CameraViewport.Current;
        private FluffyUnderware.Curvy.CurvySpline Spline => FirstTarget.Curve;

        protected override void Internal_Build()
        {
            // The spline properties are added before the base class's Edit and StopEdit buttons.
            // Width is shown only while Draw is set.
            AddProperty<GenericProperty<bool>>(nameof(XRSpline.Closed));
            AddProperty<GenericProperty<bool>>(nameof(XRSpline.Draw));
            AddProperty<GenericProperty<bool>>(nameof(XRSpline.AlignmentView));
            AddProperty<NumberProperty>(nameof(XRSpline.Width), condition: Draw);

            base.Internal_Build();
        }

        protected override void Update()
        {
            // The shortcut below is checked after base.Update, whether or not editing is active,
            // because the base class's early return only leaves its own method.
            base.Update();
            bool shift = Input.GetKey(KeyCode.LeftShift);
            bool control = Input.GetKey(KeyCode.LeftControl);
            bool leftClick = Input.GetMouseButtonDown(0);

            if (shift && control && leftClick)
            {
                Transform splineTransform = FirstTarget.transform;

                // A new point goes right after the selected point when exactly one is selected,
                // and otherwise at the end. Example: selection {2} inserts at index 3.
                int lastIndex = GetPointCount();
                if (SelectedPoints.Count == 1)
                {
                    lastIndex = SelectedPoints.First() + 1;
                }

                Ray ray = Viewport.GetWorldRay(Input.mousePosition);

                // The click is placed on the first physics collider hit. With no hit, it is placed
                // on the plane through the spline's origin that faces the spline's forward axis.
                // If the ray misses that plane too, no point is added.
                if (Physics.Raycast(ray, out RaycastHit hit))
                {
                    Vector3 localHit = splineTransform.InverseTransformPoint(hit.point);
                    AddControlPoint(lastIndex, localHit);
                }
                else
                {
                    var plane = new Plane(splineTransform.forward, splineTransform.position);
                    if (plane.Raycast(ray, out float hitDist))
                    {
                        Vector3 localHit = splineTransform.InverseTransformPoint(ray.GetPoint(hitDist));
                        AddControlPoint(lastIndex, localHit);
                    }
                }
            }
        }

        protected override int GetPointCount() => Spline.ControlPointCount;
        protected override Vector3 GetPoint(int index) => FirstTarget.GetPoint(index);
        protected override void SetPoint(int index, Vector3 point) => FirstTarget.SetPoint(index, point);
        protected override void InsertPoint(int index, Vector3 point) => FirstTarget.InsertPoint(index, point);
        protected override void RemovePoint(int index) => FirstTarget.RemovePoint(index);
        protected override System.Collections.Generic.IReadOnlyList<Vector3> GetPoints() => FirstTarget.GetPoints();

        protected override void SetPoints(System.Collections.Generic.IEnumerable<Vector3> points) =>
            FirstTarget.SetPoints(points);

        protected override void DeleteSelection()
        {
            // Both the deletion of the control point objects and the cleared selection go into one
            // undo group, so a single undo brings back both.
            using (_undo.BeginGroupScope())
            {
                var points = SelectedPoints.Select(p => FirstTarget.Curve[p].transform).ToList();
                _sceneManager.DeleteObjects(points);

                StoreSelection();
                UndoableApplySelection(new System.Collections.Generic.List<int>());
            }
        }

        protected override int MinPointCount => 2;
        protected override bool IsClosed() => FirstTarget.Closed;
        protected override bool ShouldDrawLines() => false;
        protected override void Refresh() { }

        private bool Draw(object instance) => Cast(instance).Draw;
    }
}
