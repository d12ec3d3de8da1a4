/*
 * Draws every frame a red polyline along the spline's world-space approximation. It also draws a
 * blue line from each approximation point along its up vector, scaled by upVectorSize. The up
 * vector array must be at least as long as the shape array.
 */
using FluffyUnderware.Curvy;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(XRSpline))]
    public class XRSplineEditorGizmo : MonoBehaviour
    {
        [SerializeField] private float upVectorSize = 1;

        private XRSpline _spline;

        private void Awake()
        {
            _spline = GetComponent<XRSpline>();
        }

        private void Update()
        {
            CurvySpline spline = _spline.Curve;
            Vector3[] shape = spline.GetApproximation(Space.World);
            for (int i = 0; i < shape.Length - 1; i++)
            {
                XRGizmos.DrawLine(shape[i], shape[i + 1], Color.red);
            }

            Vector3[] upVectors = spline.GetApproximationUpVectors(Space.World);
            for (int i = 0; i < shape.Length; i++)
            {
                XRGizmos.DrawLine(shape[i], shape[i] + upVectors[i] * upVectorSize, Color.blue);
            }
        }
    }
}
