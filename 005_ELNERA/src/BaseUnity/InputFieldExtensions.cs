using TMPro;

namespace ELNERA.BaseUnity
{
    public static class InputFieldExtensions
    {
        /// <summary>
        /// Selects the field and starts editing it, so typing goes there at once.
        /// </summary>
        public static void Focus(this TMP_InputField input)
        {
            input.Select();
            input.ActivateInputField();
        }
    }
}
