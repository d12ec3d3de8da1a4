// Stand-in for Battlehub UIControls' VirtualizingScrollRect: the scroll position of a virtualizing list, in rows; onValueChanged is raised when it changes. Nothing is drawn, so every row is in view.
using UnityEngine;
using UnityEngine.Events;

namespace Battlehub.UIControls
{
    public partial class VirtualizingScrollRect : MonoBehaviour
    {
        private int _index;

        public int Index
        {
            get => _index;
            set
            {
                if (_index == value) return;
                _index = value;
                onValueChanged.Invoke(new Vector2(0, value));
            }
        }

        public int RoundedIndex => Index;
        public int VisibleItemsCount { get; set; } = int.MaxValue / 2;
        public UnityEvent<Vector2> onValueChanged { get; } = new UnityEvent<Vector2>();
    }
}
