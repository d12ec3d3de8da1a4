// Stand-in for UnityEngine.UI.Selectable's look: the target graphic as an Image, and the colours of
// its states (kept; nothing is drawn).
namespace UnityEngine.UI
{
    public partial struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
    }

    public partial class Selectable
    {
        [SerializeField] private ColorBlock m_Colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f)
        };

        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
    }
}
