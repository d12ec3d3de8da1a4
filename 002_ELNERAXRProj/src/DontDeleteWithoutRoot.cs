using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Marks an object that the editor deletes only together with its root (a model's part with
    /// its model, a cut plane with its scene).
    /// </summary>
    public class DontDeleteWithoutRoot : MonoBehaviour
    {
        public Transform Root;

        /// <summary>
        /// Ties target to the nearest ancestor that has a TRoot.
        /// </summary>
        public static DontDeleteWithoutRoot AddTo<TRoot>(Transform target) where TRoot : Component
        {
            if (!target.TryGetComponent(out DontDeleteWithoutRoot rule))
                rule = target.gameObject.AddComponent<DontDeleteWithoutRoot>();
            var root = target.parent != null ? target.parent.GetComponentInParent<TRoot>(true) : null;
            rule.Root = root != null ? root.transform : null;
            return rule;
        }
    }
}
