using System;
using ELNERA.BaseUnity;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// The projects of a library that a presentation can be joined from, each with its join.
    /// </summary>
    public class JoinProjectList : UIListView<string, XRProjectLibraryItem, JoinProjectItem>
    {
        public event Action<string> OnClickJoin;

        protected override void ItemSetup(JoinProjectItem item, string id, XRProjectLibraryItem data)
        {
            // Assigned, not added, so a reused item joins only its latest project.
            item.OnClickJoin = () => OnClickJoin?.Invoke(id);
            base.ItemSetup(item, id, data);
        }
    }
}
