/*
 * Resolves text through the active language. The text is either used whole as one key, or has each
 * {key} token inside it replaced by that key's text.
 */
using System.Text.RegularExpressions;

namespace ELNERA.Localization
{
    public static class StringExtensions
    {
        public static string GetLocalizedTerm(this Term term) { return term.Value; }

        public static string GetLocalizedText(this string text, bool replacePatterns = true)
        {
            if (replacePatterns == false)
            {
                // The whole string is the key and is lowercased, so "Menu.Play" looks up
                // "menu.play".
                return LocalizationSource.Instance.GetTerm(text).Value;
            }

            // For example, "Score: {ui.score}" yields the token {ui.score} and the key ui.score,
            // and text with no braces comes back unchanged.
            var matchesEnum = new Regex(LocalizationSource.TOKEN_REGEX).Matches(text);
            foreach (Match match in matchesEnum)
            {
                var key     = match.Value.Substring(1, match.Length - 2);
                var replace = LocalizationSource.Instance.GetTerm(key);
                if (replace != null)
                {
                    // String.Replace swaps every occurrence of the token, and a missing key puts
                    // its lowercased key text in its place.
                    text = text.Replace(match.Value, replace.GetStringValue());
                }
            }

            return text;
        }
    }
}
