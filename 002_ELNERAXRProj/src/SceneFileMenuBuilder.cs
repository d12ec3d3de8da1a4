/*
 * Builds the scene file context menu with Save, Export HTML5 and Close, and Awake binds Ctrl+S to
 * the same save routine. Save awaits the scene manager and reports success or failure in a
 * one-second toast. The HTML5 export copies the web player files from StreamingAssets into a
 * chosen folder, then writes the active project into its project subfolder.
 */
using System;
using System.IO;
using System.Linq;
using ELNERA.Localization;
using ELNERA.BaseUnity;
using Cysharp.Threading.Tasks;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using static UnityEngine.KeyCode;

namespace ELNERA.XRProj {

    public class SceneFileMenuBuilder : ContextMenuBuilder {
        [FormerlySerializedAs("SavedToast")]
        [SerializeField] private Toast _savedToast;

        // Zenject
        [Inject] private Html5RunnerWindow _html5Window;
        [Inject] private EditorScene _editor;
        [Inject] private HotkeyManager _hotkeys;
        [Inject] private EditorSceneManager _sceneManager;
        [Inject] private EditorProjectManager _projectManager;
        [Inject] private IDialogBox _dialog;

        protected override void Awake() {
            base.Awake();
            _hotkeys.RegisterCommand("SaveScene", String.Empty, false, SaveScene, S, HotkeyFlags.Ctrl, true);
        }

        // Files that we should not copy (.gitignore, "README.md", etc)
        private static readonly string[] IgnoreFiles = {
            ".gitingore", ".tern-project", "README.md", "run_server.bat", "update_configs.ps1", "use_this_config.json"
        };

        // Directories to ignore
        private static readonly string[] IgnoreDirectories = {
            ".git", "layouts"
        };

        public override void AddOptions() {
            AddOption("Save", SaveScene, CanSave);
            AddOption("ExportHtml5", ExportHtml5, CanExport);
            AddOption("Close", Close);
        }

        private void Close() {
            // The unload is passed to VerifySaveAndExecute rather than called directly.
            _sceneManager.VerifySaveAndExecute(_sceneManager.Unload, "");
        }

        private bool CanExport() {
            return _projectManager.ActiveScene != null;
        }

        private void ExportHtml5() {
            Internal_ExportHtml5();
        }

        private static bool IgnoreFile(string file) {
            // Filter for the web copy: a value is skipped when it ends in .meta, equals a listed
            // file name exactly, or starts with .git or layouts. So "layouts/page.html" is skipped
            // but "docs/README.md" is not.
            return file.EndsWith(".meta") ||
                   IgnoreFiles.Contains(file) ||
                   IgnoreDirectories.Any(file.StartsWith);
        }

        private void Internal_ExportHtml5() {
            var directory =
                SFB.StandaloneFileBrowser.OpenFolderPanel(
                    "SelectFolder", string.Empty, false);

            // Only a single non-empty selection goes ahead. A folder that already has contents
            // needs a Yes before the export runs.
            if (directory.Length == 1 && !string.IsNullOrEmpty(directory[0])) {
                if (Directory.Exists(directory[0]) &&
                    !FileUtils.IsDirectoryEmpty(directory[0])) {
                    _dialog.ShowDialog(
                        "{Text.Alert}",
                        "{Text.DirectoryNotEmpty}",
                        DialogBox.YesCancel(Action));
                } else {
                    Action();
                }

                async void Action() {
                    try {
                        // Deleting, recreating and copying run on the thread pool; the project
                        // export and the window are handled after switching back to the main
                        // thread.
                        await UniTask.SwitchToThreadPool();
                        // The delete is recursive, so everything already in the chosen folder is
                        // removed before the web files are copied in.
                        Directory.Delete(directory[0], true);
                        Directory.CreateDirectory(directory[0]);

                        // Serve any other file
                        FileUtils.CopyFilesRecursively(Path.Combine(Application.streamingAssetsPath, "Web"),
                            directory[0], IgnoreFile);

                        await UniTask.SwitchToMainThread();
                        await _projectManager.ExportForWeb(Path.Combine(directory[0], "project"));
                        _html5Window.Show(directory[0]);
                    } catch (Exception e) {
                        // The handler returns to the main thread before showing the dialog and
                        // logging, since the failure may have happened on the thread pool.
                        await UniTask.SwitchToMainThread();
                        _dialog.ShowDialog("{Text.Error}", "{Text.Html5.ExportError}");
                        Debug.LogError(e);
                    }
                }
            }
        }

        private bool CanSave() {
            return true;
        }

        private async void SaveScene() {
            try {
                await _sceneManager.Save();

                // Exceptions from Save are caught inside this async void method, so a failure
                // becomes a toast instead of escaping.
                _savedToast.Show("{Text.SceneSaved}".GetLocalizedText(true), 1f);
            } catch (Exception e) {
                Debug.LogException(e);
                _savedToast.Show("{Text.ErrorSavingScene}".GetLocalizedText(true), 1f);
            }
        }
    }
}
