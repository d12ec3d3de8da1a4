/*
 * Represents a project packaged as a Unity asset bundle, whose bytes come from a stream that a
 * subclass supplies. A derived constructor calls LoadMeta, which opens the bundle, copies the id,
 * name, date and preview from its "Meta" asset, and then unloads the bundle. LoadBundle and
 * GetUploadContent each ask for their own stream and read the bundle again.
 */
using System;
using System.IO;
using UnityEngine;
using XRProj.Project;

namespace ELNERA.XRProjBase
{
    public abstract class AssetBundleProject : IXRProject, IXRProjectMeta
    {
        public const    string   EXTENSION = "xrb";

        public string    Id { get; private set; }
        public string    Name { get; private set; }
        public DateTime  DateModified { get; private set; }
        public Texture2D PreviewImage { get; private set; }

        public SopTemplateFile CustomSopTemplate { get; set; }
        public string Extension { get; } = EXTENSION;

        protected abstract Stream GetStream();

        /// <summary>
        /// Called by a derived constructor once GetStream can run.
        /// </summary>
        protected void LoadMeta()
        {
            var bundle    = LoadBundle();
            var metaAsset = bundle.LoadAsset<ProjectMetaAsset>("Meta");
            Id           = metaAsset.Id;
            Name         = metaAsset.Name;
            DateModified = metaAsset.DateModified;
            PreviewImage = metaAsset.Preview;
            // Unloading with false keeps loaded objects, including the preview texture just
            // taken.
            bundle.Unload(false);
        }
        
        public AssetBundle LoadBundle()
        {
            return AssetBundle.LoadFromStream(GetStream());
        }

        public byte[] GetUploadContent()
        {
            var       stream = GetStream();
            using var reader = new BinaryReader(stream);
            // The whole stream is read in one call, and the int cast limits the content to
            // int.MaxValue bytes. Disposing the reader also closes the stream.
            return reader.ReadBytes((int) stream.Length);
        }
    }
}
