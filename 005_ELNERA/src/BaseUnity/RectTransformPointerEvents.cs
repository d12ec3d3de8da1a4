using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Raises plain events when the pointer moves over, presses or releases on this rect.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformPointerEvents : MonoBehaviour, IPointerMoveHandler, IPointerDownHandler, IPointerUpHandler
    {
        public event Action OnPointerMove;
        public event Action OnPointerDown;
        public event Action OnPointerUp;

        void IPointerMoveHandler.OnPointerMove(PointerEventData eventData) => OnPointerMove?.Invoke();

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => OnPointerDown?.Invoke();

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) => OnPointerUp?.Invoke();
    }
}
