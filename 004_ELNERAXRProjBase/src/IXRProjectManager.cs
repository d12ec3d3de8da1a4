using Cysharp.Threading.Tasks;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Holds the project that is open, in the editor or in a presentation, and the scene loaded
    /// from it.
    /// </summary>
    public interface IXRProjectManager
    {
        IXRProject ActiveProject { get; }
        XRScene ActiveScene { get; }
        string ProjectName { get; set; }

        UniTask LoadProjectAsync(IXRProject project);
        void UnloadProject();
    }
}
