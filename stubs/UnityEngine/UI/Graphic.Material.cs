// Stand-in for UnityEngine.UI.Graphic: the material a graphic is drawn with (kept, not drawn).
namespace UnityEngine.UI
{
    public abstract partial class Graphic
    {
        public virtual Material material { get; set; }
    }
}
