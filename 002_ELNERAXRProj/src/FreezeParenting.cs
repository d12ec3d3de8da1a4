/*
 * Hierarchy item that refuses every parent change by answering false, so its change callback has
 * nothing to do.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class FreezeParenting : MonoBehaviour, IHierarchyItem
    {
        public bool CanChangeParent(Transform target, Transform targetParent) => false;
        public void OnParentChanged(Transform oldParent, Transform newParent, int siblingIndex) { }
    }
}
