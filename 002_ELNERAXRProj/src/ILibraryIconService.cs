/*
 * Looks up library icons by Transform or by name; both lookups are marked as possibly returning
 * null, so callers must check the result.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProj
{
    public interface ILibraryIconService
    {
        [CanBeNull]
        public Sprite ResolveIcon(Transform targetTransform);

        [CanBeNull]
        public Sprite GetNamedIcon(string iconName);
    }
}
