using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A folder of the scene hierarchy. FolderId names it (the DefaultFolder path token of the
    /// node types filed under it, else the new id it has from its creation); Order places it
    /// among its siblings.
    /// </summary>
    public class XRFolder : XRNode
    {
        [SerializeProperty]
        public string FolderId { get; set; } = GuidUtils.NewGuid();

        [SerializeProperty]
        public int Order { get; set; }
    }
}
