/*
 * Model part hierarchy item that keeps the prefab-bound parenting rule of KeepInsidePrefab. After
 * each parent change it resets and refreshes its AxisTransform so the part keeps its world pose.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class XRModelPartHierarchyItem : KeepInsidePrefab
    {
        private AxisTransform _axisTransform;
        private Transform _transform;

        private void Awake()
        {
            _transform = transform;
            _axisTransform = GetComponent<AxisTransform>();
        }

        public override void OnParentChanged(Transform oldParent, Transform newParent, int siblingIndex)
        {
            // The world pose is saved first, because the reparenting steps below alter it.
            var (pos, rot) = (_transform.position, _transform.rotation);

            // The part goes back under the old parent to zero the axis transform there. It then
            // moves to the new parent and refreshes the world data.
            _transform.SetParent(oldParent);
            _axisTransform.Zero(false);

            _transform.SetParent(newParent);
            _axisTransform.UpdateWorld();

            // Restores the world position and rotation saved before the moves.
            _transform.SetPositionAndRotation(pos, rot);
        }
    }
}
