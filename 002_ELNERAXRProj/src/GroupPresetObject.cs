/*
 * Keeps a named group preset that pairs an in-memory GameObject with a serialized file in the
 * local GroupPreset folder. Construction writes the file at once. Loading deserializes only when
 * no object is held, then returns a fresh clone. Deleting keeps the file text so CreateFilePreset
 * can restore it, and renaming moves the file from the old name's path to the one built from the
 * current Id, so Id must already hold the new name.
 */
using System.Collections.Generic;
using System.IO;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRProj
{
    [System.Serializable]
    public class GroupPresetObject
    {
        public string Id { get; set; }
        
        /// <summary>
        /// Built from Id on every access, so it follows a rename as soon as Id changes.
        /// </summary>
        [JsonIgnore]
        private string FilePath =>
            Path.Combine(FileUtils.GetLocalFolder("GroupPreset"), Id + ".preset");
        
        [JsonIgnore]
        private GameObject _gameObject;

        [JsonIgnore]
        private string _deletedFile;

        public GroupPresetObject(string name, GameObject gameObject)
        {
            Id = name;
            _gameObject = gameObject;
            CreateFilePreset();
        }

        public GameObject LoadFilePreset()
        {
            var go = _gameObject;
            if (go == null)
            {
                // Reached only when no object is held; the result is stored below, so later loads
                // reuse it instead of reading the file again.
                go = new Deserializer().Deserialize(File.ReadAllText(Path.Combine(Application.persistentDataPath, "GroupPreset", Id + ".preset")));
            }

            go.name = Id;
            go.SetActive(true);

            _gameObject = go;
            
            // Callers get a clone, so the held object stays the source for later loads and saves.
            var instantiate = Object.Instantiate(go);
            instantiate.name = go.name;
            return instantiate;
        }
        
        public void DeleteFilePreset()
        {
            if (!File.Exists(FilePath)) return;
            // The text is kept, so undo can write the file back when no object was loaded.
            _deletedFile = File.ReadAllText(FilePath);
            File.Delete(FilePath);
        }
        
        public void EditFilePreset(string oldName)
        {
            var file = new FileInfo(Path.Combine(Path.GetDirectoryName(FilePath), oldName + ".preset"));
            if (file.Exists)
            {
                file.MoveTo(FilePath);
            }
        }

        public void CreateFilePreset()
        {
            // An existing file is never overwritten, so a second call after construction does
            // nothing unless the file was deleted in between.
            if (File.Exists(FilePath)) return;

            if(_gameObject == null)
            {
                // Without a loaded object, a file this preset deleted is written back as it was.
                if (_deletedFile != null) File.WriteAllText(FilePath, _deletedFile);
                return;
            }
            
            // The name set the serializer returns through the out parameter is discarded.
            File.WriteAllText(FilePath, new Serializer().Serialize(_gameObject, out HashSet<string> _));
        }
    }

    [System.Serializable]
    public class GroupPresetFile
    {
        public string Name { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new instance can be added to without a null check.
        /// </summary>
        public List<GroupPresetObject> GroupPresetObjects { get; set; } = new();
    }
}
