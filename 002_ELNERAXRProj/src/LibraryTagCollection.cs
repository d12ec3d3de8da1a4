/*
 * Keeps a named set of tags and, for each tag id, the list of item ids selected under it, stored
 * as one JSON file in the local Tag folder. The constructor loads that file or starts empty. Each
 * mutating method edits the data in memory and then calls OnModify, which raises OnChangedTags and
 * rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRProj
{
	public class LibraryTagCollection : ITagCollection
	{
		private readonly TagFile _file;

		public string               Name { get; }
		public IReadOnlyList<TagObject> Tags => _file.TagObjects;

		public event Action OnChangedTags;

		private string FilePath => Path.Combine(FileUtils.GetLocalFolder("Tag"), Name + ".json");

		public LibraryTagCollection(string name)
		{
			Name = name;

			_file = !File.Exists(FilePath) ?
				new TagFile() { Name = name } :
				JsonConvert.DeserializeObject<TagFile>(File.ReadAllText(FilePath));
		}

		public void Add(TagObject tag)
		{
			_file.TagObjects.Add(tag);
			OnModify();
		}

		public void RemoveTag(TagObject tag)
		{
			_file.TagObjects.Remove(tag);
			_file.SelectionMap.Remove(tag.Id);
			OnModify();
		}

		public void RemoveUnusedItems(IReadOnlyList<string> validIds)
		{
			foreach (TagObject tag in Tags)
			{
				if (_file.SelectionMap.TryGetValue(tag.Id, out List<string> items))
				{
					// Tags with no selection entry are skipped; the event and the save still run
					// even if nothing was removed.
					items.RemoveAll(id => !validIds.Contains(id));
				}
			}
			OnModify();
		}

		public void SelectItem(string id, TagObject tag, bool selected)
		{
			Dictionary<string, List<string>> map = _file.SelectionMap;

			// The list is created on first use, so even a deselect leaves an empty entry for the
			// tag.
			if (!map.TryGetValue(tag.Id, out List<string> list))
			{
				list = new List<string>();
				map.Add(tag.Id, list);
			}

			if (selected && !list.Contains(id))
			{
				list.Add(id);
			}
			else if (!selected)
			{
				list.Remove(id);
			}

			OnModify();
		}

		public bool IsItemSelected(string id, string tagId)
		{
			return _file.SelectionMap.TryGetValue(tagId, out List<string> list) && list.Contains(id);
		}

		public void OnTagEdited(TagObject tag)
		{
			OnModify();
		}

		private void OnModify()
		{
			OnChangedTags?.Invoke();
			// Write failures are logged and not rethrown, so after one the file can differ from
			// the data in memory.
			try
			{
				var json = JsonConvert.SerializeObject(_file);
				File.WriteAllText(FilePath, json);
			}
			catch (Exception e)
			{
				Debug.Log("Write Exception -> " + e.Message);
			}
		}
	}
}
