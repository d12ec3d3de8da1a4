/*
 * Makes this object follow a target AxisTransform by driving a Unity ParentConstraint through its
 * single source at index 0. The constraint is created lazily on first access with a placeholder
 * source, and Active and the offset properties all read and write through it. Setting Target swaps
 * that source, recaptures the current offsets and re-enables the constraint. The constraint is
 * destroyed along with this component.
 */
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using UnityEngine;
using UnityEngine.Animations;

namespace ELNERA.XRProjBase
{
    public class LinkComponent : XRComponent
    {
        [SerializeField] private AxisTransform _target;
        private ParentConstraint _constraint;

        private ParentConstraint Constrain => Internal_GetConstraint();

        public bool Active
        {
            get => Constrain.constraintActive;
            set => Constrain.constraintActive = value;
        }

        public AxisTransform Target
        {
            get => Internal_GetTarget();
            set => Internal_SetTarget(value);
        }

        [SerializeField]
        public Vector3 PosOffset
        {
            get => Constrain.GetTranslationOffset(0);
            set => Constrain.SetTranslationOffset(0, value);
        }

        [SerializeField]
        public Vector3 RotOffset
        {
            get => Constrain.GetRotationOffset(0);
            set => Constrain.SetRotationOffset(0, value);
        }

        private void OnDestroy()
        {
            Destroy(Constrain);
        }

        public void UpdateOffsets()
        {
            var targetTransform = Target.transform;
            // Stores the current relative pose as offsets so linking does not make the object
            // jump: position in target-local space, and rotation as target-inverse times own
            // rotation in Euler angles.
            PosOffset = targetTransform.InverseTransformPoint(transform.position);
            RotOffset = (Quaternion.Inverse(targetTransform.rotation) * transform.rotation).eulerAngles;
        }

        private AxisTransform Internal_GetTarget()
        {
            // With no target assigned, it falls back to an AxisTransform on this same object,
            // going through the setter so the source and offsets are set too.
            if (_target == null)
                Internal_SetTarget(GetComponent<AxisTransform>());
            
            return _target;
        }

        private void Internal_SetTarget(AxisTransform value)
        {
            // The constraint is off while the source and offsets change, and it is turned back on
            // only after UpdateOffsets has captured the pose.
            Constrain.constraintActive = false;
            _target = value;
            var constraintSource = new ConstraintSource
            {
                sourceTransform = _target,
                weight = 1
            };
            Constrain.SetSource(0, constraintSource);
            UpdateOffsets();
            Constrain.constraintActive = true;
        }

        private ParentConstraint Internal_GetConstraint()
        {
            if (_constraint == null)
            {
                _constraint = gameObject.GetOrCreateComponent<ParentConstraint>();
                // A placeholder source is added so that index 0 exists for SetSource and the
                // offset accessors before any target is set.
                _constraint.AddSource(new ConstraintSource()
                {
                    sourceTransform = null,
                    weight = 1
                }); 
            }
            return _constraint;
        }
    }
}
