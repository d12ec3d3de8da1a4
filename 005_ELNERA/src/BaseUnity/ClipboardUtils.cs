using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Copies text to and pastes it from the system clipboard.
    /// </summary>
    public static class ClipboardUtils
    {
        public static void Copy(string text) => GUIUtility.systemCopyBuffer = text;

        public static string Paste() => GUIUtility.systemCopyBuffer;
    }
}
