/*
 * Holds a read-only list of GroupPresetObject entries that callers add, remove and rename; Edit
 * takes the new name and returns a string.
 */
using System.Collections.Generic;

namespace ELNERA.XRProj
{
    public interface IGroupPresetCollection
    {
        public IReadOnlyList<GroupPresetObject> GroupPreset { get; }

        public void Add(GroupPresetObject groupPreset);

        public void Remove(GroupPresetObject groupPreset);
        public string Edit(GroupPresetObject groupPreset, string name);
    }
}
