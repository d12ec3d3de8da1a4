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
        private int? _visibleItemsCount;

        /// <summary>Every row from Index on is in view: those of the tree view it scrolls (on its object or a parent), unless set.</summary>
        public int VisibleItemsCount
        {
            get
            {
                if (_visibleItemsCount.HasValue) return _visibleItemsCount.Value;
                var tree = GetComponentInParent<VirtualizingTreeView>();
                return tree != null ? System.Math.Max(0, tree.VisibleItemsCount - Index) : int.MaxValue / 2;
            }
            set => _visibleItemsCount = value;
        }
        public UnityEvent<Vector2> onValueChanged { get; } = new UnityEvent<Vector2>();
    }
}
