/*
 * Callback type that gets the new play status, true while playing.
 */
namespace ELNERA.XRProjBase
{
    public delegate void OnChangePlayStatusDelegate(bool isPlaying);
}
