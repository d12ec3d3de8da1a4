/*
 * Turns the first exception logged in a built player into a shutdown. The constructor subscribes
 * to Application.logMessageReceived. On a LogType.Exception message the handler unsubscribes, runs
 * a project backup and a localized error dialog together, waits for both and then quits. Editor
 * sessions are ignored, and the dialog shows the backup path only when a project is active.
 */
using System;
using Cysharp.Threading.Tasks;
using ELNERA.Localization;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class XRExceptionCatcher : IDisposable
    {
        private IDialogBox _dialogBox;
        private EditorSceneManager _sceneManager;
        private EditorProjectManager _projectManager;

        private bool _disposed = false;
        
        public XRExceptionCatcher(IDialogBox dialogBox, EditorProjectManager projectManager, EditorSceneManager sceneManager)
        {
            _dialogBox = dialogBox;
            _projectManager = projectManager;
            _sceneManager = sceneManager;
            
            Application.logMessageReceived += Application_OnLogMessageReceived;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            
            _disposed = true;
            Application.logMessageReceived -= Application_OnLogMessageReceived;
        }
        
        /// <summary>
        /// The signature matches Application.LogCallback; async void lets the handler await the
        /// backup and the dialog.
        /// </summary>
        private async void Application_OnLogMessageReceived(string condition, string stacktrace, LogType type)
        {
            //do not perform these actions, if the editor is running in inspector
            if (Application.isEditor)
            {
                return;
            }

            if (type == LogType.Exception)
            {
                // Unsubscribing first means exceptions logged during the backup or the dialog do
                // not start a second shutdown.
                Dispose();
                await UniTask.WhenAll(BackupAsync(), DisplayErrorPopupAsync());
                Close();
            }
        }

        private async UniTask DisplayErrorPopupAsync()
        {
            bool closed = false;

            string GetMessage()
            {
                if (_projectManager.ActiveProject is null)
                {
                    return "{Text.Program.ErrorMessage}".GetLocalizedText();
                }

                var path = GetBackupPath(_projectManager.ProjectEditor.Project);
                return ("{Text.Program.ErrorMessage}\n{Text.Program.BackupPath}\n" + path).GetLocalizedText();
            }

            string title = "{Text.Program.ErrorTitle}".GetLocalizedText();
            _dialogBox.ShowDialog(title, GetMessage(), new DialogButton("Ok", () =>
            {
                closed = true;
            }));

            // Completes only after the Ok button callback sets closed.
            await UniTask.WaitUntil(() => closed);
        }

        private async UniTask BackupAsync()
        {
            try
            {
                // Without an active project, nothing is saved.
                if (_projectManager.ActiveProject != null)
                {
                    var project = _projectManager.ProjectEditor.Project;
                    // Repoints the project at a new backup path before awaiting the scene
                    // manager's save.
                    project.Path = GetBackupPath(project);
                    await _sceneManager.Save();
                }
            }
            catch (Exception e)
            {
                // A failed save is logged as an exception; the handler is already unsubscribed, so
                // this does not recurse.
                Debug.LogException(e);
            }
        }

        private static string GetBackupPath(PhysicalXRFileProject project)
        {
            // Keeps the project's current file extension for the backup.
            string t = System.IO.Path.GetExtension(project.Path);
            // Backups go in a folder under the desktop, which is created on demand.
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "XRProj\\Backups");
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            // The name is a timestamp with literal h, m and s markers, then an underscore, the
            // project name and the extension.
            string fileName = DateTime.Now.ToString("yyyy-MM-dd_hh\\hmm\\mss\\s") + "_" + project.Name + t;
            return System.IO.Path.Combine(path, fileName);
        }
        
        private void Close()
        {
            Application.Quit();
        }
    }
}
