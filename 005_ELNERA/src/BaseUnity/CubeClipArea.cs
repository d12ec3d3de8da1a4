/*
 * Clips against a box by describing it to the shader as six planes, one per face. Center and Size
 * are in local space: positions are moved to world space, the half extents are scaled by the
 * transform's lossy scale, and every normal points back toward the box center. The plane slots
 * reuse the property ids declared on PlanesClipArea.
 */
using ELNERA.Core;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    [ExecuteInEditMode]
    public class CubeClipArea : ClipArea
    {
        #region Properties

        public Vector3 Center = Vector3.zero;
        public Vector3 Size = Vector3.one;

        //World space
        Vector3 WorldCenter => transform.TransformPoint(Center);
        /// <summary>
        /// Each face sits half a scaled extent from the world center, e.g. Size.y 2 with
        /// lossyScale.y 3 gives a scaled height of 6, so the top face lies 3 units along
        /// transform.up.
        /// </summary>
        Vector3 TopPlanePosition => WorldCenter + transform.up * (GetScaledSize().y / 2);
        Vector3 TopPlaneNormal => -transform.up;
        Vector3 BottomPlanePosition => WorldCenter - transform.up * (GetScaledSize().y / 2);
        Vector3 BottomPlaneNormal => transform.up;
        Vector3 LeftPlanePosition => WorldCenter - transform.right * (GetScaledSize().x / 2);
        Vector3 LeftPlaneNormal => transform.right;

        Vector3 RightPlanePosition => WorldCenter + transform.right * (GetScaledSize().x / 2);
        Vector3 RightPlaneNormal => -transform.right;
        Vector3 FrontPlanePosition => WorldCenter + transform.forward * (GetScaledSize().z / 2);
        Vector3 FrontPlaneNormal => -transform.forward;
        Vector3 BackPlanePosition => WorldCenter - transform.forward * (GetScaledSize().z / 2);
        Vector3 BackPlaneNormal => transform.forward;

        public override string Keyword => PLANE6;

        #endregion



        /// <summary>
        /// Slot order is fixed: top, bottom, left, right, front and back fill indices 0 to 5.
        /// </summary>
        public override void SetShaderAttributes(Material material)
        {
            SetShaderKeywords(material);

            material.SetVector(PlanesClipArea.PlanePositionKeys[0], TopPlanePosition);
            material.SetVector(PlanesClipArea.PlaneNormalKeys[0], TopPlaneNormal);

            material.SetVector(PlanesClipArea.PlanePositionKeys[1], BottomPlanePosition);
            material.SetVector(PlanesClipArea.PlaneNormalKeys[1], BottomPlaneNormal);

            material.SetVector(PlanesClipArea.PlanePositionKeys[2], LeftPlanePosition);
            material.SetVector(PlanesClipArea.PlaneNormalKeys[2], LeftPlaneNormal);

            material.SetVector(PlanesClipArea.PlanePositionKeys[3], RightPlanePosition);
            material.SetVector(PlanesClipArea.PlaneNormalKeys[3], RightPlaneNormal);

            material.SetVector(PlanesClipArea.PlanePositionKeys[4], FrontPlanePosition);
            material.SetVector(PlanesClipArea.PlaneNormalKeys[4], FrontPlaneNormal);

            material.SetVector(PlanesClipArea.PlanePositionKeys[5], BackPlanePosition);
            material.SetVector(PlanesClipArea.PlaneNormalKeys[5], BackPlaneNormal);
        }

        Vector3 GetScaledSize()
        {
            Vector3 scale = transform.lossyScale;
            return new Vector3(scale.x * Size.x, scale.y * Size.y, scale.z * Size.z);
        }

        /// <summary>
        /// Uses the local-to-world matrix so the wire cube drawn from local Center and Size matches
        /// the scaled box sent to the shader.
        /// </summary>
        public override void DrawGizmos()
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(Center, Size);
        }
    }
}
