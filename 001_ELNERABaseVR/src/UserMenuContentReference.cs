using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>What a user menu tab shows: its id, title and icon, and the panel it opens.</summary>
    [CreateAssetMenu(menuName = "ELNERA/User Menu Content")]
    public class UserMenuContentReference : ScriptableObject
    {
        public string TabId;
        public string TabTitle;
        public Sprite Icon;
        public DisplayGroup ContentPanel;
        public bool IsPrimary;
    }
}
