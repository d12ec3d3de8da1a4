/*
 * Toggles the tool through its manager on each frame the chosen controller button reports Down,
 * turning it off if enabled and on otherwise.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class ControllerButtonToolEnabler : ToolEnabler
    {
        public VRController Controller;
        public ButtonId Button;

        private void Update()
        {
            if (!Controller.GetButton(Button).Down) return;
            if (Manager.IsToolEnabled(Tool))
            {
                Manager.DisableTool(Tool);
            }
            else
            {
                Manager.EnableTool(Tool);
            }
        }
    }
}
