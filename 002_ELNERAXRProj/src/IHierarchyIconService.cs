/*
 * Picks the Sprite icon to show for a given Transform in a hierarchy view.
 */
namespace ELNERA.XRProj
{
    using UnityEngine;

    public interface IHierarchyIconService
    {
        Sprite ResolveIcon(Transform targetTransform);
    }
}
