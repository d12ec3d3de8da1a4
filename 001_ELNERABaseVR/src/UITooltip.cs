using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.BaseVR
{
    public class UITooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        // Used in the generic UI elements, and can be configured through the inspector.
        public string TooltipText = "Text";
        public Tooltip Tooltip;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The tooltip can be left unset, in which case hovering does nothing.
            if (!Tooltip) return;
            Tooltip.SetText(TooltipText);
            Tooltip.Show();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!Tooltip) return;
            Tooltip.Hide();
        }
    }
}
