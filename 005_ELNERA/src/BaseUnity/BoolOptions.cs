namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Which bool result a <see cref="BoolEventEntry"/> counts as passing.
    /// </summary>
    public enum BoolOptions
    {
        True,
        False
    }
}
