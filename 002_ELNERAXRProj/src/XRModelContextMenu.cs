/*
 * Adds a ReplaceModel option that swaps the model file behind a single selected XRModel while
 * keeping its asset id, node GUIDs and properties. After the user confirms and picks a library
 * model, the new model is imported and takes the old asset's properties and id. Old node GUIDs are
 * copied onto matching nodes of the new prefab. A copy of the active .xrf archive is then written
 * to a temp file with the model and its .meta entry replaced. The current project is unloaded and
 * the copy is loaded in its place. Begin/end async editor events surround the work.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProj.Events;
using ELNERA.XRProj.Library;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Ionic.Zip;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    [HierarchyContextMenuTarget(typeof(XRModel), 10)]
    public class XRModelContextMenu : HierarchyContextMenu
    {
        [Inject] private LibraryModelView _modelView;
        [Inject] private Library.LibraryView _libraryView;
        [Inject] private SelectTargetWindow _targetWindow;
        [Inject] private EditorSceneManager _sceneManager;
        [Inject] private EditorProjectManager _projectManager;
        [Inject] private IUndoManager _undo;
        [Inject] private IEventSystem _eventSystem;
        
        public override void AddMenuItems(ContextMenuBuilder contextMenu, IReadOnlyList<Transform> selection)
        {
            if (selection.Count == 1)
            {
                // The option is offered only when exactly one transform is selected.
                contextMenu.AddOption("ReplaceModel", () => ReplaceModel(selection[0]), CanReplaceModel);
            }
        }
        
        //CONTEXT MENU TO REPLACE MODELS
        //SEARCH SO THAT THE USER CAN SELECT A MODEL FROM THE LIBRARY TO REPLACE CURRENT ONE ON THE SCENE
        public bool CanReplaceModel()
        {
            // Enabled only when the active project's file exists on disk, since CreateNewProject
            // reopens that file as a zip archive.
            return File.Exists(((PhysicalXRFileProject)_projectManager.ActiveProject).Path);
        }

        private void ReplaceModel(Transform target)
        {
            DialogBox.ShowDialog(XRProjBase.Localization.Text.Warning, "{Text.Message.ReplaceModelWarning}", new DialogButton("{Text.Yes}", () =>
            {
                try
                {
                    Internal_ReplaceModel(target);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    _eventSystem.Invoke(new EditorEndAsyncEvent());
                    DialogBox.ShowDialog("{Text.Error}", "{Text.Error.ReplaceModel}");
                }
            }), new DialogButton("{Text.No}"));
        }
        
        /// <summary>
        /// Makes the library and model tabs visible before opening the selection window, waiting
        /// two frames after switching to the model tab before reading its models.
        /// </summary>
        private async void Internal_ReplaceModel(Transform target)
        {
            if (!_libraryView.IsVisible)
            {
                _libraryView.SelectTab();
            }

            if (!_modelView.IsVisible)
            {
                _modelView.SelectTab();
                await UniTask.DelayFrame(2);
            }

            _targetWindow.Show<LibraryModelItem>(new DataSource(_modelView.GetModels()), null, async selection =>
            {
                _eventSystem.Invoke(new EditorBeginAsyncEvent());
                try
                {
                    var modelAssetId = target.GetComponent<SerializationPrefabInstance>().AssetId;
                    _projectManager.TryGetAsset(modelAssetId, out var asset);
                    var modelAsset = (XRModelAsset) asset;
                    //grab properties and remove nodeIds
                    var properties = XRPropertiesSerializer.CollectProperties(modelAsset);
                    // "NodeIds" is dropped so that value from the old model is not applied to the
                    // new model.
                    properties.Remove("NodeIds");
                    var libraryItem = (LibraryModelItem)selection;

                    var newModelAsset = await LoadNewModel(libraryItem);
                    XRPropertiesDeserializer.ApplyProperties(newModelAsset, properties);
                    //set new model asset id
                    newModelAsset.AssetId = modelAssetId;
                    
                    //replace guids
                    var oldModel = modelAsset.GetPrefab<XRModel>();
                    var newModel = newModelAsset.GetPrefab<XRModel>();
                    ReplaceGuids(oldModel, newModel);
                    
                    var oldProject = (PhysicalXRFileProject)_sceneManager.ActiveProject;
                    var newProject = await CreateNewProject(oldProject, libraryItem.Data.GetModelReader(out _), newModelAsset);
                    
                    await LoadNewProject(oldProject, newProject);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    DialogBox.ShowDialog("{Text.Error}", "{Text.Error.ReplaceModel}");
                }
                finally
                {
                    _eventSystem.Invoke(new EditorEndAsyncEvent());
                }
            }, false);
        }
        
        private async UniTask LoadNewProject(PhysicalXRFileProject oldProject, PhysicalXRFileProject newProject)
        {
            _projectManager.UnloadProject();
            await _projectManager.LoadProjectAsync(newProject);
            // Set after loading, so the loaded project reports the original file path instead of
            // the temp file.
            newProject.Path = oldProject.Path;
            
            // Registers a command whose do and undo actions do nothing.
            _undo.AddCommand(() => { }, () => { }, false);
        }
        
        private async UniTask<PhysicalXRFileProject> CreateNewProject(PhysicalXRFileProject oldProject, IFileReader newModelReader, XRModelAsset newAsset)
        {
            var tempFile = Path.Combine(FileUtils.GetTempDirectory(), "file.xrf");
            //create new xrf we can load
            using (var zip = ZipFile.Read(oldProject.Path))
            {
                //find glb in old file
                var entry = zip.SelectEntries(newAsset.AssetId + "*.glb", "Assets").Single();
                var entryFileName = entry.FileName;
                var newModelBytes = await newModelReader.ReadBytesAsync();;
                var metaName = entryFileName + ".meta";
                //replace entry with new model
                zip.UpdateEntry(entryFileName, newModelBytes);
                zip.UpdateEntry(metaName, SerializeMeta(newAsset));
                zip.Save(tempFile);
            }
            
            return new PhysicalXRFileProject(tempFile);
        }

        private async UniTask<XRModelAsset> LoadNewModel(LibraryModelItem item)
        {
            // The metadata output is not used; only the reader is passed to the importer chosen
            // for it.
            var modelReader = item.Data.GetModelReader(out var metadata);
            var importer = AssetUtils.GetImporter(modelReader);
            return await importer.Import<XRModelAsset>();
        }

        private void ReplaceGuids(XRModel oldModel, XRModel newModel)
        {
            var oldObjects = oldModel.gameObject.GetSerializationObjects();
            //set root guid to match
            newModel.transform.TryGetSerializationObject(out var newRootSerializationObject);
            // The first serialization object of the old model is treated as its root, and its GUID
            // goes to the new root.
            newRootSerializationObject.Guid = oldObjects[0].Guid;
            //update all children guids with matching names
            for (int i = 1; i < oldObjects.Count; i++)
            {
                var oldObject = oldObjects[i];
                // Nodes are matched by name path relative to the model root. For example, an old
                // child at "Body/Wheel" gives its GUID to the new node found at "Body/Wheel", and
                // old nodes with no match leave the new model unchanged.
                var namePath = oldObject.transform.GetNamePath(oldModel.transform);
                var targetNode = newModel.transform.Find(namePath);
                if (targetNode && targetNode.TryGetSerializationObject(out var targetObject))
                {
                    targetObject.Guid = oldObject.Guid;
                }
            }
        }

        private string SerializeMeta(XRModelAsset asset)
        {
            // Stores the asset's id, name and collected properties as the JSON written to the
            // .meta entry.
            AssetMetadata metadata = new AssetMetadata(asset.AssetId, asset.Name)
            {
                Name = asset.Name,
                ExtraProperties = XRPropertiesSerializer.CollectProperties(asset)
            };
            
            // The version comes from the importer registered for the metadata's extension.
            metadata.SerializedVersion = AssetUtils.GetImporterVersion(metadata.Extension);

            return JsonConvert.SerializeObject(metadata);
        }
    }
}
