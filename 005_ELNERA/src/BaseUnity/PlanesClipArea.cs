/*
 * Clips against up to six planes, each given by a Transform whose position and up axis are passed
 * to the shader. PlaneCount chooses both the shader keyword and how many Planes entries are sent.
 * The static property id arrays are shared with CubeClipArea.
 */
using ELNERA.Core;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    [ExecuteInEditMode]
    public class PlanesClipArea : ClipArea
    {
        [HideInInspector]
        [Range(1, 6)]
        public int PlaneCount = 1;
        [HideInInspector]
        public Transform[] Planes = new Transform[6];

        public static readonly int[] PlanePositionKeys = new int[]
        {
            GetPropId("_planePos1"),
            GetPropId("_planePos2"),
            GetPropId("_planePos3"),
            GetPropId("_planePos4"),
            GetPropId("_planePos5"),
            GetPropId("_planePos6"),
        };
        public static readonly int[] PlaneNormalKeys = new int[]
        {
            GetPropId("_planeNorm1"),
            GetPropId("_planeNorm2"),
            GetPropId("_planeNorm3"),
            GetPropId("_planeNorm4"),
            GetPropId("_planeNorm5"),
            GetPropId("_planeNorm6"),
        };

        public override string Keyword
        {
            get
            {
                // Counts 1 to 5 map to their own keyword; any other value falls through to PLANE6.
                if (PlaneCount == 1)
                    return PLANE1;
                if (PlaneCount == 2)
                    return PLANE2;
                if (PlaneCount == 3)
                    return PLANE3;
                if (PlaneCount == 4)
                    return PLANE4;
                if (PlaneCount == 5)
                    return PLANE5;
                return PLANE6;
            }
        }

        public override void SetShaderAttributes(Material material)
        {
            SetShaderKeywords(material);

            // Example: PlaneCount 3 writes Planes[0..2] to slots 0 to 2. A null entry is skipped
            // and leaves that slot's previous material value in place.
            for (int i = 1; i <= PlaneCount; i++)
            {
                int index = i - 1;
                var targetPlane = Planes[index];
                if (targetPlane != null)
                {
                    material.SetVector(PlanePositionKeys[index], targetPlane.position);
                    material.SetVector(PlaneNormalKeys[index], targetPlane.up);
                }
            }
        }

        public override void DrawGizmos()
        {
        }
    }
}
