/*
 * Four loop modes: None (the default), Clamp, Loop and PingPong.
 */
namespace ELNERA.XRProjBase
{
    public enum LoopMode
    {
        None,
        Clamp,
        Loop,
        PingPong,
    }
}
