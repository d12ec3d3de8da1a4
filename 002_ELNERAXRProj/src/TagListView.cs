/*
 * Rebuilds the tag list keyed by tag Id; null or empty input leaves the cleared list empty.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using System.Collections.Generic;

namespace ELNERA.XRProj
{
    public class TagListView : DiListView<string, TagObject, TagItem>
    {
        public void Setup(IReadOnlyList<TagObject> listTags)
        {
            Clear();

            if (listTags.IsNullOrEmpty())
                return;

            foreach (var tInfo in listTags)
                AddItem(tInfo.Id, tInfo);
        }

        public void Remove(TagObject tInfo)
        {
            this.RemoveItem(tInfo.Id);
        }
    }

}
