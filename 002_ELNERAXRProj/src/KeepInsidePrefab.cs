/*
 * Hierarchy item that allows reparenting only within its enclosing SerializationPrefabInstance,
 * which is looked up once and cached.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class KeepInsidePrefab : MonoBehaviour, IHierarchyItem
    {
        private Transform _prefab;
        private Transform Prefab => Internal_GetPrefab();

        private Transform Internal_GetPrefab()
        {
            // The cache is filled on first use, and again whenever IsRefNull reports it empty. The
            // search also looks through inactive parents.
            if (_prefab.IsRefNull())
                _prefab = GetComponentInParent<SerializationPrefabInstance>(true).transform;

            return _prefab;
        }

        /// <summary>
        /// A move is allowed when the moved target is the prefab or one of its ancestors, so the
        /// prefab moves along. It is also allowed when the new parent lies inside the prefab.
        /// </summary>
        public bool CanChangeParent(Transform target, Transform targetParent)
            => Prefab.IsChildOf(target) || targetParent.IsChildOf(Prefab);

        public virtual void OnParentChanged(Transform oldParent, Transform newParent, int siblingIndex)
        {
        }
    }
}
