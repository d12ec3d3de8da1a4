/*
 * Keeps the project list in step with the local project library and offers importing and creating
 * projects. Start subscribes to the library's begin-import, update and delete events, then adds
 * every existing local file, so the list is filled once and later kept current by events. An
 * import adds an entry that shows an importing operation, an update replaces any entry with the
 * same Id, and a delete removes it if present. Creating a project goes through the scene manager's
 * save check, unloads the current project, waits a frame, then opens the name dialog.
 */
using System;
using ELNERA.XRProj.Events;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using SFB;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ELNERA.BaseUnity;
using Cysharp.Threading.Tasks;
using ELNERA.Localization;

namespace ELNERA.XRProj {
    public class SceneLibraryView : EditorView {
        public override string Id { get; } = "ImportModel";

        /// <summary>
        /// SceneFiles is static, so it is initialised before this instance field and the filter
        /// receives the project extension.
        /// </summary>
        private readonly ExtensionFilter[] _importFilters = { new("Projects", SceneFiles) };

        //project import 
        [SerializeField] private Button _importButton;
        [SerializeField] private Button _createButton;

        [SerializeField] private ProjectsLibraryListView _projectList;

        // Code to inject
        [Inject] XREditorProjectLibrary _lib;
        [Inject] LicenseManager _license;
        [Inject] EditorProjectManager _editorProjectManager;
        [Inject] HierarchyView _hierarchyView;
        [Inject] EditorSceneManager _sceneManager;
        [Inject] CreateProjectDialog _createProjectDialog;

        private static readonly String[] SceneFiles = { XRFileProject.EXTENSION };

        /// <summary>
        /// Lists the library's local projects and follows its imports, saves and deletions. A trial
        /// licence may not import projects.
        /// </summary>
        private void Start() {
            _lib.OnBeginImport.AddListener(Lib_OnBeginImport);
            _lib.OnUpdateLocal.AddListener(Lib_OnUpdateScene);
            _lib.OnDeleteLocal.AddListener(Lib_OnDeleteScene);
            _importButton.interactable = !_license.IsTrial;
            _importButton.onClick.AddListener(ImportProjects);
            _createButton.onClick.AddListener(CheckProject);

            foreach (var file in _lib.GetLocalFiles()) {
                Lib_OnUpdateScene(file);
            }
        }

        private void Lib_OnDeleteScene(string sceneId) {
            if (_projectList.HasItem(sceneId)) {
                _projectList.RemoveItem(sceneId);
            }
        }

        private void Lib_OnBeginImport(PhysicalXRFileProject file) {
            _projectList.AddItem(file).BeginOperation("{Text.Importing}");
        }

        private void Lib_OnUpdateScene(PhysicalXRFileProject file) {
            string sceneId = file.Id;
            // Removing first makes an update replace any earlier entry for the Id; Start uses the
            // same path for the initial fill.
            if (_projectList.HasItem(sceneId)) {
                _projectList.RemoveItem(sceneId);
            }
            _projectList.AddItem(sceneId, file);
        }

        private void ImportProjects() {
            if (_license.IsTrial) {
                throw new System.Exception("Should not be able to import scenes if your license is trial");
            }

            var path = FileBrowser.OpenFilePanel(
                "Select", "ToImportFolder", _importFilters, true);

            foreach (var directory in path) {
                _lib.ImportFile(directory);
            }
        }

        private void CheckProject() {
            _sceneManager.VerifySaveAndExecute( async () => {
                _editorProjectManager.UnloadProject();

                await UniTask.DelayFrame(1); // For loading new scene in the next Frame

                _createProjectDialog.Show(CreateProject);
            }, "");
        }

        private async void CreateProject(string nameProject) {
            // The library creates the empty project file and the project manager then opens it;
            // nothing in this method follows the fifteen-frame wait.
            _editorProjectManager.CreateEmpty(_lib.CreateEmpty(nameProject));
            await UniTask.DelayFrame(15); // Awaits some frames for proper load of the scene
        }
    }
}
