// Stand-in for StandaloneFileBrowser (SFB), the native file and folder dialogs: there is no desktop to show them on, so
// each dialog answers "no selection" (an empty list, or an empty path for a save), unless the host or a test has queued
// the answer of the next dialog with QueueAnswer.
using System;
using System.Collections.Generic;

namespace SFB
{
    public partial class StandaloneFileBrowser
    {
        private static readonly Queue<string[]> Answers = new Queue<string[]>();

        /// <summary>The paths the next dialog returns (none: the dialog is cancelled).</summary>
        public static void QueueAnswer(params string[] paths) => Answers.Enqueue(paths ?? Array.Empty<string>());

        public static void ClearAnswers() => Answers.Clear();

        private static string[] Next(bool multiselect)
        {
            if (Answers.Count == 0) return Array.Empty<string>();
            var paths = Answers.Dequeue();
            return multiselect || paths.Length <= 1 ? paths : new[] { paths[0] };
        }

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect) => Next(multiselect);

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect) =>
            OpenFilePanel(title, directory, Filter(extension), multiselect);

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect) => Next(multiselect);

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) =>
            SaveFilePanel(title, directory, defaultName, Filter(extension));

        /// <summary>One extension ("xrf") as a filter; none for an empty one.</summary>
        private static ExtensionFilter[] Filter(string extension) =>
            string.IsNullOrEmpty(extension) ? null : new[] { new ExtensionFilter(string.Empty, extension) };

        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions)
        {
            var paths = Next(false);
            return paths.Length > 0 ? paths[0] : string.Empty;
        }
    }
}
