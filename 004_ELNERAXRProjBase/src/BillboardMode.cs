namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Disabled: a popup turns as its settings say. Target: it always turns to face its viewer.
    /// </summary>
    public enum BillboardMode
    {
        Disabled,
        Target,
    }
}
