namespace ELNERA.BaseUnity
{
    /// <summary>
    /// The return type a <see cref="BoolEventEntry"/> expects from its method.
    /// </summary>
    public enum TypesForComparison
    {
        Bool,
        Float,
        Int,
        Object
    }
}
