using ELNERA.XRPlatform;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when a long editor operation ends.
    /// </summary>
    public struct EditorEndAsyncEvent : IEvent
    {
    }
}
