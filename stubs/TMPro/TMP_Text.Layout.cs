// Stand-in for TextMesh Pro's layout sizes: a text reports its preferred size from its text and font size and no minimum or flexible size.
using UnityEngine.UI;

namespace TMPro
{
    public abstract partial class TMP_Text : ILayoutElement
    {
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
    }
}
