/*
 * Keeps an in-memory index of converted models stored as .xrm zip archives in a local "Models"
 * folder. Each archive holds meta.json, preview.png and the model entry. Awake loads the existing
 * archives and subscribes to ConversionManager events. A conversion first adds an incomplete
 * placeholder, forwards progress and errors, and on completion imports the model, screenshots it
 * and writes the archive. Listeners follow changes through the On… events. _converter must be
 * injected before Awake, which uses it immediately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using Ionic.Zip;
using Newtonsoft.Json;
using ELNERA.BaseUnity;
using ELNERA.DataExchange;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;
using Ionic.Zlib;
using ELNERA.XRSerializer;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace ELNERA.XRProj
{
    public class ModelLibraryManager : MonoBehaviour
    {
        private const string PREVIEW_ENTRY = "preview.png";
        private const string META_ENTRY    = "meta.json";

        /// <summary>
        /// Keyed by model id; Dictionary.Add throws if two archives or conversions share an id.
        /// </summary>
        private readonly Dictionary<string, LibraryModelData> _files = new Dictionary<string, LibraryModelData>();

        [Inject]
        private ConversionManager _converter;
        private string            _directory;

        public IReadOnlyDictionary<string, LibraryModelData> Files => _files;

        public event Action<LibraryModelData> OnFileAdded;
        public event Action<ConvertData>      OnConversionError;
        public event Action<string, float>    OnConversionProgress;
        public event Action<LibraryModelData> OnFileConverted;
        public event Action<LibraryModelData> OnFileRemoved;

        private void Awake()
        {
            _directory = FileUtils.GetLocalFolder("Models");
            _converter.OnAddFile.AddListener(Converter_FileAdded);
            _converter.OnConversionProgress.AddListener(Converter_ProgressUpdated);
            _converter.OnConversionError.AddListener(Converter_OnError);
            _converter.OnConversionComplete.AddListener(Converter_OnComplete);

            // Without a search option, Directory.GetFiles returns only top-level *.xrm files in
            // the folder.
            var files = Directory.GetFiles(_directory, "*.xrm");

            foreach (var file in files)
            {
                // The using declaration disposes each archive at the end of its loop iteration.
                using var zip  = ZipFile.Read(file);
                // Every archive must contain both meta.json and preview.png for the load to
                // succeed.
                var meta       = JsonConvert.DeserializeObject<ModelMeta>(zip[META_ENTRY].ExtractToText());
                var library    = new LibraryModelData(meta, file)
                {
                    Preview    = zip[PREVIEW_ENTRY].ExtractToMemory().CreateTexture(),
                    IsComplete = true
                };

                Internal_AddFile(library);
            }
        }

        public void ConvertCad(string path, TesselationSettings settings)
        {
            _converter.ConvertFile(path, settings);
        }

        public void Convert(string path)
        {
            _converter.ConvertFile(path);
        }

        /// <summary>
        /// Updates the in-memory name, then rewrites meta.json inside the archive and saves it in
        /// place; an unknown id throws KeyNotFoundException at Files[id].
        /// </summary>
        public void RenameFile(string id, string newName)
        {
            var library = Files[id];
            library.Name = newName;

            using var zip = new ZipFile(library.Path);
            var meta = JsonConvert.DeserializeObject<ModelMeta>(zip[META_ENTRY].ExtractToText());
            meta.Name = newName;
            zip.UpdateEntry(META_ENTRY, JsonConvert.SerializeObject(meta));
            zip.Save();
        }

        /// <summary>
        /// Unknown ids are ignored; the archive is deleted before the index entry is removed and
        /// OnFileRemoved is raised.
        /// </summary>
        public void RemoveFile(string id)
        {
            if (Files.TryGetValue(id, out var library))
            {
                File.Delete(library.Path);
                Internal_RemoveFile(id);
            }
        }

        private void Internal_AddFile(LibraryModelData data)
        {
            _files.Add(data.Id, data);
            OnFileAdded?.Invoke(data);
        }

        private void Internal_RemoveFile(string id)
        {
            var file = _files[id];
            _files.Remove(id);
            OnFileRemoved?.Invoke(file);
        }

        /// <summary>
        /// Adds a placeholder as soon as the converter reports a file, with path
        /// _directory/&lt;id&gt;.xrm. The archive does not exist yet and IsComplete stays unset.
        /// For example, an input of "C:/in/pump.step" gives the name "pump" and the extension
        /// ".step".
        /// </summary>
        private void Converter_FileAdded(ConvertData data)
        {
            var id          = data.Id;
            var filePath    = _directory + "/" + id + ".xrm";
            var name        = Path.GetFileNameWithoutExtension(data.InputPath);
            var extension   = Path.GetExtension(data.InputPath);

            var meta   = new ModelMeta { Id = id, Name = name, OriginalExtension = extension };
            Internal_AddFile(new LibraryModelData(meta, filePath));
        }

        private void Converter_ProgressUpdated(ConvertData data)
        {
            OnConversionProgress?.Invoke(data.Id, data.Progress);
        }

        /// <summary>
        /// Listeners receive the error before the entry is removed; _files[id] throws if the id is
        /// absent.
        /// </summary>
        private void Converter_OnError(ConvertData data)
        {
            OnConversionError?.Invoke(data);
            Internal_RemoveFile(data.Id);
        }

        /// <summary>
        /// Because this is async void, failures are caught locally and routed to Converter_OnError,
        /// which removes the entry.
        /// </summary>
        private async void Converter_OnComplete(ConvertData data)
        {
            try
            {
                var id         = data.Id;
                var library    = Files[id];
                // Set before the import; if any later step fails, the catch removes the entry
                // anyway.
                library.IsComplete = true;
                var asset      = await AssetUtils.GetImporter(new PhysicalFileReader(data.OutputPath)).Import<XRModelAsset>();
                var instance   = asset.CreateInstance<XRModel>();
                instance.Rotation = data.Rotation;
                instance.ScaleUnits = data.ScaleUnits;
                // One 512×512 capture serves as both the in-memory preview and the PNG stored in
                // the archive.
                var image      = instance.transform.TakeScreenShot(512, 512);
                library.Preview = image;
                asset.Dispose();

                var meta  = library.Meta;
                meta.Rotation = data.Rotation;
                meta.ScaleUnits = data.ScaleUnits;
                // Builds a fresh archive and saves it over library.Path with the metadata, the
                // preview and the converted model stream.
                using (var zip = new ZipFile())
                {
                    zip.AddEntry(META_ENTRY, JsonConvert.SerializeObject(meta));
                    zip.AddEntry(PREVIEW_ENTRY, image.EncodeToPNG());
                    zip.AddEntry(LibraryModelData.MODEL_ENTRY, File.OpenRead(data.OutputPath));
                    zip.Save(library.Path);
                }
                OnFileConverted?.Invoke(library);
            }
            catch
            {
                Converter_OnError(data);
            }
        }
    }
}
