/*
 * Shows one project file as an item in the library list, with its name and preview, and offers
 * loading, renaming, deleting, exporting, archiving and a VR preview. ItemSetup subscribes to four
 * event types and Dispose removes the same four, so the two lists must stay in step. The item's
 * CanvasGroup alpha marks the project that is open: half transparent while it is loaded, opaque
 * otherwise. Renaming the active project changes the live scene, while renaming a closed one
 * rewrites the scene entry and the metadata inside its zip archive on disk. Archiving exports the
 * project and deletes the local copy only when the export succeeded.
 */
using System;
using ELNERA.Localization;
using ELNERA.XRProj.Events;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.BaseUnity;
using JetBrains.Annotations;
using UnityEngine.UI;
using Newtonsoft.Json;
using SFB;
using System.Drawing;
using Zenject;
using ELNERA.XRSerializer;
using UnityEngine;
using UnityEngine.EventSystems;
using Cysharp.Threading.Tasks;
using TMPro;
using Ionic.Zip;
using System.Text.RegularExpressions;
using System.Linq;
using CanvasGroup = UnityEngine.CanvasGroup;
using Newtonsoft.Json.Linq;
using XRProj.Project;

using Color = UnityEngine.Color;
using Formatting = Newtonsoft.Json.Formatting;
using Object = UnityEngine.Object;

namespace ELNERA.XRProj {

    public class SceneFileItem : LibraryListItem<PhysicalXRFileProject>, IPointerClickHandler {
        /// <summary>
        /// Alpha for the item's CanvasGroup while its project is loaded in the editor; 1.0 means
        /// not open.
        /// </summary>
        private const float ALPHA_OPEN_INDICATOR = 0.5f;


        // Zenject attributes
        [Inject] private EditorScene _editor;
        [Inject] private IEventSystem _eventSystem;
        [Inject] private IXRProjectManager _projManager;
        [Inject] private XREditorProjectLibrary _editorProjectLibrary;

        // Component
        private CanvasGroup _sceneOpenIndicator;


        protected override bool UseContextMenu { get { return true; } }

        protected override void Awake() {
            base.Awake();
            // Needs a CanvasGroup on the same GameObject, and the item starts opaque until a load
            // event for it arrives.
            _sceneOpenIndicator = GetComponent<CanvasGroup>();
            _sceneOpenIndicator.alpha = 1.0f;
        }

        protected override void ItemSetup(PhysicalXRFileProject data) {
            base.ItemSetup(data);

            _eventSystem.AddListener<EditorProjectRenamedEvent>(ProjectRenamed);
            _eventSystem.AddListener<ProjectSavedEvent>(ProjectSaved);
            _eventSystem.AddListener<ProjectLoadedEvent>(OnProjectLoaded);
            _eventSystem.AddListener<ProjectUnloadedEvent>(OnProjectUnloaded);
        }

        public override void Dispose() {
            base.Dispose();
            _eventSystem.RemoveListener<EditorProjectRenamedEvent>(ProjectRenamed);
            _eventSystem.RemoveListener<ProjectSavedEvent>(ProjectSaved);
            _eventSystem.RemoveListener<ProjectLoadedEvent>(OnProjectLoaded);
            _eventSystem.RemoveListener<ProjectUnloadedEvent>(OnProjectUnloaded);
        }

        /// <summary>
        /// True when this project is the active one or its library entry has an operation underway;
        /// CanDelete refuses deletion in either case.
        /// </summary>
        private bool IsEditing() {
            return _projManager.ActiveProject == Data 
                   || _editorProjectLibrary[Data.Id].HasOngoingOperation;
        }

        public override bool CanRename() {
            // Refuses a rename only when the project is active and also has an operation underway;
            // an active project with no operation is renamed through the live scene in OnRename.
            return _projManager.ActiveProject != Data || !_editorProjectLibrary[Data.Id].HasOngoingOperation;
        }

        public override bool CanDelete() {
            return !IsEditing();
        }

        public override string GetName() {
            return Data.Name;
        }

        protected override Texture2D GetPreview() {
            return Data.PreviewImage;
        }

        protected override void Internal_Delete() {
            _editorProjectLibrary.LocalDelete(Info.Id);
        }

        protected override void OnRename(string newName) {
            Data.Name = newName;
            // An open project is renamed in memory, and the hierarchy event carries both the old
            // and the new scene name.
            if (_projManager.ActiveProject == Data) {
                var formerName = _projManager.ActiveScene.name;

                _projManager.ActiveScene.name = newName;
                _projManager.ProjectName = newName;
                _eventSystem.Invoke(new HierarchyTransformRenamedEvent(_projManager.ActiveScene.transform, formerName, newName));
            }
            else {
                // The modification time is set before the metadata is serialized, so the new
                // metadata carries it; the scene entry and the metadata entry are then replaced
                // and saved in one Save, and the archive is disposed at the end of the block.
                using var zipFile = new ZipFile(Data.Path);
                Data.DateModified = DateTime.UtcNow.TruncateMilliseconds();
                var metaData = JsonConvert.SerializeObject(new XRProjectMeta(Data));

                Internal_RenameSceneFromFile(zipFile, newName);

                zipFile.UpdateEntry(XRFileProject.PROJ_META_ENTRY, metaData);
                zipFile.Save();
            }
        }

