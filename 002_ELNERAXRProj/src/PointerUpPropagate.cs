/*
 * Forwards pointer-up events to the nearest IPointerUpHandler on an ancestor, starting the search
 * at the parent so this component never finds itself.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class PointerUpPropagate : MonoBehaviour, IPointerUpHandler
{
    public void OnPointerUp(PointerEventData eventData)
    {
        transform.parent.GetComponentInParent<IPointerUpHandler>().OnPointerUp(eventData);
    }
}
