/*
 * List view of group presets keyed by Id. Setup rebuilds the list from scratch, so a null or empty
 * input leaves it empty because Clear runs first.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class GroupPresetListView : DiListView<string, GroupPresetObject, GroupPresetItem>
    {
        public void Setup(IReadOnlyList<GroupPresetObject> listGroup)
        {
            Clear();

            if (listGroup.IsNullOrEmpty()) return;

            foreach (GroupPresetObject tGroup in listGroup)
            {
                AddItem(tGroup.Id, tGroup);
            }
        }

        public void Remove(GroupPresetObject tGroup)
        {
            RemoveItem(tGroup.Id);
        }
    }
}
