// Stand-in for UnityEngine.RenderSettings: the scene's sky material is kept; nothing is drawn.
namespace UnityEngine
{
    public static partial class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
