/*
 * Represents a project stored as a zip archive, whose stream a subclass supplies. LoadMeta opens
 * the archive once and fills the id, name, date and preview from the meta and preview entries,
 * then reads the SOP and catalog templates when they are present. CreateMeta instead gives a new
 * project a fresh id and the current time. Each asset sits under "Assets" as an entry plus a
 * sibling ".meta" JSON entry, both named from the asset id and name, and GetAssetData pairs them
 * by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ionic.Zip;
using ELNERA.BaseUnity;
using Newtonsoft.Json;
using UnityEngine;
using XRProj.Project;

namespace ELNERA.XRProjBase
{
    public abstract class XRFileProject : IXRProject, IXRProjectMeta
    {
        public const string PROJ_META_ENTRY       = "meta.json";
        public const string SOP_TEMPLATE_ENTRY    = "templates/sop.xrsop";
        public const string CATALOG_TEMPLATE_ENTRY            = "templates/catalog.xrcatalog";
        public const string PROJ_PREVIEW_ENTRY    = "preview.png";
        public const string EXTENSION = "xrf";
        
        public abstract Stream GetReadStream();

        public string    Id            { get; set; }
        public string    Name          { get; set; }
        public DateTime  DateModified  { get; set; }
        public Texture2D PreviewImage  { get; set; }

        public SopTemplateFile CustomSopTemplate { get; set; }
        public CatalogTemplateFile CustomCatalogTemplate { get; set; }
        public string Extension { get; } = EXTENSION;

        public Dictionary<string, AssetImportInfo> GetAssetData()
        {
            using var stream = GetReadStream();
            using var zip    = ZipFile.Read(stream);

            return GetAssetData(zip);
        }

        public static Dictionary<string, AssetImportInfo> GetAssetData(ZipFile zip)
        {
            // Only "*.meta" entries inside the "Assets" directory are picked. ToDictionary throws
            // if two metadata files carry the same id.
            return zip.SelectEntries("*.meta", "Assets").Select(entry =>
            {
                // Replace removes every ".meta", so "Assets/abc_Tree.meta" maps to the asset entry
                // "Assets/abc_Tree".
                var assetEntry = entry.FileName.Replace(".meta", "");
                var reader     = new ZipEntryReader(zip[assetEntry]);
                var metaText   = ZipUtils.ExtractToText(entry);
                var meta       = JsonConvert.DeserializeObject<AssetMetadata>(metaText);

                return new AssetImportInfo(reader, meta);
            }).ToDictionary(importInfo => importInfo.Meta.Id);
        }

        public void GetAssetEntries(AssetMetadata meta, out string assetEntry, out string metaEntry)
        {
            // For id "abc" and name "Tree" this gives "Assets/abc_Tree" and
            // "Assets/abc_Tree.meta", which is the layout GetAssetData reads.
            var name = meta.Id + "_" + meta.Name;

            assetEntry = "Assets/" + name;
            metaEntry  = assetEntry + ".meta";
        }

        protected void CreateMeta(string projName)
        {
            Id   = GuidUtils.NewGuid();
            Name = projName;
            // Milliseconds are dropped, matching the truncation Internal_LoadMeta applies to
            // loaded dates.
            DateModified = DateTime.Now.TruncateMilliseconds();
        }

        protected void LoadMeta()
        {
            using var stream = GetReadStream();
            using var zip    = ZipFile.Read(stream);
            // Meta and preview are read without checking that they exist. Both templates are
            // optional, and a missing one leaves its property unchanged.
            Internal_LoadMeta(zip);
            Internal_LoadPreview(zip);
            Internal_LoadSopDocument(zip);
            Internal_LoadCatalogDocument(zip);

        }

        private void Internal_LoadSopDocument(ZipFile zip)
        {
            if (!zip.ContainsEntry(SOP_TEMPLATE_ENTRY))
            {
                return;
            }
            
            CustomSopTemplate = new SopTemplateFile(ZipUtils.ExtractToMemory(zip[SOP_TEMPLATE_ENTRY]));
        }
        
        private void Internal_LoadCatalogDocument(ZipFile zip)
        {
            if (!zip.ContainsEntry(CATALOG_TEMPLATE_ENTRY))
            {
                return;
            }
            
            CustomCatalogTemplate = new CatalogTemplateFile(ZipUtils.ExtractToMemory(zip[CATALOG_TEMPLATE_ENTRY]));
        }

        private void Internal_LoadMeta(ZipFile zip)
        {
            var meta = JsonConvert.DeserializeObject<XRProjectMeta>(ZipUtils.ExtractToText(zip[PROJ_META_ENTRY]));
            Id = meta.Id;
            Name = meta.Name;
            DateModified = meta.DateModified.TruncateMilliseconds();
        }

        private void Internal_LoadPreview(ZipFile zip)
        {
            var previewContent = ZipUtils.ExtractToMemory(zip[PROJ_PREVIEW_ENTRY]);
            PreviewImage = previewContent.CreateTexture(TextureFormat.ARGB32);
        }
    }
}
