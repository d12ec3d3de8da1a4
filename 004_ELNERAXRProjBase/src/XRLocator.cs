namespace ELNERA.XRProjBase
{
    /// <summary>
    /// An empty object of the scene: a named place that other objects can be put under.
    /// </summary>
    public class XRLocator : XRNode
    {
        public static XRLocator New() => New<XRLocator>("New Locator");
    }
}
