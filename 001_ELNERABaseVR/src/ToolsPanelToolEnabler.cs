using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// Adds its tool to the tools panel, with an icon and tooltip, at Start.
    /// </summary>
    public class ToolsPanelToolEnabler : ToolEnabler
    {
        public Sprite Icon;

        public string Tooltip = "";

        public ToolsPanel Panel;

        /// <summary>
        /// Runs at Start so Panel has finished its Awake before the tool is added.
        /// </summary>
        private void Start()
        {
            Panel.AddTool(Icon, Tool, Manager, Tooltip);
        }
    }
}
