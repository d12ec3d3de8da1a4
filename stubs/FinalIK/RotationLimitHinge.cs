// Stand-in for Final IK's RotationLimitHinge (RootMotion.FinalIK): keeps an object's turn about
// one axis, measured from its default local rotation, between min and max degrees, and drops any
// other turn. While enabled it applies the limit after each frame's updates; Apply does it at once.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public partial class RotationLimitHinge : MonoBehaviour
    {
        public Vector3 axis = Vector3.forward;
        public float min = -45f;
        public float max = 90f;

        private Quaternion _defaultLocalRotation = Quaternion.identity;
        private bool _defaultSet;

        public void SetDefaultLocalRotation()
        {
            _defaultLocalRotation = transform.localRotation;
            _defaultSet = true;
        }

        public void Apply()
        {
            if (!_defaultSet)
            {
                SetDefaultLocalRotation();
            }

            var hingeAxis = axis.normalized;
            var relative = Quaternion.Inverse(_defaultLocalRotation) * transform.localRotation;
            var along = Vector3.Dot(new Vector3(relative.x, relative.y, relative.z), hingeAxis);
            var angle = 2f * Mathf.Atan2(along, relative.w) * Mathf.Rad2Deg;
            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle <= -180f)
            {
                angle += 360f;
            }

            transform.localRotation = _defaultLocalRotation * Quaternion.AngleAxis(Mathf.Clamp(angle, min, max), hingeAxis);
        }

        private void LateUpdate()
        {
            Apply();
        }
    }
}
