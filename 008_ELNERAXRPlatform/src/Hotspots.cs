/*
 * A list view of hotspots whose items are buttons showing each hotspot's name and preview texture.
 * A click on an item passes its hotspot to the list's ItemClicked, which raises the list's OnClick
 * event. Callers therefore subscribe once on the list rather than on each item.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    public class HotspotList : UIListView<int, Hotspot, HotspotListItem>
    {
        public event System.Action<Hotspot> OnClick;

        protected override void ItemSetup(HotspotListItem item, int id, Hotspot data)
        {
            base.ItemSetup(item, id, data);
            // Assigning rather than adding replaces any earlier handler, so the item reports only
            // to this list.
            item.OnClick = ItemClicked;
        }

        private void ItemClicked(Hotspot hotspot)
        {
            OnClick?.Invoke(hotspot);
        }
    }

    [RequireComponent(typeof(Button))]
    public class HotspotListItem : ListViewItem<int, Hotspot>
    {
        public TextMeshProUGUI NameText;
        public RawImage IconImage;

        private Button _button;

        public System.Action<Hotspot> OnClick;

        private void Awake()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(Clicked);
        }

        private void Clicked()
        {
            OnClick?.Invoke(Data);
        }

        protected override void ItemSetup(Hotspot data)
        {
            NameText.text = data.name;
            IconImage.texture = data.Preview;
        }
    }
}
