using ELNERA.XRPlatform;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when the editor begins loading a scene.
    /// </summary>
    public struct EditorSceneBeginLoadEvent : IEvent
    {
    }
}
