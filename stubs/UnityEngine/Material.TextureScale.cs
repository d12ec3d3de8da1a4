// Stand-in for UnityEngine.Material: texture scales, kept in the property's "_ST" vector beside the offset.
namespace UnityEngine
{
    public partial class Material
    {
        public void SetTextureScale(int id, Vector2 value)
        {
            var st = TextureST(id);
            SetVector(Shader.PropertyToID(Shader.IDToName(id) + "_ST"), new Vector4(value.x, value.y, st.z, st.w));
        }
    }
}
