/*
 * Rebuilds the row of tag marks keyed by tag Id; null or empty input leaves it cleared.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using System.Collections.Generic;

namespace ELNERA.XRProj
{
    public class TagMarkView : UIListView<string, TagObject, TagMark>
    {
        public void Setup(IReadOnlyList<TagObject> colorList)
        {
            Clear();

            if (colorList.IsNullOrEmpty())
                return;

            foreach (var tInfo in colorList)
                AddItem(tInfo.Id, tInfo);
        }
    }

}
