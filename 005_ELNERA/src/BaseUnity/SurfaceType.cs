namespace ELNERA.BaseUnity
{
    /// <summary>
    /// The Lit shader's _Surface values: opaque or alpha-blended.
    /// </summary>
    public enum SurfaceType
    {
        Opaque = 0,
        Transparent = 1
    }
}
