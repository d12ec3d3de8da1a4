using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A drawable wraps one node of the timeline's data.
    /// </summary>
    public interface IWrapper
    {
        TimelineNode DataItem { get; set; }
    }
}
