/*
 * Loads an XR file project's scene by importing the asset whose id equals the project id. Each
 * asset's dependencies are imported depth-first, in listed order, before the asset itself.
 * Imported assets are cached in Assets, and the constructor registers that container with
 * XRAssetDatabase. Dispose removes the container again.
 */
using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using Cysharp.Threading.Tasks;
using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [LoadProject(typeof(XRFileProject))]
    public class XRFileProjectLoader : XRProjectLoader<XRFileProject>
    {
        public event Action<IXRAsset> OnAssetsLoaded; 
        
        public  XRAssetContainer Assets { get; } = new XRAssetContainer();

        public XRFileProjectLoader()
        {
            XRAssetDatabase.AddAssetContainer(Assets);
        }
        
        protected override async UniTask<XRScene> Internal_LoadScene(XRFileProject project)
        {
            try
            {
                // The exception is logged and then rethrown, so the caller still sees the failure.
                var prefab = await Internal_LoadSceneAsset(project);
                return prefab.GetPrefab<XRScene>();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
        }

        protected async UniTask<XRPrefabAsset> Internal_LoadSceneAsset(XRFileProject project)
        {
            var importers = project.GetAssetData();

            // The root asset must import as an XRPrefabAsset, such as a ".xrs" file handled by
            // XRSceneImporter.
            return (XRPrefabAsset) await LoadAsset(project.Id, importers);
        }

        public override void Dispose()
        {
            XRAssetDatabase.RemoveAssetContainer(Assets);
        }

        private async UniTask<IXRAsset> LoadAsset(string assetId, Dictionary<string, AssetImportInfo> importers)
        {
            // This cache check lets a shared dependency import once. Example: the scene depends on
            // A and B, and A depends on B. B is imported while loading A, and the scene's own
            // request for B finds it in the cache.
            if (Assets.TryFindAsset(assetId, out var asset))
            {
                return asset;
            }

            if (!importers.TryGetValue(assetId, out var info))
            {
                Debug.LogError($"Importer not found for asset id \"{assetId}\"");
            }

            var importer = GetImporter(info.Reader, info.Meta);
            // The dependencies are awaited one after another, so each finishes before the asset
            // that needs it.
            await LoadDependencies(importer.Meta, importers);
            return await Internal_LoadAsset(importer);
        }

        protected virtual AssetImporter GetImporter(IFileReader reader, AssetMetadata meta)
        {
            return AssetUtils.GetImporter(reader, meta);
        }

        private async UniTask LoadDependencies(AssetMetadata meta, Dictionary<string, AssetImportInfo> importers)
        {
            var deps = meta.Dependencies;
            if (deps == null)
            {
                return;
            }

            foreach (var dep in deps)
            {
                await LoadAsset(dep, importers);
            }
        }

        protected async UniTask<IXRAsset> Internal_LoadAsset(AssetImporter importer)
        {
            var asset = await importer.Import();
            // Extra properties are applied after import, before the asset is cached or announced.
            XRPropertiesDeserializer.Deserialize(asset, importer.Meta.ExtraProperties);
            // OnAssetLoaded is overridable and by default adds the asset to Assets; subscribers to
            // the event are told afterwards.
            OnAssetLoaded(asset);
            OnAssetsLoaded?.Invoke(asset);
            return asset;
        }

        protected virtual void OnAssetLoaded(IXRAsset asset)
        {
            Assets.Add(asset.AssetId, asset);
        }
    }
}
