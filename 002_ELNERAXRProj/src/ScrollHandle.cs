/*
 * Caches its RectTransform in Awake and passes each drag event it receives on to OnDragEvent
 * subscribers. Without subscribers, drags are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollHandle : MonoBehaviour, IDragHandler
{
    public event Action<PointerEventData> OnDragEvent;

    public RectTransform RectTransform { get; private set; }

    private void Awake()
    {
        RectTransform = GetComponent<RectTransform>();
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        OnDragEvent?.Invoke(eventData);
    }
}
