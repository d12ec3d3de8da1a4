namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Base of the items a timeline is made of: tracks, clips and procedure elements.
    /// </summary>
    public abstract class TimelineNode : XRData
    {
    }
}
