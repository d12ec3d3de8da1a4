using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Owns the local media library: each image or audio file is copied into a folder of its own
    /// (named by its id) under the "Media" folder, listed at once and loaded into its asset in the
    /// background.
    /// </summary>
    public class MediaLibraryManager : MonoBehaviour
    {
        private static readonly Category[] MediaCategories = { Category.Image, Category.Audio };

        private readonly Dictionary<string, LibraryMediaData> _files = new Dictionary<string, LibraryMediaData>();
        private string _directory;

        public IReadOnlyDictionary<string, LibraryMediaData> Files => _files;

        public event Action<LibraryMediaData> OnFileAdded;
        public event Action<LibraryMediaData> OnFileLoaded;
        public event Action<LibraryMediaData, float> OnFileLoadProgress;
        public event Action<LibraryMediaData> OnFileRemoved;

        private void Awake()
        {
            _directory = FileUtils.GetLocalFolder("Media");

            foreach (var folder in Directory.GetDirectories(_directory))
            {
                var file = Directory.GetFiles(folder).FirstOrDefault();
                if (file != null)
                {
                    Internal_AddFile(new LibraryMediaData(Path.GetFileName(folder), file));
                }
            }
        }

        /// <summary>
        /// Copies the file into the library. onError gets the reason (a key of the file errors)
        /// where the file is missing or is not an image or audio file.
        /// </summary>
        public void AddMedia(string path, Action<string> onError)
        {
            if (!File.Exists(path))
            {
                onError?.Invoke("NotFound");
                return;
            }

            var extension = Path.GetExtension(path).ToLowerInvariant();
            if (!AssetUtils.GetSupportedExtensionsByCategory(MediaCategories).Contains(extension))
            {
                onError?.Invoke("NotSupported");
                return;
            }

            var id = GuidUtils.NewGuid();
            var folder = Directory.CreateDirectory(Path.Combine(_directory, id)).FullName;
            var target = Path.Combine(folder, GetUniqueFileName(Path.GetFileName(path)));
            File.Copy(path, target);
            Internal_AddFile(new LibraryMediaData(id, target));
        }

        /// <summary>
        /// Renames the file; a name without extension keeps the old one, and a name that another
        /// media file already has gets a number: "photo (1).png".
        /// </summary>
        public void Rename(string id, string newName)
        {
            if (!_files.TryGetValue(id, out var data) || string.IsNullOrWhiteSpace(newName))
            {
                return;
            }

            if (!Path.HasExtension(newName))
            {
                newName += Path.GetExtension(data.Path);
            }

            if (newName == Path.GetFileName(data.Path))
            {
                return;
            }

            var target = Path.Combine(Path.GetDirectoryName(data.Path), GetUniqueFileName(newName));
            File.Move(data.Path, target);
            data.Path = target;
        }

        public void RemoveFile(string id)
        {
            if (_files.TryGetValue(id, out var data))
            {
                Directory.Delete(Path.GetDirectoryName(data.Path), true);
                _files.Remove(id);
                OnFileRemoved?.Invoke(data);
            }
        }

        private string GetUniqueFileName(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            var name = Path.GetFileNameWithoutExtension(fileName)
                .GetUniqueName(n => _files.Values.Any(f => Path.GetFileName(f.Path) == n + extension));
            return name + extension;
        }

        private void Internal_AddFile(LibraryMediaData data)
        {
            _files.Add(data.Id, data);
            OnFileAdded?.Invoke(data);
            Load(data);
        }

        /// <summary>
        /// A file that cannot be read is logged and stays listed without an asset.
        /// </summary>
        private async void Load(LibraryMediaData data)
        {
            try
            {
                var importer = AssetUtils.GetImporter(new PhysicalFileReader(data.Path),
                    new AssetMetadata(data.Id, Path.GetFileName(data.Path)));
                importer.OnProgress += progress => OnFileLoadProgress?.Invoke(data, progress);
                data.Asset = await importer.Import<MediaAsset>();
                data.IsLoaded = true;
                OnFileLoaded?.Invoke(data);
            }
            catch (Exception e)
            {
                Debug.LogError($"Could not load the media {data.Path}: {e.Message}");
            }
        }
    }
}
