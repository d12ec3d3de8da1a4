/*
 * Lets any displayable playback fix its aspect ratio by forwarding the call to its ImageDisplay.
 */
using DG.Tweening;

namespace ELNERA.BaseUnity
{
    public static class DisplayablePlaybackExtensions
    {
        public static void FixAspectRatio(this IDisplayablePlayback playback)
        {
            playback.ImageDisplay.FixAspectRatio();
        }
    }
}
