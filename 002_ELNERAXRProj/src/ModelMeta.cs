/*
 * LibraryModelData pairs a ModelMeta with the path of its .xrm archive and exposes the meta's Id,
 * name and extension. GetModelReader opens the archive and returns a reader on its model entry,
 * along with asset metadata carrying the saved rotation and units. ModelMeta is the object stored
 * as the archive's meta.json.
 */
using Ionic.Zip;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class LibraryModelData
    {
        internal const string MODEL_ENTRY = "model.glb";

        public string         Id => Meta.Id;
        public string         Path     { get; }
        /// <summary>
        /// The setter writes into Meta, so a later serialization of Meta carries the new name.
        /// </summary>
        public string         Name { get => Meta.Name; set => Meta.Name = value;}

        public string OriginalExtension => Meta.OriginalExtension;
        /// <summary>
        /// OriginalExtension includes its dot, so this gives e.g. "part" + ".step".
        /// </summary>
        public string         NameWithExtension => Name + OriginalExtension;
        public ModelMeta      Meta       { get; }
        public Texture2D      Preview    { get; set; }
        public bool           IsComplete { get; set; }

        public LibraryModelData(ModelMeta meta, string path)
        {
            Path = path;
            Meta = meta;
        }

        public IFileReader GetModelReader(out AssetMetadata meta)
        {
            using var zip = ZipFile.Read(Path);
            // The asset is named after the model with a ".glb" suffix, and the stored rotation and
            // units travel with it as properties.
            meta          = new AssetMetadata(Id, Name + ".glb");
            meta.AddProp("Rotation", Meta.Rotation);
            meta.AddProp("ScaleUnits", Meta.ScaleUnits);
            return new ZipEntryReader(zip[MODEL_ENTRY]);
        }
    }

    public class ModelMeta
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string OriginalExtension { get; set; }
        public WorkingUnits ScaleUnits { get; set; }
        public Quaternion Rotation { get; set; }
    }
}
