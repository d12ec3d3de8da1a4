/*
 * Turns a ContextMenuItem into a clickable menu entry. Awake caches the button and label and hooks
 * the click. ItemSetup fills in the entry, so it must run after Awake. A click runs the item's
 * callback, hides the enclosing ContextMenuPanel and disables the button.
 */
using ELNERA.BaseUnity;
using ELNERA.Localization;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    [RequireComponent(typeof(Button))]
    public class ContextMenuButtton : ListViewItem<string, ContextMenuItem>
    {
        Button _button;
        TextMeshProUGUI _text;
        public Image IconImage;

        Action _onClick;

        ContextMenuPanel _panel;

        private void Awake()
        {
            _button = GetComponent<Button>();
            _text = GetComponentInChildren<TextMeshProUGUI>();

            _button.onClick.AddListener(ItemClick);
        }

        void ItemClick()
        {
            _onClick?.Invoke();
            // The panel is found in ItemSetup, so a click before any setup has no panel to hide.
            _panel.Hide();
            _button.interactable = false;
        }


        protected override void ItemSetup(ContextMenuItem data)
        {
            _panel = GetComponentInParent<ContextMenuPanel>();

            // A missing validator means the entry is always enabled; otherwise the validator is
            // checked once per setup.
            _button.interactable = data.ValidateFunction == null || data.ValidateFunction();
            _onClick = data.Callback;
            // The doubled braces give literal braces, so an Id of "Copy" becomes the key
            // "{Text.Context.Copy}".
            _text.SetLocalizedText($"{{Text.Context.{data.Id}}}");
            IconImage.sprite = data.Icon;
            IconImage.gameObject.SetActive(data.Icon != null);
            IconImage.DisableSpriteOptimizations();
        }
    }
}
