using ELNERA.XRPlatform;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when a long editor operation starts; the views block input until it ends.
    /// </summary>
    public struct EditorBeginAsyncEvent : IEvent
    {
    }
}
