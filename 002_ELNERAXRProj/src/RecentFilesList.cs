/*
 * A list of file paths that rejects duplicates on Add and AddRange. It persists itself as JSON in
 * PlayerPrefs under the id passed to the constructor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class RecentFilesList : List<string>
    {
        private readonly string _id;

        public RecentFilesList(string id)
        {
            _id = id;
        }
        
        /// <summary>
        /// The new keyword only hides List.Add, so calls made through a List&lt;string&gt; or IList
        /// reference skip the duplicate check.
        /// </summary>
        public new void Add(string item)
        {
            if (!Contains(item))
            {
                base.Add(item);
            }
        }

        public new void AddRange(IEnumerable<string> items)
        {
            base.AddRange(items.WhereNot(Contains));
        }

        public void Load()
        {
            if (!PlayerPrefs.HasKey(_id)) return;
            // Distinct removes repeats within the stored list, and paths whose file no longer
            // exists are dropped. Load appends to the current entries rather than replacing them.
            var recentFiles = JsonConvert.DeserializeObject<List<string>>(PlayerPrefs.GetString(_id, "{}"))
                .Distinct()
                .Where(File.Exists);
            base.AddRange(recentFiles);
        }

        public void Save()
        {
            PlayerPrefs.SetString(_id, JsonConvert.SerializeObject(this));
        }
    }
}
