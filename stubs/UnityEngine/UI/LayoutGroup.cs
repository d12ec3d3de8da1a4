// Stand-in for Unity's layout components: they keep their settings and arrange nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract partial class LayoutGroup : UIBehaviour
    {
    }

    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public static partial class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing here; Unity recalculates and applies the layout immediately.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
