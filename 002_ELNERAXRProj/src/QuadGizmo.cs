/*
 * Camera-facing square marker at a world position, sized in pixels: Draw rebuilds its four corners
 * from the camera's axes on every call, and HitTest checks a screen-space radius around it.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class QuadGizmo : IXRGizmo
    {
        private readonly float _sizeInPixels;
        private readonly Vector3 _position;
    
        public Color Color { get; set; }
        public int Mode => GL.QUADS;

        public QuadGizmo(Vector3 position, Color color, float sizeInPixels)
        {
            _sizeInPixels = sizeInPixels;
            _position = position;

            Color = color;
        }
        
        public void Draw(Camera cam)
        {
            var cameraMatrix = cam.cameraToWorldMatrix;
            var orientUp = cameraMatrix.MultiplyVector(Vector3.up);
            var orientRight = cameraMatrix.MultiplyVector(Vector3.right);

            // Each corner is offset by size along up and right, so a side spans twice the size
            // that GetSizeAtPoint returns for _sizeInPixels at _position.
            var size = cam.GetSizeAtPoint(_position, _sizeInPixels);
            GL.Vertex(_position + (orientUp + orientRight) * size);
            GL.Vertex(_position + (orientUp - orientRight) * size);
            GL.Vertex(_position + (- orientUp - orientRight) * size);
            GL.Vertex(_position + (- orientUp + orientRight) * size);
        }

        public bool HitTest(Vector2 screenPoint, Camera cam, out Vector3 hitPoint)
        {
            // Both operands have z 0 in Vector3.Distance, so dist is purely in screen pixels; with
            // _sizeInPixels 5, a hit must be within 10 pixels.
            var screenPos = (Vector2)cam.WorldToScreenPoint(_position);
            var dist = Vector3.Distance(screenPos, screenPoint);
            
            hitPoint = cam.ScreenToWorldPoint(screenPoint);
            // ScreenToWorldPoint got z 0 from the Vector2, so the result's z is replaced with the
            // marker's z.
            hitPoint.z = _position.z;

            return dist <= _sizeInPixels * 2f;
        }
    }
}
