namespace ELNERA.BaseUnity
{
    public static class ReferenceExtensions
    {
        /// <summary>
        /// A plain C# reference check: unlike Unity's overloaded ==, a destroyed object that is
        /// still referenced is not null here.
        /// </summary>
        public static bool IsRefNull(this object obj) => ReferenceEquals(obj, null);
    }
}
