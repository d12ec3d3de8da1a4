// Stand-in for UnityEngine.UI.ContentSizeFitter: keeps its fit settings and resizes nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }
}
