/*
 * Enforces the position part of TransformConstrains on this object's local position, in edit mode
 * as well as in play. The TransformLimits LateUpdate calls Apply only when the local position
 * differs from the last stored value. Each pass stores the resulting position, so frames with no
 * change are skipped.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [ExecuteInEditMode]
    public class PositionLimits : TransformLimits
    {
        private Vector3 _lastPos;

        public override bool HasChanges()
        {
            return !base.transform.localPosition.AlmostEquals(_lastPos);
        }

        public override void AfterApply()
        {
            _lastPos = base.transform.localPosition;
        }


        protected override ConstrainType LimitType => ConstrainType.POSITION;

        public override void Apply()
        {
            var pos = Transform.LocalPosition;
            bool modifyTransform = false;

            for (int i = 0; i < 3; i++)
            {
                var data = Constrains[i];

                if (data.Mode == ConstrainMode.Locked)
                {
                    // Locked pins the axis to 0 in local space.
                    pos[i] = 0;
                    modifyTransform = true;
                }
                else if (data.Mode == ConstrainMode.Limited)
                {
                    var limits = data.Limits;
                    // Limits may be stored in either order. For example, (2, -1) clamps to [-1,
                    // 2], so 3 becomes 2.
                    var min = Mathf.Min(limits.x, limits.y);
                    var max = Mathf.Max(limits.x, limits.y);

                    pos[i] = Mathf.Clamp(pos[i], min, max);
                    modifyTransform = true;
                }
            }

            if (modifyTransform)
            {
                Transform.LocalPosition = pos;
            }

            // Recorded even when nothing was clamped, so that HasChanges compares against the
            // post-apply position.
            _lastPos = Transform.LocalPosition;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            // Combines the parent's world matrix with Transform.Matrix, so each Limited axis is
            // drawn as a green segment from limits.x to limits.y along that axis.
            Gizmos.matrix =
                transform.parent.localToWorldMatrix *
                Transform.Matrix;

            for (int i = 0; i < 3; i++)
            {
                var info = Constrains[i];

                var axis = Vector3.zero;
                axis[i] = 1;

                var limits = info.Limits;
                if (info.Mode == ConstrainMode.Limited)
                {
                    Gizmos.DrawLine(axis * limits.x, axis * limits.y);
                }
            }
        }
    }
}
