/*
 * Keeps every asset of a file-based project in memory, keyed by asset id, and writes the project
 * as an uncompressed zip. Assets are registered with their bytes and metadata, and the live
 * IXRAsset object is attached afterwards. Saving writes the project meta, the preview and any
 * custom templates. It then walks the dependency graph from the project's own asset, writing each
 * reachable asset and its meta once.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.IO;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Newtonsoft.Json;
using UnityEngine;
using Ionic.Zip;
using Ionic.Zlib;
using XRProj.Project;

namespace ELNERA.XRProj
{
    public class XRProjectEditor
    {
        public PhysicalXRFileProject Project { get; }

        /// <summary>
        /// Add uses Dictionary.Add, so a repeated id throws; the getters use the indexer, so an
        /// unknown id throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, InMemoryAsset> _inMemoryAssets = new Dictionary<string, InMemoryAsset>();

        public XRProjectEditor(PhysicalXRFileProject project)
        {
            Project = project;
        }

        public void AddAsset(IXRAsset asset, byte[] content = null)
        {
            // The entry is created before UpdateAsset runs, because UpdateAsset indexes an entry
            // that must already exist.
            AddAsset(content, new AssetMetadata(asset.AssetId, asset.Name));
            UpdateAsset(asset);
        }

        public void AddAsset(IXRAsset asset, byte[] content, AssetMetadata meta)
        {
            AddAsset(content, meta);
            UpdateAsset(asset);
        }

        public void AddAsset(byte[] content, AssetMetadata meta)
        {
            var inMemoryAsset = new InMemoryAsset()
            {
                Content = content,
                Meta = meta,
            };
            
            _inMemoryAssets.Add(meta.Id, inMemoryAsset);
        }

        public void RemoveAsset(string assetId)
        {
            // Removing an unknown id does nothing.
            _inMemoryAssets.Remove(assetId);
        }

        public void UpdateAssetFile(string assetId, byte[] content, HashSet<string> dependencies)
        {
            var memoryAsset = _inMemoryAssets[assetId];
            memoryAsset.Content = content;
            // Dependencies are stored on the metadata through InMemoryAsset's forwarding property.
            memoryAsset.Dependencies = dependencies;
        }
        
        public void UpdateAsset(IXRAsset asset)
        {
            _inMemoryAssets[asset.AssetId].Asset = asset;
        }

        public IXRAsset GetAsset(string assetId)
        {
            return _inMemoryAssets[assetId].Asset;
        }
        
        public byte[] GetAssetBytes(string assetId)
        {
            return _inMemoryAssets[assetId].Content;
        }

        /// <summary>
        /// Callers get the live dictionary itself, so their changes alter this editor's state.
        /// </summary>
        public IDictionary<string, InMemoryAsset> GetAssets() => _inMemoryAssets;

        public AssetMetadata GetAssetMeta(string assetId)
        {
            return _inMemoryAssets[assetId].Meta;
        }
        
        public async UniTask SaveProjectAsync()
        {
            await SaveProjectAs(Project.Path);
        }
        
        public async UniTask SaveProjectAs(string path)
        {
            // The zip is built on the calling thread, and only archiving and the file write run on
            // the thread pool. The using block disposes the zip after that work completes.
            using var zip = SaveToZip();
            await UniTask.Run(() =>
            {
                var bArchive = ZipUtils.SaveToMemory(zip);
                File.WriteAllBytes(path, bArchive);
            });
        }
        
        public ZipFile SaveToZip()
        {
            // CompressionMethod None stores entries uncompressed.
            var zip = new ZipFile {CompressionLevel = CompressionLevel.None, CompressionMethod = CompressionMethod.None};

            SaveProjMeta(zip);
            SaveAssets(zip);

            return zip;
        }
        
        private void SaveProjMeta(ZipFile zip)
        {
            // The modification date is set before the meta is serialized so the written meta
            // includes it.
            Project.DateModified = DateTime.UtcNow.TruncateMilliseconds();

            // A project without a preview falls back to a white texture, so the preview entry is
            // always written.
            var preview = Project.PreviewImage != null ? Project.PreviewImage : Texture2D.whiteTexture;
            var bPreview = preview.EncodeToPNG();

            var jsonMeta = JsonConvert.SerializeObject(new XRProjectMeta(Project));

            zip.AddEntry(XRFileProject.PROJ_META_ENTRY, jsonMeta);
            zip.AddEntry(XRFileProject.PROJ_PREVIEW_ENTRY, bPreview);

            if (Project.CustomSopTemplate != null)
            {
                zip.AddEntry(XRFileProject.SOP_TEMPLATE_ENTRY,
                    Project.CustomSopTemplate.Content);
            }

            if (Project.CustomCatalogTemplate != null)
            {
                zip.AddEntry(XRFileProject.CATALOG_TEMPLATE_ENTRY,
                    Project.CustomCatalogTemplate.Content);
            }
        }

        private void SaveAssets(ZipFile zip)
        {
            // Saving starts at the asset whose id equals the project id; assets not reachable
            // through its dependencies are not written.
            var projectMemory = _inMemoryAssets[Project.Id];

            SaveAsset(zip, projectMemory);
        }

        private void SaveAsset(ZipFile zip, InMemoryAsset asset)
        {
            var meta = asset.Meta;

            Project.GetAssetEntries(meta, out var entry, out var metaEntry);

            // Checking for the entry first writes shared dependencies only once, and it also ends
            // recursion on cycles, because the entry is added before recursing.
            if (zip.ContainsEntry(entry))       // Asset already added
                return;

            zip.AddEntry(entry, asset.Content);
            
            // SerializeMeta must run before SaveDependencies because it prunes the same set,
            // removing ids that have no in-memory asset, and that stops the dictionary lookup
            // there from throwing.
            var sMeta = SerializeMeta(asset);
            zip.AddEntry(metaEntry, sMeta);
            
            SaveDependencies(zip, asset.Dependencies);
        }

        private string SerializeMeta(InMemoryAsset memoryAsset)
        {
            var meta = memoryAsset.Meta;

            meta.Name = memoryAsset.Asset.Name;
            meta.ExtraProperties = XRPropertiesSerializer.CollectProperties(memoryAsset.Asset);
            meta.SerializedVersion = AssetUtils.GetImporterVersion(meta.Extension);

            // This edits the stored dependency set in place, so pruned ids stay removed after the
            // save.
            meta.Dependencies?.RemoveWhere(id => !_inMemoryAssets.ContainsKey(id));
            
            return JsonConvert.SerializeObject(meta);
        }

        private void SaveDependencies(ZipFile zip, HashSet<string> dependencies)
        {
            // Dependencies is sometimes null
            if (dependencies is null)
                return;
            
            foreach (var dependency in dependencies)
            {
                var memoryAsset = _inMemoryAssets[dependency];
                SaveAsset(zip, memoryAsset);
            }
        }
    }

    /// <summary>
    /// Holds one asset's bytes, metadata and live object. Dependencies has no storage of its own
    /// and forwards to Meta, so Meta must be set before it is used.
    /// </summary>
    public class InMemoryAsset
    {
        public byte[] Content { get; set; }
        public AssetMetadata Meta { get; set; }
        public IXRAsset Asset { get; set; }

        public HashSet<string> Dependencies
        {
            get => Meta.Dependencies;
            set => Meta.Dependencies = value;
        }
    }
}
