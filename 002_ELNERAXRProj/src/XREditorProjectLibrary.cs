/*
 * Manages the library of locally stored XR projects: it imports project archives into local
 * storage, creates new projects from a model or empty, exports projects to a chosen path and
 * unpacks project content for library items. Imports raise OnBeginImport first, and each path ends
 * in AddLocalFile, which also raises OnUpdateLocal for physical files; removals raise
 * OnDeleteLocal. Saved-project events from the event system either refresh an existing item or add
 * a new one. Zip work runs on the thread pool, with progress handed back on the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using Cysharp.Threading.Tasks;
using Ionic.Zip;
using Ionic.Zlib;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using JetBrains.Annotations;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using AssetMetadata = ELNERA.BaseUnity.AssetMetadata;
using Object = UnityEngine.Object;

namespace ELNERA.XRProj
{
    public class XREditorProjectLibrary : XRCachedProjectLibrary
    {
        /// <summary>
        /// Raised before an import starts, with the project being imported, so listeners can show
        /// progress for it.
        /// </summary>
        public UnityEvent<PhysicalXRFileProject> OnBeginImport { get; } = new GenericEvent<PhysicalXRFileProject>();

        public UnityEvent<PhysicalXRFileProject> OnUpdateLocal { get; } = new GenericEvent<PhysicalXRFileProject>();
        public UnityEvent<string> OnDeleteLocal { get; } = new GenericEvent<string>();
        
        [Inject] private IEventSystem _eventSystem;
        [Inject] private SceneIdUpdater _sceneIdUpdater;
        [Inject] private IProjectTemplateSettings _template;
        
        protected override void Awake()
        {
            base.Awake();
            // Subscribed after base.Awake so the inherited setup has run before save events can
            // reach OnProjectSaved.
            _eventSystem.AddListener<Events.ProjectSavedEvent>(OnProjectSaved);
        }

        /// <summary>
        /// A saved project already in Items only gets a data-update notification; an unknown one is
        /// added as a new local file, and the cast throws if the project is not an XRFileProject.
        /// </summary>
        private void OnProjectSaved(Events.ProjectSavedEvent e)
        {
            if (Items.TryGetValue(e.Project.Id, out var item))
            {
                item.OnDataUpdate.Invoke();
                return;
            }
            AddLocalFile((XRFileProject)e.Project);
        }

        protected override void AddLocalFile(XRFileProject localFile)
        {
            base.AddLocalFile(localFile);
            // Only physical projects raise OnUpdateLocal; other XRFileProject kinds are added
            // silently.
            if (localFile is PhysicalXRFileProject physical)
                OnUpdateLocal?.Invoke(physical);
        }

        protected override void RemoveLocalFile(string id)
        {
            base.RemoveLocalFile(id);
            OnDeleteLocal?.Invoke(id);
        }

        public IEnumerable<PhysicalXRFileProject> GetLocalFiles()
        {
            return this.Select(item => item.LocalFile).FilterCast<PhysicalXRFileProject>();
        }

        public async void ImportFile(string path)
        {
            await ImportFile(path, null);
        }
        
        /// <summary>
        /// Imports the archive at path directly when no library item has its ID; otherwise it shows
        /// a dialog whose Overwrite choice removes the existing entry and reimports, whose Create
        /// New choice copies the project under a new ID, and whose Cancel choice does nothing. In
        /// the dialog case this method returns right after showing the dialog, before any choice is
        /// made.
        /// </summary>
        public async UniTask ImportFile(string path, [CanBeNull] Action<Exception> onError)
        {
            var file = new PhysicalXRFileProject(path);
            if (!Items.ContainsKey(file.Id))
            {
                await Internal_ImportFileAsync(file, onError);
                return;
            }

            var overwriteBtn = new DialogButton("{Text.Overwrite}", async () =>
            {
                RemoveLocalFile(file.Id);
                await Internal_ImportFileAsync(file, onError);
            });
            // Builds a fresh project carrying the source name and preview, then has the scene ID
            // updater rewrite the source under the fresh ID, with output location taken from
            // GetLocalPath; the result's path and name replace the fresh project's before it is
            // added.
            var newBtn = new DialogButton("{Text.CreateNew}", async () =>
            {
                try
                {
                    var newFile = new PhysicalXRFileProject()
                    {
                        Name = file.Name,
                        PreviewImage = file.PreviewImage,
                    };
                    
                    OnBeginImport?.Invoke(newFile);
                    Debug.Log("OnBeginImport");
                    // Dirty fix import progress
                    await UniTask.Delay(2000);
                    var newFileData = await _sceneIdUpdater.Run(file, newFile.Id,
                        project => GetLocalPath(project.Id, project.Extension));
                    newFile.Path = newFileData.Path;
                    newFile.Name = newFileData.Name;
                    AddLocalFile(newFile);
                }
                catch (Exception exception)
                {
                    onError?.Invoke(exception);
                    Debug.LogException(exception);
                }
            });
            var cancel = new DialogButton("{Text.Cancel}", null);
            DialogService.ShowDialog(XRProjBase.Localization.Text.Warning, "{Text.DuplicatedProject}", overwriteBtn, newBtn, cancel);
        }
        
        /// <summary>
        /// Always imports as a copy under a fresh ID, without the duplicate check or the dialog;
        /// unlike the dialog path, exceptions are not caught here, so they reach the awaiting
        /// caller.
        /// </summary>
        public async UniTask<PhysicalXRFileProject> ImportProjectAsNew(string path, [CanBeNull] Action<Exception> onError)
        {
            var file = new PhysicalXRFileProject(path);
            var newFile = new PhysicalXRFileProject()
            {
                Name = file.Name,
                PreviewImage = file.PreviewImage,
            };
            
            OnBeginImport?.Invoke(newFile);
            // Dirty fix import progress
            await UniTask.Delay(2000);
            var newFileData = await _sceneIdUpdater.Run(file, newFile.Id,
                project => GetLocalPath(project.Id, project.Extension));
            newFile.Path = newFileData.Path;
            newFile.Name = newFileData.Name;
            AddLocalFile(newFile);
            return newFile;
        }
        
        /// <summary>
        /// Re-saves the archive uncompressed to the library's local path on a worker thread, then
        /// points the project at that copy and registers it; any exception is logged and passed to
        /// onError instead of being rethrown.
        /// </summary>
        async UniTask Internal_ImportFileAsync(PhysicalXRFileProject file, [CanBeNull] Action<Exception> onError)
        {
            try
            {
                OnBeginImport.Invoke(file);
                await UniTask.Run(() =>
                {
                    var localPath = GetLocalPath(file.Id, file.Extension);
                    using (var zipStream = file.GetReadStream())
                    {
                        using (var zip = ZipFile.Read(zipStream))
                        {
                            ZipUtils.SetCompressionLevel(zip, CompressionLevel.None);
                            zip.Save(localPath);
                        }
                    }
                    
                    file.Path = localPath;
                });
                AddLocalFile(file);
            }
            catch (Exception exception)
            {   
                onError?.Invoke(exception);
                Debug.LogException(exception);
            }
        }
        
        /// <summary>
        /// Builds a one-scene project around an imported model: the scene and model are created,
        /// the model's rotation and scale come from the model metadata, external animations are
        /// added as scene objects, and a PNG preview asset is stored. The scene is saved and
        /// deactivated before the project is written.
        /// </summary>
        public async UniTask CreateProjectFromModel(LibraryModelData data)
        {
            var project = new PhysicalXRFileProject()
            {
                Name = data.Name,
            };
            project.Path = GetLocalPath(project.Id, project.Extension);

            var projEditor = new XRProjectEditor(project);
            
            var scene = XRSceneEditorUtils.CreateEmptyScene(data.Name);
            var sceneAsset = XRSceneEditorUtils.CreateAndAddSceneAsset(scene, projEditor);
            
            var model = await ImportModel(data, projEditor);
            XRSceneEditorUtils.AddObject(scene, model);

            var meta = data.Meta;
            model.Rotation = meta.Rotation;
            model.ScaleUnits = meta.ScaleUnits;

            if (model.TryGetComponent<ExternalAnimator>(out var animController))
            {
                ExternalAnimationUtils.CreateExternalAnimations(animController).ForEach(anim => XRSceneEditorUtils.AddObject(scene, anim));
            }
            
            // Creation of preview image
            var preview = data.Preview;
            var previewAsset = MediaAsset.Create<ImageAsset>(preview, GuidUtils.NewGuid(), scene.name + "_Preview.png");
            projEditor.AddAsset(previewAsset, preview.EncodeToPNG());
            project.PreviewImage = preview;
            
            SaveScene(sceneAsset, projEditor);
            scene.IsActive = false;
            await projEditor.SaveProjectAsync();
            
            // After saving, the scene object and the model's prefab object are destroyed, and only
            // then is the project added to the library.
            Object.Destroy(scene.gameObject);
            Object.Destroy(model.GetComponent<SerializationPrefabInstance>().Prefab.gameObject);
            AddLocalFile(project);
        }

        /// <summary>
        /// The raw bytes are read before import so that the same bytes can be stored as the model
        /// asset's file in the project.
        /// </summary>
        static async UniTask<XRModel> ImportModel(LibraryModelData data, XRProjectEditor projEditor)
        {
            var reader = data.GetModelReader(out var meta);
            var bytes = await reader.ReadBytesAsync();
            
            var modelAsset = await AssetUtils.GetImporter(reader, meta).Import<XRModelAsset>();
            var model = modelAsset.CreateInstance<XRModel>();
            
            projEditor.AddAsset(modelAsset, bytes);

            return model;
        }

        public static void SaveScene(XRPrefabAsset sceneAsset, XRProjectEditor projEditor)
        {
            // Serializes the scene prefab and overwrites the scene asset's file with the content
            // and its dependency list.
            var sceneData = XRSceneEditorUtils.Save(sceneAsset.GetPrefab<XRScene>());
            projEditor.UpdateAssetFile(sceneAsset.AssetId, sceneData.Content, sceneData.Dependencies);
        }

        public async UniTask ExportFile(PhysicalXRFileProject file, string targetPath, Action<float> onProgress = null)
        {
            await UniTask.Run(() =>
            {
                using (var zipStream = file.GetReadStream())
                {
                    using (var zip = ZipFile.Read(zipStream))
                    {
                        ZipUtils.SetCompressionLevel(zip, CompressionLevel.BestCompression);
                        // Progress is split evenly across entries: with 4 entries each is worth
                        // 0.25, so 2 finished entries plus half of the third gives (2 + 0.5) *
                        // 0.25 = 0.625.
                        var progressPerEntry = 1f / zip.Entries.Count;
                        var entriesSaved = 0;
                        zip.SaveProgress += async (_, args) =>
                        {
                            // The finished-entry count is bumped on the after-write event, while
                            // progress is reported only on byte-read events.
                            if (args.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
                                entriesSaved++;

                            if (args.EventType != ZipProgressEventType.Saving_EntryBytesRead)
                                return;

                            var progress = (float) args.BytesTransferred / args.TotalBytesToTransfer;
                            var totalProgress = (entriesSaved + progress) * progressPerEntry;
                            // Progress is delivered on the main thread, since the save itself runs
                            // inside UniTask.Run.
                            await UniTask.SwitchToMainThread();
                            onProgress?.Invoke(totalProgress);
                        };
                        zip.Save(targetPath);
                    }
                }
            });
        }

        /// <summary>
        /// Creates a project with the Sop and Catalog templates from the template settings and a
        /// path in local storage; it is returned without being added to the library's items.
        /// </summary>
        public PhysicalXRFileProject CreateEmpty(string newName)
        {
            var file = new PhysicalXRFileProject() { Name = newName, };
            file.CustomSopTemplate = _template.GetTemplate<SopTemplateFile>(ProjectLayout.Sop);
            file.CustomCatalogTemplate = _template.GetTemplate<CatalogTemplateFile>(ProjectLayout.Catalog);
            file.Path = GetLocalPath(file.Id, file.Extension);
            return file;
        }

        protected override async UniTask<byte[]> Decompress(XRProjectLibraryItem libraryItem, byte[] content)
        {
            // The operation is attached to the library item so its progress can be shown while the
            // archive is unpacked, and it is cleared again before returning.
            var compressOp = libraryItem.OnGoingOperation = new XRProjectCompressOperation();
            using (Stream stream = new System.IO.MemoryStream(content))
            {
                using (ZipFile zip = ZipFile.Read(stream))
                {
                    await UniTask.SwitchToThreadPool();
                    zip.SaveProgress +=  async (sender, args) =>
                    {
                        await UniTask.SwitchToMainThread();
                        var p = (float) args.BytesTransferred / args.TotalBytesToTransfer;
                        // When no bytes are expected, 0 divided by 0 gives NaN, and such updates
                        // are skipped so the shown progress keeps its last valid value.
                        if (float.IsNaN(p) == false)
                        {
                            compressOp.Progress = p;
                            libraryItem.NotifyDataChanged();
                        }
                    };
                    ZipUtils.SetCompressionLevel(zip, CompressionLevel.None);
                    var decompress = ZipUtils.SaveToMemory(zip);
                    await UniTask.SwitchToMainThread();
                    libraryItem.OnGoingOperation = null;
                    return decompress;
                }
            }
        }
    }
}
