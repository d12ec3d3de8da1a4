namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A node that is part of the scene's world and can be shown or hidden.
    /// </summary>
    public class XRObject : XRNode
    {
        public bool IsActive
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }
    }
}
