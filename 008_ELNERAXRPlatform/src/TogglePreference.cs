/*
 * Stores a UI toggle's on state as a boolean preference, restoring it on load and saving it on
 * every change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    public class TogglePreference : UserPreference<Toggle, bool>
    {
        public override void LoadPreference()
        {
            Component.isOn = Preference;
        }

        public override void RegisterSaveEvent()
        {
            Component.onValueChanged.AddListener(SetPreference);
        }
    }
}
