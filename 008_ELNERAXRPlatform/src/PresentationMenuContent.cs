using UnityEngine;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// One section of the presentation menu: its button shows the icon and description, and the
    /// side panel shows or hides the section's object.
    /// </summary>
    public class PresentationMenuContent : MonoBehaviour
    {
        public Sprite Icon;
        public string Descrption;

        public void SetActive(bool active) => gameObject.SetActive(active);
    }
}
