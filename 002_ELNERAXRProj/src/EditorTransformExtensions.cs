using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// The editor's rules for a scene object, read from the marks that the editor processors leave
    /// on it (the hierarchy mark of HierarchyExtensions, DontDeleteSelf, DontDeleteWithoutRoot).
    /// </summary>
    public static class EditorTransformExtensions
    {
        /// <summary>
        /// An object the hierarchy view leaves out (a handle, a part of a shape) is not edited by
        /// hand; nor is the nothing above a root.
        /// </summary>
        public static bool IsEditable(this Transform t) => t != null && t.HierarchyEnabled();

        /// <summary>
        /// The gizmo moves only what may be edited.
        /// </summary>
        public static bool GizmoEnabled(this Transform t) => t.IsEditable();

        /// <summary>
        /// An object marked DontDeleteSelf is never deleted alone; one marked DontDeleteWithoutRoot
        /// goes only with its root (deleting the root takes it along), unless that root is gone.
        /// </summary>
        public static bool CanDelete(this Transform t)
        {
            if (t.TryGetComponent(out DontDeleteSelf _))
                return false;
            return !t.TryGetComponent(out DontDeleteWithoutRoot rule) || rule.Root == null;
        }
    }
}
