using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public static partial class TrackUtility
    {
        /// <summary>
        /// The track itself or the nearest of the groups holding it that is a T.
        /// </summary>
        public static bool TryGetFromParent<T>(TimelineTrack track, out T result) where T : IActionTrack
        {
            for (var node = track; node != null; node = node.transform.parent != null ? node.transform.parent.GetComponent<TimelineTrack>() : null)
            {
                if (node is T found)
                {
                    result = found;
                    return true;
                }
            }

            result = default;
            return false;
        }
    }
}