        private void ProjectSaved(ProjectSavedEvent @event) {
            if (@event.Project == Data) {
                Refresh();
            }
        }

        private void OnProjectLoaded(ProjectLoadedEvent @event) {
            // Every load event sets the alpha, so loading another project makes this item opaque
            // again.
            _sceneOpenIndicator.alpha = @event.Project == Data ? ALPHA_OPEN_INDICATOR : 1.0f;
        }

        private void OnProjectUnloaded(ProjectUnloadedEvent @event) {
            if (@event.Project == Data) {
                _sceneOpenIndicator.alpha = 1.0f;
            }
        }


        private void ProjectRenamed(EditorProjectRenamedEvent e) {
            if (e.Project == Data) {
                Refresh();
            }
        }

        public void PreviewInVR() {
            _editor.LoadPresentation(Data, JoinPresentationOptions.Offline, true);
        }

        public async void ExportFile() {
            await Internal_Export("{Text.Exporting}");
        }

        private async UniTask<bool> Internal_Export(string message) {
            string directory =
                StandaloneFileBrowser.SaveFilePanel(
                    "Export", FileUtils.GetDocumentsFolder("XRProj", "Scenes"), Data.Name, XRFileProject.EXTENSION);

            // With no path chosen, no operation starts and false is returned.
            if (!string.IsNullOrEmpty(directory)) {
                BeginOperation(message);

                var hasErrors = false;
                // Any exception from the export or from opening the folder becomes a false result,
                // and CompleteOperation runs in both cases so the item's busy state ends.
                try {
                    await _editorProjectLibrary.ExportFile(Data, directory, UpdateOperationProgress);
                    FileUtils.ShowInExplorer(directory);
                }
                catch {
                    hasErrors = true;
                }
                finally {
                    CompleteOperation();
                }

                return !hasErrors;
            }

            return false;
        }

        public async void ArchiveFile() {
            // A cancelled or failed export leaves the local copy in place.
            if (await Internal_Export("{Text.Archiving}")) {
                Internal_Delete();
            }
        }

        public void LoadScene() {
            // An outdated local copy needs confirmation first; the No button carries no action, so
            // nothing is loaded.
            if (_editorProjectLibrary.Items[Id].LocalStatus == XRFileStatus.Outdated) {
                DialogBox.ShowDialog("{Text.Alert}", "{Text.Warning.ProjectOutdated}", 
                    new DialogButton("{Text.Warning.Yes}", () => ReallyLoadScene()),
                    new DialogButton("{Text.Warning.No}")
                );
            } else {
                ReallyLoadScene();
            }
        }

        /// <summary>
        /// Unsaved changes of the open scene are asked about first, as for any other project change.
        /// </summary>
        private void ReallyLoadScene() {
            _editor.CheckIfCanExecute(async () => await _projManager.LoadProjectAsync(Data));
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
            // Only a double click loads the project.
            if (eventData.clickCount == 2) {
                LoadScene();
            }
        }

        private void Internal_RenameSceneFromFile(ZipFile zipFile, string newName) {
            // The pattern is not anchored at the start, so for Id "abc" an entry such as
            // "data/abc_Main.xrs" matches; First throws when no entry name matches.
            var regex = new Regex($"({Data.Id})_.*\\.xrs$");
            var sceneFile = zipFile.EntryFileNames.First(fileName => regex.IsMatch(fileName));
            // The entry holds a JSON array of typed records, which UpdateSceneName edits in place
            // before it is written back without indentation.
            var json = JArray.Parse(zipFile[sceneFile].ExtractToText());

            UpdateSceneName(json, newName);

            // Update the scene file
            zipFile.UpdateEntry(sceneFile, json.ToString(Formatting.None));
        }

        /// <summary>
        /// Keeps records whose type token names a type assignable from SerializedObjectData, takes
        /// their values arrays and keeps those holding a component whose type is assignable from
        /// XRScene. It then renames the first element of such an array that has a Name property and
        /// stops, leaving later matches untouched. If no element has a Name property, the JSON
        /// stays unchanged.
        /// </summary>
        private static void UpdateSceneName(JArray json, string newName) {
            foreach (var array in from token in json.Where(token => 
                             token[XRSceneAssetUpdater.TYPE_TOKEN].ToObject<Type>().IsAssignableFrom(typeof(SerializedObjectData)))
                         select (JArray)token[XRSceneAssetUpdater.VALUES_TOKEN] into array where array
                         .Any(jToken => jToken["ComponentType"].ToObject<Type>()
                         .IsAssignableFrom(typeof(XRScene))) select array.ToArray()) {
                foreach (var scene in array) {
                    // Find a serializable property with the name tag
                    var nameToken = scene["SerializedProperties"]["Name"];
                    if (nameToken is not null) {
                        // Found the first that matches, update the scene name and exit
                        nameToken.Replace(newName);
                        return;
                    }
                }
            }
        }
    }
}
