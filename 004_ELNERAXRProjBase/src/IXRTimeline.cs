namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Something a timeline player opens: an animation or a procedure.
    /// </summary>
    public interface IXRTimeline
    {
        string Name { get; }
        float Duration { get; }
    }
}
