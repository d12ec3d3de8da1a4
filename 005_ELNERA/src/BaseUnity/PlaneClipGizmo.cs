/*
 * Draws a plane gizmo: a wire square of side PlaneSize in the local XZ plane, an optional
 * translucent fill, and an optional ray along local up, red by default, marking the normal. By
 * default it appears only while the object is selected.
 */
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public class PlaneClipGizmo : MonoBehaviour
    {
        public bool DrawGizmosOnlyWhenSelected = true;

        public float PlaneSize = 10f;

        [HideInInspector]
        public bool FillPlane = false;
        [HideInInspector]
        public bool DrawBorder = true;
        [HideInInspector]
        public Color BorderColor = new Color(0, 0, 0, 1);
        [HideInInspector]
        public Color FillPlaneColor = new Color(0, 0, 0, 0.1f);
        [HideInInspector]
        public bool DrawNormal = true;
        [HideInInspector]
        public float NormalLength = 0.5f;
        [HideInInspector]
        public Color NormalColor = Color.red;

        void OnDrawGizmos()
        {
            // With the flag off this draws every frame; when the object is also selected, both
            // callbacks run.
            if (!DrawGizmosOnlyWhenSelected)
                DrawGizmos();
        }

        void OnDrawGizmosSelected()
        {
            DrawGizmos();
        }

        void DrawGizmos()
        {
            Gizmos.color = BorderColor;
            // Unit scale in the matrix keeps PlaneSize and NormalLength in world units regardless
            // of the object's scale.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(PlaneSize, 0, PlaneSize));

            if (FillPlane)
            {
                Gizmos.color = FillPlaneColor;
                Gizmos.DrawCube(Vector3.zero, new Vector3(PlaneSize, 0, PlaneSize));
            }

            if (DrawNormal)
            {
                Gizmos.color = NormalColor;
                Gizmos.DrawRay(Vector3.zero, Vector3.up * NormalLength);
            }
        }
    }
}
