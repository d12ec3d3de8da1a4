/*
 * Assigns a mesh whose vertices are pushed out along their normals by Extrusion, from a source
 * mesh, to this object's MeshFilter or SkinnedMeshRenderer. Each class builds the mesh when
 * ForceCreate or its context menu entry runs.
 */
using UnityEngine;

namespace ELNERA.BaseUnity
{
    [RequireComponent(typeof(MeshFilter))]
    public class CreateExtrudedMesh : MonoBehaviour
    {
        public float Extrusion = 0.003f;
        public Mesh TargetMesh;

        private MeshFilter _filter;

        private void CreateMesh(bool cloneMesh = true)
        {
            // With cloneMesh false, TargetMesh itself is extruded, so repeated calls push it
            // further each time.
            _filter.sharedMesh = TargetMesh.CreateNormalExtrudedMesh(Extrusion, cloneMesh);
        }

        [ContextMenu("Force Create")]
        void ForceCreateExtrude()
        {
            ForceCreate();
        }

        public void ForceCreate(bool cloneMesh = true)
        {
            // Fetched here because the context menu can run in the editor, where Awake has not set
            // it.
            _filter = GetComponent<MeshFilter>();
            CreateMesh(cloneMesh);
        }
    }

    public class CreateSkinnedMeshExtrusion : MonoBehaviour
    {
        public float Extrusion = 0.0025f;
        public SkinnedMeshRenderer ObjToCopy;

        private SkinnedMeshRenderer _filter;

        void Awake()
        {
            _filter = GetComponent<SkinnedMeshRenderer>();
        }

        private void CreateMesh()
        {
            _filter.sharedMesh = ObjToCopy.sharedMesh.CreateNormalExtrudedMesh(Extrusion);
        }

        [ContextMenu("Force Create")]
        public void ForceCreate()
        {
            _filter = GetComponent<SkinnedMeshRenderer>();
            CreateMesh();
        }
    }
}
