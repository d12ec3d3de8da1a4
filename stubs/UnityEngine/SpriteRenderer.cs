// Stand-in for UnityEngine.SpriteRenderer: a renderer that keeps its sprite and colour; nothing is drawn.
namespace UnityEngine
{
    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
