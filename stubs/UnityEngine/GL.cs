// Stand-in for UnityEngine.GL, Graphics and QualitySettings: immediate-mode drawing is accepted and
// draws nothing (there is no renderer); the model-view matrix and quality settings are kept.
namespace UnityEngine
{
    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

    public static partial class GL
    {
        public const int LINES = 1;
        public const int TRIANGLES = 4;
        public const int QUADS = 7;

        public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadProjectionMatrix(Matrix4x4 mat) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    public static partial class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) { }
    }

    public static partial class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;

        /// <summary>The project renders in linear space (the Universal Render Pipeline's setting).</summary>
        public static ColorSpace activeColorSpace => ColorSpace.Linear;
    }
}
