/*
 * Wraps the StandaloneFileBrowser open and save dialogs so that each context string remembers the
 * last folder used. The folder is stored in PlayerPrefs under a key built from the class name and
 * the context.
 */
using System.IO;
using UnityEngine;
using SFB;

namespace ELNERA.XRProj
{
    public static class FileBrowser
    {
        public static string[] OpenFilePanel(string title, string context, ExtensionFilter[] extensions, bool multiselect)
        {
            // Example: context "Models" gives the key "FileBrowser.Models". With nothing stored
            // yet, the dialog gets an empty start directory.
            string key = $"{nameof(FileBrowser)}.{context}";
            string directory = PlayerPrefs.GetString(key, string.Empty);

            string[] filenames = SFB.StandaloneFileBrowser.OpenFilePanel(title, directory, extensions, multiselect);
            // Only the first chosen file's folder is stored. An empty result leaves the saved
            // folder unchanged.
            if (filenames.Length > 0)
                PlayerPrefs.SetString(key, Path.GetDirectoryName(filenames[0]));
                
            return filenames;
        }

        public static string SaveFilePanel(string title, string context, string defaultName, ExtensionFilter[] extensions)
        {
            string key = $"{nameof(FileBrowser)}.{context}";
            string directory = PlayerPrefs.GetString(key, string.Empty);

            string filename = StandaloneFileBrowser.SaveFilePanel(title, directory, defaultName, extensions);
            // A null or empty filename keeps the previous folder, so Path.GetDirectoryName is
            // never called on it.
            if (!string.IsNullOrEmpty(filename))
            {
                PlayerPrefs.SetString(key, Path.GetDirectoryName(filename));
            }
            
            return filename;
        }
    }
}
