/*
 * Stores a TMP input field's text as a string preference, saved when editing ends. It also adds
 * extension methods that save or clear that preference from the field itself. SavePreference does
 * nothing when the field has no TextInputPreference, while ClearPreference expects one to be
 * present.
 */
namespace ELNERA.XRPlatform
{
    public class TextInputPreference : UserPreference<TMPro.TMP_InputField, string>
    {
        public override void LoadPreference()
        {
            Component.text = Preference;
        }

        public override void RegisterSaveEvent()
        {
            Component.onEndEdit.AddListener(SetPreference);
        }
    }

    public static class TMP_InputFieldPrefExtensions
    {

        public static void SavePreference(this TMPro.TMP_InputField input)
        {
            if (input.TryGetComponent<TextInputPreference>(out var prefComponent))
            {
                prefComponent.SetPreference(input.text);
            }
        }

        public static void ClearPreference(this TMPro.TMP_InputField input)
        {
            input.GetComponent<TextInputPreference>().ClearPreference();
        }
    }
}
