namespace ELNERA.XRPlatform
{
    /// <summary>
    /// Marks a type as an event that the <see cref="IEventSystem"/> can carry to its listeners.
    /// </summary>
    public interface IEvent
    {
    }
}
