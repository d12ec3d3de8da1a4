using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Gives the hierarchy icon of the objects it knows; declines the others.
    /// </summary>
    public interface ICustomIconProvider
    {
        bool TryResolveIcon(Transform target, out Sprite icon);
    }
}
