using System.Runtime.CompilerServices;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Marks the editor's internal objects (handles, track data, parts of a model) so the
    /// hierarchy view leaves them out. The mark is kept beside the object, not saved with it.
    /// </summary>
    public static class HierarchyExtensions
    {
        private static readonly ConditionalWeakTable<Transform, object> Disabled = new ConditionalWeakTable<Transform, object>();

        /// <summary>
        /// Leaves t and everything below it out of the hierarchy view.
        /// </summary>
        public static void DisableHierarchy(this Transform t)
        {
            Disabled.AddOrUpdate(t, null);
            for (var i = 0; i < t.childCount; i++)
                t.GetChild(i).DisableHierarchy();
        }

        public static bool HierarchyEnabled(this Transform t) => !Disabled.TryGetValue(t, out _);
    }
}
