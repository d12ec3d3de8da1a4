/*
 * Radio button that shows a tool's icon and tooltip. For a locally owned tool, selecting enables
 * the tool, deselecting disables it, and the tool's enabled event calls Select(false) when the
 * button's selection disagrees.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(RadioButton))]
    public class ToolEnablerUIButton : MonoBehaviour
    {
        public Image IconImage;
        private Tool _tool;
        private ToolManager _manager;
        private RadioButton _button;
        private UITooltip _tooltip;

        /// <summary>
        /// Must run before the button is used. It also needs a UITooltip on this object, which is
        /// fetched without a RequireComponent. Buttons for tools owned by others only display and
        /// get no listeners.
        /// </summary>
        public void Setup(Sprite icon, Tool tool, ToolManager manager, string tooltipText, Tooltip tooltipComponent,
            RadioGroup buttonGroup)
        {
            _tooltip = GetComponent<UITooltip>();
            _tooltip.Tooltip = tooltipComponent;
            _tooltip.TooltipText = tooltipText;
            _button = GetComponent<RadioButton>();
            _tool = tool;
            _manager = manager;
            _button.SetGroup(buttonGroup);
            IconImage.sprite = icon;

            if (tool.IsOwner)
            {
                EnableDisableTool();
                FixRadioButtonStatus();
            }
        }

        private void EnableDisableTool()
        {
            _button.OnSelected.AddListener(() => { _manager.EnableTool(_tool); });
            _button.OnDeselected.AddListener(() => { _manager.DisableTool(_tool); });
        }

        private void FixRadioButtonStatus()
        {
            _tool.OnEnabled += isEnabled =>
            {
                if (isEnabled != _button.IsSelected)
                {
                    _button.Select(false);
                }
            };
        }
    }
}
