/*
 * Checks whether a timeline track, or tracks related to it, implement a given action track
 * interface.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public static partial class TrackUtility
    {
        public static bool ContainsOnParent<T>(TimelineTrack track) where T : IActionTrack
        {
            return TryGetFromParent<T>(track, out _);
        }
    
        /// <summary>
        /// Depth-first search through TrackGroup children that counts the track itself and stops at
        /// the first match.
        /// </summary>
        public static bool ContainsOnChildren<T>(this TimelineTrack timelineTrack) where T : IActionTrack
        {
            if(timelineTrack is T) return true;
            if(timelineTrack is TrackGroup group)
            {
                for(var i = 0; i < group.Children.Count; i++)
                {
                    if (ContainsOnChildren<T>(group.Children[i])) return true;
                }
            }
            return false;
        }
    }
}
