/*
 * Enforces the rotation part of TransformConstrains. When any axis is Limited, the first such axis
 * is handed to a Final IK RotationLimitHinge, which is kept disabled and applied by hand.
 * Otherwise, Locked axes are zeroed in Euler space. As with PositionLimits, work reruns only when
 * the local rotation has changed since the last stored one.
 */
using ELNERA.BaseUnity;
using RootMotion.FinalIK;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [ExecuteInEditMode]
    public class RotationLimits : TransformLimits
    {
        private RotationLimitHinge _hinge;
        private Quaternion _lastRotation;
        protected override ConstrainType LimitType => ConstrainType.ROTATION;

        protected override void Awake()
        {
            base.Awake();
            _hinge = gameObject.GetOrCreateComponent<RotationLimitHinge>();
            // The hinge is disabled so it acts only when SetupHingeLimits calls Apply on it.
            _hinge.enabled = false;
            _hinge.SetDefaultLocalRotation();
        }

        public override bool HasChanges()
        {
            return !_lastRotation.AlmostEquals(base.transform.localRotation);
        }

        public override void AfterApply()
        {
            _lastRotation = base.transform.localRotation;
        }

        public override void SetDefaultTransformation()
        {
            base.SetDefaultTransformation();
            if (_hinge != null)
                _hinge.SetDefaultLocalRotation();
        }

        /// <summary>
        /// Only the first Limited axis is reported, so a Limited mode on a later axis is not
        /// applied.
        /// </summary>
        private bool IsLimited(out int axis)
        {
            for (int i = 0; i < 3; i++)
            {
                var data = Constrains[i];
                if (data.Mode == ConstrainMode.Limited)
                {
                    axis = i;
                    return true;
                }
            }

            axis = -1;
            return false;
        }

        public override void Apply()
        {
            // A Limited axis takes priority, and Locked settings on other axes are not applied in
            // that case.
            if (IsLimited(out var axisIndex))
            {
                SetupHingeLimits(axisIndex);
                return;
            }

            var rot = Transform.LocalRotation;
            var euler = rot.eulerAngles;
            var modifyTransform = false;

            for (int i = 0; i < 3; i++)
            {
                var data = Constrains[i];

                if (data.Mode == ConstrainMode.Locked)
                {
                    euler[i] = 0;
                    modifyTransform = true;
                }
            }

            if (modifyTransform)
                Transform.LocalRotation = Quaternion.Euler(euler);
        }

        /// <summary>
        /// Maps angles above 180 into the negative range, so 270 becomes -90 and 350 becomes -10;
        /// values at or below 180 pass unchanged.
        /// </summary>
        private float ValidateAngle(float angle)
        {
            if (angle > 180)
                angle -= 360;

            return angle;
        }

        private void SetupHingeLimits(int axisIndex)
        {
            var data = Constrains[axisIndex];
            var min = ValidateAngle(data.Limits.x);
            var max = ValidateAngle(data.Limits.y);

            // Keeps min no greater than max. For example, limits (90, 270) validate to 90 and -90,
            // then swap to min -90 and max 90.
            if (max < min)
            {
                var temp = min;
                min = max;
                max = temp;
            }

            _hinge.min = min;
            _hinge.max = max;
            var axis = Vector3.zero;
            axis[axisIndex] = 1;
            // Unit vector along the limited axis; for example, index 1 gives (0, 1, 0).
            _hinge.axis = axis;
            _hinge.Apply();
        }
    }
}
