/*
 * Keeps the index of group presets in a JSON file named after the collection and rewrites the
 * whole file after every add, remove or accepted rename. The constructor starts an empty index
 * when the file is absent and otherwise reads the file back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using Newtonsoft.Json;

namespace ELNERA.XRProj
{
    public class LibraryGroupPresetCollection : IGroupPresetCollection
    {
        private readonly GroupPresetFile _file;

        private string FilePath => Path.Combine(FileUtils.GetLocalFolder("GroupPreset"), Name + ".json");
        public IReadOnlyList<GroupPresetObject> GroupPreset => _file.GroupPresetObjects;
        public string Name { get; }

        public LibraryGroupPresetCollection(string name)
        {
            Name = name;
            _file = !File.Exists(FilePath)
                ? new GroupPresetFile() { Name = name }
                : JsonConvert.DeserializeObject<GroupPresetFile>(File.ReadAllText(FilePath));
        }
        
        public void Add(GroupPresetObject groupPreset)
        {
            // Before the preset is added, its Id is replaced with GetUniqueName's result, given a
            // predicate that reports whether an Id is already in the list.
            groupPreset.Id = groupPreset.Id.GetUniqueName(id => _file.GroupPresetObjects.Any(obj => obj.Id == id));
            _file.GroupPresetObjects.Add(groupPreset);
            OnModify();
        }
        
        public void Remove(GroupPresetObject groupPreset)
        {
            _file.GroupPresetObjects.Remove(groupPreset);
            OnModify();
        }
        
        public string Edit(GroupPresetObject groupPreset, string value)
        {
            // The check is exact and case-sensitive and includes the preset itself, so renaming to
            // the current Id changes nothing. The returned Id tells the caller whether the rename
            // took.
            var exists = _file.GroupPresetObjects.Any(aux => aux.Id.Equals(value));
            
            if (!exists)
            {
                groupPreset.Id = value;
                OnModify();
            }
            
            return groupPreset.Id;
        }
        
        private void OnModify()
        {
            try
            {
                var serializeObject = JsonConvert.SerializeObject(_file);
                File.WriteAllText(FilePath, serializeObject);
                
            }
            catch (Exception e) 
            {
                UnityEngine.Debug.Log($"Write Exception -> {e.Message}");
            }
        }
    }
}
