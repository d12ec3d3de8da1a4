/*
 * Builds the localization key of an enum member and resolves it through the token-replacing text
 * lookup.
 */
using System;

namespace ELNERA.Localization
{
    public static class EnumExtensions
    {
        public static string LocalizationId(this Enum enumerator)
        {
            // For example, member Red of enum Color gives "{Text.Color.Red}", and the lookup
            // lowercases it to the key text.color.red.
            return "{Text." + enumerator.GetType().Name + "." + enumerator + "}";
        }

        public static string LocalizedName(this Enum enumerator) { return LocalizationId(enumerator).GetLocalizedText(); }
    }
}
