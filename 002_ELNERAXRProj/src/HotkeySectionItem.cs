/*
 * One hotkey section: a localized header for its context, plus a nested list that receives the
 * commands keyed by command Id.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using TMPro;


namespace ELNERA.XRProj {

    public class HotkeySectionItem : ListViewItem<string, string> {
        public TextMeshProUGUI HeaderText;
        public HotkeyCommandList ItemsList;

        public void AddCommand(SystemCommand command) {
            ItemsList.AddItem(command.Id, command);
        }

        protected override void ItemSetup(string data) {
            // The header uses the item's Info.Id rather than the data, and an empty id falls back
            // to the Global header.
            var context = Info.Id;
            if (String.IsNullOrEmpty(context))
                context = "Global";

            HeaderText.SetLocalizedText("{Text.Hotkey.Context." + context + "}");
        }
    }

}
