using ELNERA.XRPlatform;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when the editor has loaded a project and its scene.
    /// </summary>
    public struct ProjectLoadedEvent : IEvent
    {
        public IXRProject Project { get; }
        public XRScene Scene { get; }

        public ProjectLoadedEvent(IXRProject project, XRScene scene)
        {
            Project = project;
            Scene = scene;
        }
    }
}
