/*
 * Gives a TextMeshPro UI text a localizer on demand and reads a term's text.
 */
using TMPro;

using UnityEngine;

namespace ELNERA.Localization
{
    public static class TextMeshExtensions
    {
        public static void SetLocalizedText(this TextMeshProUGUI field, string text)
        {
            if (!field.TryGetComponent(out TextMeshProLocalizer localizer))
            {
                // Added at runtime when it is missing, and its OnEnable finds Value empty, so
                // nothing is shown until the next line runs.
                localizer = field.gameObject.AddComponent<TextMeshProLocalizer>();
            }

            // Assigning Value triggers Locate at once.
            localizer.Value = text;
        }

        public static string GetStringValue(this Term term) { return term.Value; }
    }
}
