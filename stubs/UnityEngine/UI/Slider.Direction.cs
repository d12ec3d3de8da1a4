// Stand-in for UnityEngine.UI.Slider's direction: which way the value grows. It is only kept.
namespace UnityEngine.UI
{
    public partial class Slider
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [SerializeField] private Direction m_Direction;
        public Direction direction { get => m_Direction; set => m_Direction = value; }
    }

    public partial class Scrollbar
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [SerializeField] private Direction m_Direction;
        public Direction direction { get => m_Direction; set => m_Direction = value; }
    }
}
