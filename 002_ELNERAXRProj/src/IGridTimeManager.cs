/*
 * Converts between screen positions, timeline times and x positions, with options to force
 * snapping or to snap onto clips.
 */
namespace ELNERA.XRProj
{
    using UnityEngine;

    public interface IGridTimeManager
    {
        float GetTimeInScreenPosition(Vector2 screenPos, bool forceSnap = false);

        float AdjustTime(float time, bool forceSnap = false, bool snapOnClips = true);

        float GetXPositionAtTime(float time);
    }
}
