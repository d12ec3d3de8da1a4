/*
 * Stores a TMP dropdown's selected index as an integer user preference, restoring it on load and
 * saving it on every value change.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    public class DropdownPreference : UserPreference<TMPro.TMP_Dropdown, int>
    {
        public override void LoadPreference()
        {
            Component.value = Preference;
        }

        public override void RegisterSaveEvent()
        {
            Component.onValueChanged.AddListener(SetPreference);
        }
    }
}
