namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The side of a popup where the line to its target starts.
    /// </summary>
    public enum PopupConnectionPoint
    {
        Bottom,
        Top,
        Left,
        Right,
    }
}
