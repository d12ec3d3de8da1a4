namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Base of the items a timeline is made of: tracks, clips and procedure elements. Timelines are
    /// scene data, filed under the Data folder as media are, where their hierarchy items keep them.
    /// </summary>
    [DefaultFolder("Data")]
    public abstract class TimelineNode : XRData
    {
    }
}
