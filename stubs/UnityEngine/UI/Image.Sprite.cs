// Stand-in for UnityEngine.UI.Image's sprite: kept, not drawn.
namespace UnityEngine.UI
{
    public partial class Image
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }
}
