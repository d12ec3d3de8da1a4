using ELNERA.XRPlatform;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when a scene has been loaded into the editor.
    /// </summary>
    public struct EditorSceneLoadedEvent : IEvent
    {
        public XRScene Scene { get; }

        public EditorSceneLoadedEvent(XRScene scene)
        {
            Scene = scene;
        }
    }
}
