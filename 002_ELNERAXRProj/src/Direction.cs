namespace ELNERA.XRProj
{
    /// <summary>
    /// The axis along which a resizable panel lays out its containers.
    /// </summary>
    public enum Direction
    {
        Horizontal,
        Vertical
    }
}
