using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Hierarchy hotkeys that reparent plain Unity transforms.
    /// </summary>
    public class TransformHierarchyHotkeys : HierarchyHotkeys<Transform, Transform>
    {
        protected override IParentingHandler<Transform, Transform> GetParentingMode()
        {
            return new TransformParenting();
        }
    }
}
