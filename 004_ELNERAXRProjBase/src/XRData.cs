namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A node that holds data of the scene (media, timelines, procedures) rather than a visible object.
    /// </summary>
    public class XRData : XRNode
    {
    }
}
