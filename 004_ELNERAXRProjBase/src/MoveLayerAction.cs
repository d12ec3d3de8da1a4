namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A move of a layer in its manager's order.
    /// </summary>
    public enum MoveLayerAction
    {
        GoToTop,
        GoToBottom,
        MoveUp,
        MoveDown
    }
}
