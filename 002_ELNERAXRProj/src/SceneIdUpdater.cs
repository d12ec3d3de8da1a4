/*
 * Copies a project file under a new project id. The file and all its assets are loaded into an
 * XRProjectEditor. The root asset, whose id equals the file id, is swapped for the same asset
 * re-keyed to the new id. The file is then renamed, given a new path and saved. The returned
 * object is the same file instance with updated Id, Name and Path. The asset handler must be
 * attached before LoadAsync so that every loaded asset reaches the editor.
 */
using System.IO;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using Zenject;

namespace ELNERA.XRProj
{
    public class SceneIdUpdater
    {
        private readonly IInstantiator _instantiator;

        public SceneIdUpdater(IInstantiator instantiator)
        {
            _instantiator = instantiator;
        }

        public async UniTask<PhysicalXRFileProject> Run(PhysicalXRFileProject originalFile, [CanBeNull] string newId = null, [CanBeNull] System.Func<PhysicalXRFileProject, string> getSavePath = null)
            => await Internal_Run(originalFile.Path, new UpdaterOptions { ProjectId = newId, GetSavePath = getSavePath });

        public async UniTask<PhysicalXRFileProject> Run(PhysicalXRFileProject originalFile, UpdaterOptions options)
            => await Internal_Run(originalFile.Path, options);

        async private UniTask<PhysicalXRFileProject> Internal_Run(string filePath, UpdaterOptions options)
        {
            // A null id gets a fresh GUID.
            var projectId = options.ProjectId ?? GuidUtils.NewGuid();

            // The loader is disposed when the method returns.
            using var loader = _instantiator.Instantiate<XRFileProjectLoader>();
            
            // Opening the file and reading its asset data happen on a thread-pool thread. Loading
            // and editing then continue on the main thread.
            await UniTask.SwitchToThreadPool();
            await UniTask.Delay(1000);

            var file = new PhysicalXRFileProject(filePath);
            var editor = new XRProjectEditor(file);
            var assetImportInfos = file.GetAssetData();

            await UniTask.SwitchToMainThread();

            System.Action<IXRAsset> onAssetLoaded = loadedAsset =>
            {
                // Each loaded asset is paired by AssetId with the bytes and meta read earlier, so
                // the editor holds a full copy of every asset.
                var assetImportInfo = assetImportInfos[loadedAsset.AssetId];
                var loadedBytes = assetImportInfo.Reader.ReadBytes(true);
                editor.AddAsset(loadedAsset, loadedBytes, assetImportInfo.Meta);
            };

            loader.OnAssetsLoaded += onAssetLoaded;

            await loader.LoadAsync(file);

            loader.OnAssetsLoaded -= onAssetLoaded;

            // This is captured before the file id is overwritten below, because it is the key of
            // the root asset inside the editor.
            var originalAssetId = file.Id;
            var assetBytes = editor.GetAssetBytes(originalAssetId);
            var asset = editor.GetAsset(originalAssetId);
            var meta = editor.GetAssetMeta(originalAssetId);

            // Without a SceneName, "Lobby" becomes "Lobby (new)".
            file.Name = options.SceneName ?? file.Name + " (new)";
            meta.Id = asset.AssetId = file.Id = projectId;

            // The asset is removed and added again so that the editor stores it under the new id
            // instead of the old one.
            editor.RemoveAsset(originalAssetId);
            editor.AddAsset(asset, assetBytes, meta);

            // The callback already sees the new Id and Name. Without a callback, the file goes to
            // a unique path in the temp directory, named after the project id.
            file.Path = options.GetSavePath?.Invoke(file) ?? GetTempPath(projectId, file.Extension);

            await editor.SaveProjectAsync();

            return file;
        }

        private static string GetTempPath(string fileName, string fileExtension)
        {
            var directory = FileUtils.GetTempDirectory();
            var path = FileUtils.GetUniqueFilePath(directory, fileName, fileExtension);
            return path;
        }
    }
}
