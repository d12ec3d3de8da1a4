using ELNERA.XRPlatform;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when the editor's scene is unloaded.
    /// </summary>
    public struct EditorSceneUnloadedEvent : IEvent
    {
        public XRScene Scene { get; }

        public EditorSceneUnloadedEvent(XRScene scene)
        {
            Scene = scene;
        }
    }
}
