using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Turns every control below this object interactable or not at once.
    /// </summary>
    public class InteractableUIGroup : MonoBehaviour
    {
        public bool IsEnabled { get; private set; } = true;

        public void SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            foreach (var selectable in GetComponentsInChildren<Selectable>(true))
                selectable.interactable = enabled;
        }
    }
}
