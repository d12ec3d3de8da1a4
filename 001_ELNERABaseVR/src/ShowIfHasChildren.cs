using UnityEngine;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR {
    // Used as a helper function for the Tools Panel to alert the user to tools that are available to be enabled.

    [RequireComponent(typeof(DisplayGroup))]
    public class ShowIfHasChildren : MonoBehaviour
    {
        DisplayGroup _display;
        public RectTransform Container;

        private void Awake()
        {
            _display = GetComponent<DisplayGroup>();
        }

        /// <summary>
        /// Polled each frame because children may be activated or deactivated anywhere without
        /// notifying this component.
        /// </summary>
        private void Update()
        {
            // Check if the Tools Panel has any available tools
            bool hasChildren = false;
            for (int i = 0; i < Container.childCount; i++)
            {
                var children = Container.GetChild(i);
                // Only children that are active themselves count; an inactive child leaves the
                // panel hidden.
                if (children.gameObject.activeSelf)
                {
                    hasChildren = true;
                    break;
                }
            }

            if (hasChildren)
            {
                // Show or Hide is called only when the fade state has to change, not every frame.
                if (!_display.FadeIn) // Just making sure this only gets called when necessary.
                    _display.Show();
            }
            else
            {
                if (_display.FadeIn)
                    _display.Hide();
            }
        }
    }
}
