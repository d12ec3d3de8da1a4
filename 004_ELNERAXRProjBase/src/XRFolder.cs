using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A folder of the scene hierarchy. FolderId names it (the DefaultFolder path token of the
    /// node types filed under it, or a new id for a user folder); Order places it among its
    /// siblings.
    /// </summary>
    public class XRFolder : XRNode
    {
        [SerializeProperty]
        public string FolderId { get; set; }

        [SerializeProperty]
        public int Order { get; set; }
    }
}
