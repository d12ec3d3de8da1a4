/*
 * Moves an object's pivot while keeping its children, and any mesh, where they appear in the
 * world. Each adjustment moves the transform, bakes the opposite shift into a private copy of the
 * mesh, and adds the step to a running displacement matrix. Before serialization that matrix is
 * flattened into the two offset fields. After deserialization the offsets are replayed from
 * identity. A mesh copy flags the collider for a refresh that Update carries out on a later frame.
 */
using System;
using ELNERA.BaseUnity;
using UnityEngine;
using ELNERA.XRSerializer;

namespace ELNERA.XRProjBase
{
    [XRAddComponentMenu(typeof(AxisTransform), typeof(XRModelPart))]
    [ExecuteInEditMode]
    public class CustomPivotComponent : XRComponent, IPropertiesSerializationCallbacks
    {
        private AxisTransform _transform;
        /// <summary>
        /// Product of every offset applied so far, relative to the original pivot, so its inverse
        /// leads back to that pivot.
        /// </summary>
        private Matrix4x4 _displacementMatrix = Matrix4x4.identity;

        public Vector3 PositionOffset
        {
            get => _positionOffset;
            set => _positionOffset = value;
        }
        public Vector3 RotationOffset
        {
            get => _rotationOffset;
            set => _rotationOffset = value;
        }
        
        // MeshFilter
        private MeshFilter _meshFilter;
        private MeshCollider _meshCollider;
        private bool _meshIsClone;
        private bool _hasMesh;

        // Serializable
        [SerializeField] private Vector3 _positionOffset = Vector3.zero;
        [SerializeField] private Vector3 _rotationOffset = Vector3.zero;

        private bool _init;

        private bool _pendingColliderUpdate;


        private void Awake()
        {
            Init();
        }

        private void Update()
        {
            if (!_hasMesh || _meshCollider == null)
                return;
            
            // After a new mesh copy, the collider is given it with convex set for one frame, and
            // the next Update clears convex again.
            if(_pendingColliderUpdate)
            {
                _meshCollider.sharedMesh = _meshFilter.sharedMesh;
                _meshCollider.convex = true;
                _pendingColliderUpdate = false;
            }
            else if(_meshCollider.convex)
                _meshCollider.convex = false;
        }

        private void Init()
        {
            // Runs from both Awake and AfterDeserialize, so the guard keeps the lookups to a
            // single pass.
            if (_init)
                return;

            _transform = GetComponent<AxisTransform>();
            
            _meshFilter = GetComponent<MeshFilter>();
            _meshCollider = GetComponent<MeshCollider>();
            _hasMesh = _meshFilter != null;

            _init = true;
        }

        private void ApplySerializedPivot()
        {
            // Starts from identity so the replayed offsets are not stacked on an earlier
            // displacement.
            _displacementMatrix = Matrix4x4.identity;
            AdjustPivot(PositionOffset, Quaternion.Euler(RotationOffset));

            // When disabled, only the transform is moved back, while the mesh and the matrix keep
            // the offset.
            if (!enabled)
            {
                Matrix4x4 displacement = _displacementMatrix.inverse;
                GetTransformation(displacement, out Vector3 posOffset, out Quaternion rotOffset);
                transform.AdjustPivot(posOffset, rotOffset);
            }
        }
        
        
        public void AfterDeserialize()
        {
            Init();
            ApplySerializedPivot();
        }

        public override void OnRemoveComponent()
        {
            base.OnRemoveComponent();
            ResetOriginalPivot();
        }

        public void BeforeSerialize()
        {
            // For example, two shifts of (1,0,0) with no rotation leave a translation of (2,0,0),
            // which is stored as _positionOffset.
            GetTransformation(_displacementMatrix, out Vector3 posOffset, out Quaternion rotOffset);
            _positionOffset = posOffset;
            _rotationOffset = rotOffset.eulerAngles;
        }

        private void GetTransformation(Matrix4x4 matrix, out Vector3 posOffset, out Quaternion rotOffset)
        {
            // The translation is read as the image of the origin.
            posOffset = matrix.MultiplyPoint(Vector3.zero);
            rotOffset = matrix.rotation;
        }


        public void ResetOriginalPivot()
        {
            // Routing the inverse through AdjustPivot brings the matrix back to about identity and
            // moves the mesh back, though the mesh stays a copy.
            Matrix4x4 displacement = _displacementMatrix.inverse;
            GetTransformation(displacement, out Vector3 posOffset, out Quaternion rotOffset);
            AdjustPivot(posOffset, rotOffset);
        }
        
        public void SetWorldPivot(Vector3 position, Quaternion rotation)
        {
            // Turns a world pose into offsets in the current local frame, which is the frame
            // AdjustPivot expects.
            Vector3 posOffset = transform.InverseTransformPoint(position);
            Quaternion rotOffset = Quaternion.Inverse(transform.rotation) * rotation;
            AdjustPivot(posOffset, rotOffset);
        }
        
        public void AdjustPivot(Vector3 posOffset, Quaternion rotOffset)
        {
            // Zero offsets return here, before any mesh is copied.
            if (posOffset.AlmostZero() && rotOffset.AlmostZero())
                return;
            
            transform.AdjustPivot(posOffset, rotOffset);
            
            if (_hasMesh)
            {
                if (!_meshIsClone)
                {
                    // Copies the shared mesh so that other users of the same asset are not
                    // changed.
                    _meshFilter.sharedMesh = Instantiate(_meshFilter.sharedMesh);
                    _pendingColliderUpdate = true;
                    _meshIsClone = true;
                }
                
                _meshFilter.sharedMesh.AdjustPivot(posOffset, rotOffset);
            }
            
            // Multiplied on the right because each offset is expressed in the frame left by the
            // previous one.
            _displacementMatrix *= Matrix4x4.TRS(posOffset, rotOffset, Vector3.one);
            
            _transform.UpdateWorld();
        }
    }
}
