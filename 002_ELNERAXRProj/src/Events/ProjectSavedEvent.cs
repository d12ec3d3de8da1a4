using ELNERA.XRPlatform;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when the editor has saved the active project.
    /// </summary>
    public struct ProjectSavedEvent : IEvent
    {
        public IXRProject Project { get; }
        public XRScene Scene { get; }

        public ProjectSavedEvent(IXRProject project, XRScene scene)
        {
            Project = project;
            Scene = scene;
        }
    }
}
