/*
 * Native dialogs for opening files, opening folders and choosing a save path; the file dialogs
 * take ExtensionFilter arrays. The plain versions return the chosen paths directly, while the
 * Async versions deliver them through a callback. Open calls can allow multiple selections, and
 * the save dialog takes a default file name.
 */
using System;

using UnityEngine;

namespace SFB
{
    public interface IStandaloneFileBrowser
    {
        string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect);
        string[] OpenFolderPanel(string title, string directory, bool multiselect);
        string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions);

        void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<string[]> cb);
        void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<string[]> cb);
        void SaveFilePanelAsync(string title, string directory, string defaultName, ExtensionFilter[] extensions, Action<string> cb);
    }
}
