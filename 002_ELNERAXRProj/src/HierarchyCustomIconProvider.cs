/*
 * Base for icon providers that handle only targets carrying a T component; a target without one
 * gets a null icon and false.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public abstract class HierarchyCustomIconProvider<T> : MonoBehaviour, ICustomIconProvider where T : Component
    {
        protected abstract bool Internal_TryResolveIcon(T instance, out Sprite icon);

        public bool TryResolveIcon(Transform target, out Sprite icon)
        {
            // Only the target's own GameObject is searched for T.
            if (target.TryGetComponent(out T instance))
            {
                return this.Internal_TryResolveIcon(instance, out icon);
            }

            icon = null;
            return false;
        }
    }
}
