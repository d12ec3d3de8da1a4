/*
 * Lets a hierarchy item refuse a Transform's reparenting, and tells it the old parent, new parent
 * and sibling index after a reparent.
 */
namespace ELNERA.XRProj
{
    using UnityEngine;

    public interface IHierarchyItem
    {
        bool CanChangeParent(Transform target, Transform targetParent);
        void OnParentChanged(Transform oldParent, Transform newParent, int siblingIndex);
    }
}
