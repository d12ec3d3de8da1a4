/*
 * Every frame, draws the wireframe box of the attached TriggerObject. The box is built from the
 * trigger's Center and Size in local space and mapped to world space, so the object's position,
 * rotation and scale all apply. Each edge is sent to both XRGizmos and Debug.DrawLine. DrawBox
 * depends on the transform and trigger that Awake caches.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(TriggerObject))]
    public class TriggerObjectGizmo : MonoBehaviour
    {
        [SerializeField] private bool    _draw = true;
        [SerializeField] private Color   _lineColor = Color.green;

        private TriggerObject _trigger;
        private Transform     _transform;

        private void Awake()
        {
            _transform = transform;
            _trigger   = GetComponent<TriggerObject>();
        }

        private void Update()
        {
            DrawBox();
        }

        public void DrawBox()
        {
            // Extents are half the size. With Size (2,4,6) and Center (0,1,0), corners span x from
            // -1 to 1, y from -1 to 3 and z from -3 to 3.
            var extents = _trigger.Size * 0.5f;
            var center  = _trigger.Center;

            // Corners are ordered like three bits, with x as the high bit, y in the middle and z
            // as the low bit. p1 is all negative and p8 is all positive.
            var p1 = TransformPoint(center + new Vector3(-extents.x, -extents.y, -extents.z));
            var p2 = TransformPoint(center + new Vector3(-extents.x, -extents.y, extents.z));
            var p3 = TransformPoint(center + new Vector3(-extents.x, extents.y,  -extents.z));
            var p4 = TransformPoint(center + new Vector3(-extents.x, extents.y,  extents.z));
            var p5 = TransformPoint(center + new Vector3(extents.x,  -extents.y, -extents.z));
            var p6 = TransformPoint(center + new Vector3(extents.x,  -extents.y, extents.z));
            var p7 = TransformPoint(center + new Vector3(extents.x,  extents.y,  -extents.z));
            var p8 = TransformPoint(center + new Vector3(extents.x,  extents.y,  extents.z));

            // The twelve edges are three from p1, three from p8, and six joining the remaining
            // corners, which gives every corner exactly three edges.
            DrawLine(p1, p3, _lineColor);
            DrawLine(p1, p5, _lineColor);
            DrawLine(p1, p2, _lineColor);

            DrawLine(p8, p6, _lineColor);
            DrawLine(p8, p4, _lineColor);
            DrawLine(p8, p7, _lineColor);

            DrawLine(p2, p6, _lineColor);
            DrawLine(p2, p4, _lineColor);
            DrawLine(p5, p7, _lineColor);
            DrawLine(p5, p6, _lineColor);
            DrawLine(p3, p4, _lineColor);
            DrawLine(p3, p7, _lineColor);
        }

        private Vector3 TransformPoint(Vector3 point) => _transform.TransformPoint(point);

        private static void DrawHandle(Vector3 pos, Color color)
        {
            XRGizmos.DrawQuad(pos, color);
        }

        private static void DrawLine(Vector3 from, Vector3 to, Color color)
        {
            XRGizmos.DrawLine(from, to, color);
            // Debug.DrawLine lasts one frame by default, which is why DrawBox runs in every
            // Update.
            Debug.DrawLine(from, to, color);
        }
    }
}
