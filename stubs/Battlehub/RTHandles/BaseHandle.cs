// Stand-in for Battlehub RTHandles' transform handles: nothing is drawn, but a handle is picked
// and dragged with the mouse as the real one is. Each axis is a segment ScreenSize pixels long from
// the pivot (the targets' centre, or the first target, as RuntimeTools.PivotMode says) along the
// world's or the first target's axes (RuntimeTools.PivotRotation); a press within SelectionMargin
// pixels of one begins a drag that moves, turns or scales the targets until the button is released.
// An axis that a target's LockAxes locks leaves that target alone.
using System.Linq;
using Battlehub.RTCommon;
using UnityEngine;
using UnityEngine.Events;

namespace Battlehub.RTHandles
{
    public enum RuntimeHandleAxis { None, X, Y, Z }

    public abstract class BaseHandle : MonoBehaviour
    {
        /// <summary>The viewport's camera; the main camera when unset.</summary>
        public Camera Camera;
        public float ScreenSize = 100f;
        public float SelectionMargin = 10f;

        public UnityEvent BeginDragEvent = new UnityEvent();
        public UnityEvent DragEvent = new UnityEvent();
        public UnityEvent EndDragEvent = new UnityEvent();

        public Transform[] Targets { get; set; }
        public bool IsDragging { get; private set; }
        public RuntimeHandleAxis SelectedAxis { get; private set; }

        protected RuntimeTools Tools => IOC.Resolve<IRTE>().Tools;
        protected Camera Cam => Camera != null ? Camera : Camera.main;
        protected Vector3 Pivot { get; private set; }
        protected Vector3[] StartPositions { get; private set; }
        protected Quaternion[] StartRotations { get; private set; }
        protected Vector3[] StartScales { get; private set; }
        protected Vector3 StartMouse { get; private set; }

        private bool HasTargets => Targets != null && Targets.Length > 0 && Targets[0] != null;

        public bool IsMouseOver() => HasTargets && HitTest(Input.mousePosition) != RuntimeHandleAxis.None;

        protected virtual void Update()
        {
            if (!HasTargets || Cam == null)
            {
                EndDrag();
                return;
            }

            if (!IsDragging)
            {
                if (!Input.GetMouseButtonDown(0)) return;
                var axis = HitTest(Input.mousePosition);
                if (axis != RuntimeHandleAxis.None) BeginDrag(axis);
            }
            else if (!Input.GetMouseButton(0))
            {
                EndDrag();
            }
            else
            {
                Drag(SelectedAxis, Input.mousePosition);
                DragEvent.Invoke();
            }
        }

        private void BeginDrag(RuntimeHandleAxis axis)
        {
            Pivot = GetPivot();
            StartPositions = Targets.Select(t => t.position).ToArray();
            StartRotations = Targets.Select(t => t.rotation).ToArray();
            StartScales = Targets.Select(t => t.localScale).ToArray();
            StartMouse = Input.mousePosition;
            SelectedAxis = axis;
            IsDragging = true;
            BeginDragEvent.Invoke();
        }

        public void EndDrag()
        {
            if (!IsDragging) return;
            IsDragging = false;
            SelectedAxis = RuntimeHandleAxis.None;
            EndDragEvent.Invoke();
        }

        /// <summary>Applies the drag from StartMouse to mouse along or about axis to every target.</summary>
        protected abstract void Drag(RuntimeHandleAxis axis, Vector3 mouse);

        private Vector3 GetPivot() => Tools.PivotMode == RuntimePivotMode.Center
            ? Targets.Aggregate(Vector3.zero, (sum, t) => sum + t.position) / Targets.Length
            : Targets[0].position;

        protected Vector3 AxisDirection(RuntimeHandleAxis axis)
        {
            var local = axis == RuntimeHandleAxis.X ? Vector3.right : axis == RuntimeHandleAxis.Y ? Vector3.up : Vector3.forward;
            return Tools.PivotRotation == RuntimePivotRotation.Local ? Targets[0].rotation * local : local;
        }

        /// <summary>The world length that ScreenSize pixels span at the depth of point.</summary>
        protected float WorldSize(Vector3 point)
        {
            var screen = Cam.WorldToScreenPoint(point);
            return Vector3.Distance(point, Cam.ScreenToWorldPoint(screen + new Vector3(ScreenSize, 0, 0)));
        }

        public RuntimeHandleAxis HitTest(Vector2 mouse)
        {
            var pivot = GetPivot();
            var size = WorldSize(pivot);
            var start = Cam.WorldToScreenPoint(pivot);
            var best = RuntimeHandleAxis.None;
            var bestDistance = SelectionMargin;
            foreach (var axis in new[] { RuntimeHandleAxis.X, RuntimeHandleAxis.Y, RuntimeHandleAxis.Z })
            {
                var end = Cam.WorldToScreenPoint(pivot + AxisDirection(axis) * size);
                if (start.z <= 0 || end.z <= 0) continue;
                var distance = DistanceToSegment(mouse, start, end);
                if (distance > bestDistance) continue;
                bestDistance = distance;
                best = axis;
            }
            return best;
        }

        private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            var t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0;
            return Vector2.Distance(p, a + ab * t);
        }

        /// <summary>Where along the axis line through the pivot the mouse ray passes closest.</summary>
        protected float AxisParameter(Vector3 direction, Vector3 mouse)
        {
            var ray = Cam.ScreenPointToRay(mouse);
            var w0 = Pivot - ray.origin;
            float b = Vector3.Dot(direction, ray.direction), c = Vector3.Dot(ray.direction, ray.direction);
            float d = Vector3.Dot(direction, w0), e = Vector3.Dot(ray.direction, w0);
            var denominator = Vector3.Dot(direction, direction) * c - b * b;
            return Mathf.Abs(denominator) < 1e-6f ? 0 : (b * e - c * d) / denominator;
        }

        protected static int Index(RuntimeHandleAxis axis) => (int)axis - 1;
    }
}
