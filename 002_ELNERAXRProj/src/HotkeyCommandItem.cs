/*
 * Shows one hotkey command as a row. Its label is localized from the key Text.Hotkey plus the
 * command Id, and its binding shows the input's text.
 */
using ELNERA.BaseUnity;
using ELNERA.Localization;
using TMPro;

namespace ELNERA.XRProj {

    public class HotkeyCommandItem : ListViewItem<string, SystemCommand> {
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI HotkeyText;

        protected override void ItemSetup(SystemCommand data) {
            NameText.SetLocalizedText("{Text.Hotkey." + data.Id + "}");
            HotkeyText.text = data.Input.ToString();
        }
    }
}
