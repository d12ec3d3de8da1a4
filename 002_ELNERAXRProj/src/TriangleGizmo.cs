/*
 * Flat triangle gizmo drawn as three vertices in a GL.TRIANGLES batch; HitTest casts the camera
 * ray through the screen point and reports any intersection with the triangle through hitPoint.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    public struct TriangleGizmo : IXRGizmo
    {
        private readonly Vector3 _v0;
        private readonly Vector3 _v1;
        private readonly Vector3 _v2;

        public Color Color { get; set; }

        public int Mode => GL.TRIANGLES;

        public TriangleGizmo(Vector3 v0, Vector3 v1, Vector3 v2, Color color)
        {
            _v0 = v0;
            _v1 = v1;
            _v2 = v2;

            Color = color;
        }
    
        public void Draw(Camera cam)
        {
            GL.Vertex(_v0);
            GL.Vertex(_v1);
            GL.Vertex(_v2);
        }

        public bool HitTest(Vector2 screenPoint, Camera cam, out Vector3 hitPoint)
        {
            return MathUtils.TryGetRayTriangleIntersection(cam.ScreenPointToRay(screenPoint), _v0, _v1, _v2, out hitPoint);
        }
    }
}
