/*
 * Loads a layout template package from zip bytes. Entries ending in jpg or png become Texture2D
 * objects in Resources, keyed by their full entry path. layout.xml is read as text into Layout,
 * and meta.json is deserialized with Newtonsoft.Json into the id, the name and the field
 * templates. The raw bytes stay in Content, so ExtractWebLayout can reopen the archive later and
 * write out the web/ entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase.Layout;
using ELNERA.XRSerializer;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class SopTemplateFile : ILayoutTemplateFile
    {
        /// <summary>
        /// Looked up by exact entry path, so both files must sit at the archive root.
        /// </summary>
        private const string LAYOUT_ENTRY = "layout.xml";
        private const string META_ENTRY = "meta.json";
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Layout { get; private set; }
        public byte[] Content { get; }
        
        private List<ProcedureFieldTemplate> _fields;
        /// <summary>
        /// Filtering is deferred, so each enumeration re-runs the filter over the current field
        /// list.
        /// </summary>
        public IEnumerable<ProcedureFieldTemplate> GetFields(ProcedureElementType type)
        {
            return _fields.Where(f => f.Type == type);
        }
        
        public Dictionary<string, Texture2D> Resources { get; } = new ();
        
        
        
        
        /// <summary>
        /// The archive is read once, for images, layout and metadata in that order; only Content
        /// outlives the constructor.
        /// </summary>
        public SopTemplateFile(byte[] bytes)
        {
            Content = bytes;
            using ZipFile zip = ZipFile.Read(new MemoryStream(bytes));
            
            FindImages(zip);
            LoadLayout(zip);
            LoadFields(zip);
        }

        private void LoadFields(ZipFile zip)
        {
            // Called before deserializing, so the shared settings it prepares are in place for the
            // meta.json parse.
            SerializationUtils.InitJsonSettings();
            
            var meta = JsonConvert.DeserializeObject<ProcedureTemplateMeta>(
                ZipUtils.ExtractToText(zip[META_ENTRY])
            );
            
            _fields = meta.Fields;
            Name = meta.Name;
            Id = meta.Id;
        }

        private void FindImages(ZipFile zip)
        {
            string[] extensions = {"jpg", "png"};
            
            foreach (ZipEntry entry in zip.Entries)
            {
                string name = entry.FileName;
                // The match is case-sensitive and suffix-only, so ".JPG" or "jpeg" entries are not
                // loaded.
                if (extensions.Any(name.EndsWith))
                {
                    Texture2D texture = ZipUtils.ExtractToMemory(entry).CreateTexture();
                    Resources.Add(name, texture);
                }
            }
        }

        private void LoadLayout(ZipFile zip)
        {
            Layout = ZipUtils.ExtractToText(zip[LAYOUT_ENTRY]);
        }

        public void ExtractWebLayout(string path)
        {
            using (ZipFile zip = ZipFile.Read(new MemoryStream(Content)))
            {
                // Entries are extracted with their full names, so the files land under
                // path/sop/web/. The list is built before extraction begins.
                foreach (ZipEntry entry in zip.Entries.Where(e => e.FileName.StartsWith("web/")).ToList())
                    entry.Extract(Path.Combine(path, "sop"));
            }
        }
    }
    
    /// <summary>
    /// Shape of meta.json; Fields feeds GetFields.
    /// </summary>
    public struct ProcedureTemplateMeta
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<ProcedureFieldTemplate> Fields { get; set; }
    }
}
