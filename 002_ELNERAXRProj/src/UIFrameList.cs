/*
 * List view of TransformFrame items keyed by int. It gives each item its owning clip and this
 * list, and can reposition every item.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class UIFrameList : DiListView<int, TransformFrame, UIFrameItem>
    {
        public UIClipItem Clip { get; set; }

        protected override void ItemSetup(UIFrameItem item, int id, TransformFrame data)
        {
            // Both links are set before the base setup runs, so they are already in place during
            // it.
            item.Clip = Clip;
            item.FrameList = this;
            base.ItemSetup(item, id, data);
        }

        public void RedrawFrames()
        {
            foreach (var frameItem in this)
            {
                frameItem.Redraw();
            }
        }
    }
}
