// Stand-in for Rect's copy constructor.
namespace UnityEngine
{
    public partial struct Rect
    {
        public Rect(Rect source) : this(source.x, source.y, source.width, source.height) { }
    }
}
