namespace ELNERA.XRProjBase.Localization
{
    /// <summary>
    /// Localization keys that the code names as constants rather than as literals.
    /// </summary>
    public static class Text
    {
        public const string Warning = "{Text.Warning}";
        public const string ConversionInProgress = "{Text.ConversionInProgress}";
    }
}
