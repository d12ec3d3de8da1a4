/*
 * List view that holds one row per hotkey command, keyed by the command Id string.
 */
using ELNERA.BaseUnity;

namespace ELNERA.XRProj {

    public class HotkeyCommandList : UIListView<string, SystemCommand, HotkeyCommandItem> {
    }
}
