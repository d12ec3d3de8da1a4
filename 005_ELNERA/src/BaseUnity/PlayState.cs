/*
 * Three play states; Stopped comes first, so it is the default value.
 */
namespace ELNERA.BaseUnity
{
    public enum PlayState
    {
        Stopped,
        Playing,
        Paused
    }
}
