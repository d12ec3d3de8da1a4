/*
 * A layer list view whose ResetItems clears the toggles of every row. Each row then pushes its
 * cleared flags to the manager.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
    public class PresentationLayersListView : UIListView<string, IXRLayerManager, PresentationLayerItem>
    {
        public void ResetItems()
        {
            foreach (var item in this.Items.Values)
            {
                item.ResetFlags();
            }
        }
    }
}
