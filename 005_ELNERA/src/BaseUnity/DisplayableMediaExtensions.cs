/*
 * Computes width over height as float division, e.g. 1920 by 1080 gives about 1.78.
 */
namespace ELNERA.BaseUnity
{
    public static class DisplayableMediaExtensions
    {
        public static float GetAspectRatio(this IDisplayableMedia media)
        {
            return (float)media.Width / media.Height;
        }
    }
}
