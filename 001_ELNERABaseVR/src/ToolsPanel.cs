/*
 * Creates a ToolEnablerUIButton under ButtonContainer for each added tool. Every button is handed
 * the same tooltip and the same radio group.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
	public class ToolsPanel : MonoBehaviour
	{
		public ToolEnablerUIButton ButtonPrefab;
		public RectTransform ButtonContainer;
		public Tooltip TooltipComponent;
		public RadioGroup ButtonGroup;

		public void AddTool(Sprite icon, Tool tool, ToolManager manager, string tooltipText)
		{
			var obj = Object.Instantiate(ButtonPrefab.gameObject, ButtonContainer);
			var toolEnablerButton = obj.GetComponent<ToolEnablerUIButton>();
			
			toolEnablerButton.Setup(icon, tool, manager, tooltipText, TooltipComponent, ButtonGroup);
		}
	}
}
