namespace ELNERA.XRProjBase
{
    /// <summary>
    /// What a layer does to its items: hide them, show them in x-ray, cut them with the cut
    /// plane, or identify them.
    /// </summary>
    [System.Flags]
    public enum XRLayerFlag
    {
        None = 0,
        Hide = 1,
        XRay = 2,
        CutPlane = 4,
        Identify = 8,
    }
}
