// Stand-in for UnityEngine.Sprite: a rectangle of a texture with its pivot and pixels per unit.
namespace UnityEngine
{
    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>The pivot is given normalised (0..1) and kept in pixels, as Unity does; nothing is drawn, so pixels per unit are not kept.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                name = texture != null ? texture.name : "Sprite"
            };
        }
    }
}
