// Stand-in for TextMesh Pro's horizontal alignment (the low byte of the alignment) and its report
// of truncated text: a text that overflows by truncation is cut when it is wider than its rect.
namespace TMPro
{
    public enum HorizontalAlignmentOptions { Left = 1, Center = 2, Right = 4, Justified = 8, Flush = 16, Geometry = 32 }

    public abstract partial class TMP_Text
    {
        public HorizontalAlignmentOptions horizontalAlignment
        {
            get => (HorizontalAlignmentOptions) ((int) alignment & 0xFF);
            set => alignment = (TextAlignmentOptions) (((int) alignment & ~0xFF) | (int) value);
        }

        public bool isTextTruncated =>
            (overflowMode == TextOverflowModes.Truncate || overflowMode == TextOverflowModes.Ellipsis) &&
            preferredWidth > rectTransform.rect.width;
    }
}
