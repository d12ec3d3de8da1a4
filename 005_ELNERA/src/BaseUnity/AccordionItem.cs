/*
 * List item that carries a RectTransform. Setup labels the row with its id and re-parents the
 * given RectTransform under the row. A sprite mirrors the on/off state of the sibling Toggle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseUnity {
    public class AccordionItem : ListViewItem<string, RectTransform> {
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private Image           _toggleImage;
        [SerializeField] private Sprite          _onSprite;
        [SerializeField] private Sprite          _offSprite;

        private Toggle _toggle;

        private void Awake() {
            _toggle = this.GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener(ChangeSprite);
        }

        protected override void ItemSetup(RectTransform data) {
            _nameText.text = Info.Id;
            // Passing false keeps the content's local layout values instead of preserving its
            // world position.
            data.SetParent(transform, false);

            ChangeSprite(_toggle.isOn);
        }

        private void ChangeSprite(bool isOn) {
            _toggleImage.sprite = isOn ? _onSprite : _offSprite;
        }
    }
}
