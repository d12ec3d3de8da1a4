// Stand-in for UnityEngine.UI.ScrollRect: holds its content, viewport and normalized scroll position,
// raising onValueChanged when the position changes; nothing moves on screen.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float verticalNormalizedPosition
        {
            // Returns the stored value, unlike Unity, which works it out from the content's
            // position within the viewport.
            get => m_NormalizedPosition.y;
            set
            {
                var clamped = new Vector2(m_NormalizedPosition.x, Mathf.Clamp01(value));
                if (clamped == m_NormalizedPosition) return;
                m_NormalizedPosition = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }
}
