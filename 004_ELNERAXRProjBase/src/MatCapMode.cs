namespace ELNERA.XRProjBase
{
    /// <summary>
    /// How a renderer's materials are shaded when PBR is off: by the matcap's baked light, or in
    /// their flat colour.
    /// </summary>
    public enum MatCapMode
    {
        Lit,
        Unlit,
    }
}
