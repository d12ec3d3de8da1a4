using ELNERA.XRPlatform;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when the editor unloads the active project.
    /// </summary>
    public struct ProjectUnloadedEvent : IEvent
    {
        public IXRProject Project { get; }
        public XRScene Scene { get; }

        public ProjectUnloadedEvent(IXRProject project, XRScene scene)
        {
            Project = project;
            Scene = scene;
        }
    }
}
