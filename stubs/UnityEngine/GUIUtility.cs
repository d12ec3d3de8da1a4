// Stand-in for UnityEngine.GUIUtility: the system clipboard is a text held by this process.
namespace UnityEngine
{
    public partial class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
