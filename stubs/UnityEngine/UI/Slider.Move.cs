// Stand-in for the moves (arrow keys, stick) that UnityEngine.UI's Slider and Scrollbar take: a move
// along their axis steps the value (a tenth of the range, or 1 for whole numbers); one across it is
// left to navigation, which the stand-in does not do.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Slider : IMoveHandler
    {
        public void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            var step = MoveStep(eventData.moveDir, m_Direction == Direction.BottomToTop || m_Direction == Direction.TopToBottom,
                m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom);
            value += step * (wholeNumbers ? 1f : (maxValue - minValue) * 0.1f);
        }

        /// <summary>+1 or -1 for a move along the axis (reversed when the value grows the other way), else 0.</summary>
        internal static float MoveStep(MoveDirection move, bool vertical, bool reverse)
        {
            var isVertical = move == MoveDirection.Up || move == MoveDirection.Down;
            if (move == MoveDirection.None || isVertical != vertical) return 0f;
            var sign = move == MoveDirection.Right || move == MoveDirection.Up ? 1f : -1f;
            return reverse ? -sign : sign;
        }
    }

    public partial class Scrollbar : IMoveHandler
    {
        public void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            value += 0.1f * Slider.MoveStep(eventData.moveDir, m_Direction == Direction.BottomToTop || m_Direction == Direction.TopToBottom,
                m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom);
        }
    }
}
