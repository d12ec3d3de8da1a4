/*
 * Wraps the bytes of a zip archive as a layout template, keeping them unchanged in Content. The
 * constructor reads meta.json from that archive with Json.NET and copies its Id and Name.
 */
using System.IO;
using Ionic.Zip;
using ELNERA.XRProjBase.Layout;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class CatalogTemplateFile : ILayoutTemplateFile
    {
        public const string CATALOG_FOLDER = "web";
        
        public string Id { get; }
        public string Name { get; }
        public byte[] Content { get; }

        public CatalogTemplateFile(byte[] content)
        {
            Content = content;
            using ZipFile zip = Read();
            var meta = JsonConvert.DeserializeObject<CatalogLayoutMeta>(
                ZipUtils.ExtractToText(zip["meta.json"])
            );
            
            Id = meta.Id;
            Name = meta.Name;
        }

        private ZipFile Read()
        {
            // Each call opens a new reader over Content, so the caller owns the returned ZipFile
            // and must dispose it, as the constructor does with using.
            return ZipFile.Read(new MemoryStream(Content));
        }
    }
    
    public struct CatalogLayoutMeta
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
