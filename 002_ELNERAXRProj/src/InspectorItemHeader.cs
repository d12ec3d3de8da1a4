/*
 * When the right pointer button is released over this header, it opens the linked inspector item's
 * context menu at the raycast's world hit position.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using ELNERA.XRProj;

public class InspectorItemHeader : MonoBehaviour, IPointerUpHandler
{
    [SerializeField]
    private InspectorItem inspectorItem;

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            inspectorItem.ShowContextMenu(eventData.pointerCurrentRaycast.worldPosition, true);
        }
    }
}
