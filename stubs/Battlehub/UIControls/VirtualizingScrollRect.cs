// Stand-in for Battlehub UIControls' VirtualizingScrollRect: the scroll position of a virtualizing list, in rows. Nothing is drawn, so every row is in view.
using UnityEngine;

namespace Battlehub.UIControls
{
    public partial class VirtualizingScrollRect : MonoBehaviour
    {
        public int Index { get; set; }
        public int RoundedIndex => Index;
        public int VisibleItemsCount { get; set; } = int.MaxValue / 2;
    }
}
