/*
 * Raises OnClick on pointer-up only when this object also received the matching pointer-down.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollHandleBackground : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public event Action<PointerEventData> OnClick;

    private bool _isDown;

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        _isDown = true;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if (_isDown)
        {
            OnClick?.Invoke(eventData);
        }

        // Reset after every release, so a later release that had no press on this object does
        // nothing.
        _isDown = false;
    }
}
