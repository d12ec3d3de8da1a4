/*
 * A button that also holds an icon image and a text label, both filled by Setup. It serves for the
 * menu option buttons and for the side panel header.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    public class PresentationMenuButton : Button
    {
        [SerializeField]
        private TextMeshProUGUI _nameText;

        [SerializeField]
        private Image _iconImage;

        public void Setup(Sprite icon, string description)
        {
            _iconImage.sprite = icon;
            _nameText.text = description;
        }
    }
}
