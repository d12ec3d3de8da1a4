using ELNERA.BaseUnity;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELNERA.XRProj.AddComponent
{
    /// <summary>
    /// The add-component list, keyed by component name; clicking an entry raises OnButtonClick
    /// with it.
    /// </summary>
    public class AddComponentList : UIListView<string, AddComponentData, AddComponentItem>
    {
        public UnityEvent<AddComponentItem> OnButtonClick { get; } = new UnityEvent<AddComponentItem>();

        protected override void ItemSetup(AddComponentItem item, string id, AddComponentData data)
        {
            base.ItemSetup(item, id, data);
            // AddComponentItem.Dispose removes this listener when the item leaves the list.
            item.GetComponent<Button>().onClick.AddListener(() => OnButtonClick.Invoke(item));
        }
    }
}
