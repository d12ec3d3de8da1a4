// Stand-in for TMPro.TextMeshPro: text placed in the 3D world; it holds its text and style, nothing is drawn.
namespace TMPro
{
    public partial class TextMeshPro : TMP_Text { }
}
