namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Whether a <see cref="BoolEventEntry"/> passes when the returned object is or is not the one
    /// compared.
    /// </summary>
    public enum ObjectComparison
    {
        Equal,
        NotEqual
    }
}
