/*
 * Registers the inherited Tool and Manager as an item in a ToolsRadialMenu at Start, with an icon
 * and tooltip.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    public class RadialMenuToolEnabler : ToolEnabler
    {
        public Sprite Icon;

        public string Tooltip = "";
        
        public ToolsRadialMenu Menu;

        private void Start()
        {
            Menu.AddTool(Tool, Manager, Icon, Tooltip);
        }
    }
}
