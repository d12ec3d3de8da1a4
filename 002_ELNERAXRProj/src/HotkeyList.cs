/*
 * Groups visible commands into sections, creating one section per context the first time a command
 * with that context arrives.
 */
using System;
using ELNERA.BaseUnity;

namespace ELNERA.XRProj {

    public class HotkeyList : UIListView<string, String, HotkeySectionItem> {
        public void AddCommand(SystemCommand cmd) {
            if (!cmd.IsVisible) return;
            
            var context = cmd.Context;
            if (!Items.ContainsKey(context)) {
                AddItem(context, context);
            }
            Items[context].AddCommand(cmd);
        }
    }
}
