/*
 * Line segment gizmo: Draw emits its two endpoints for a GL.LINES batch, and HitTest decides
 * whether a screen point lies near the segment.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    public struct LineGizmo : IXRGizmo
    {
        private readonly Vector3 _start;
        private readonly Vector3 _end;
        private readonly float   _thickness;

        public Color Color { get; set; }

        public int Mode => GL.LINES;

        public LineGizmo(Vector3 start, Vector3 end, float thickness, Color color)
        {
            _start     = start;
            _end       = end;
            _thickness = thickness;

            Color = color;
        }
    
        /// <summary>
        /// Emits vertices only, so it must run inside GL.Begin(Mode) and GL.End.
        /// </summary>
        public void Draw(Camera cam)
        {
            GL.Vertex(_start);
            GL.Vertex(_end);
        }

        public bool HitTest(Vector2 screenPoint, Camera cam)
        {
            return HitTest(screenPoint, cam, out _);
        }

        public bool HitTest(Vector2 screenPoint, Camera cam, out Vector3 hitPoint)
        {
            var ray = cam.ScreenPointToRay(screenPoint);
            // Finds the closest point on the segment's infinite line to the cursor ray; the ray
            // origin projects back near the cursor, so the distance from s to e is measured in
            // pixels.
            if (Math3d.ClosestPointsOnTwoLines(out _, out var closest, ray.origin, ray.direction, _start, _end - _start))
            {
                hitPoint = closest;
                var s = cam.WorldToScreenPoint(ray.GetPoint(0f));
                var e = cam.WorldToScreenPoint(closest);
                
                var length = Vector3.Magnitude(_end - _start);

                // Accepts a hit within 2 × _thickness pixels and strictly between the ends; with
                // length 2, a point 0.5 past the end is 2.5 from the start and fails.
                return Vector3.Distance(s, e) < _thickness * 2f &&
                       Vector3.Distance(_start, hitPoint) < length &&
                       Vector3.Distance(_end, hitPoint) < length;
            }

            hitPoint = Vector3.zero;
            return false;
        }
    }
}
