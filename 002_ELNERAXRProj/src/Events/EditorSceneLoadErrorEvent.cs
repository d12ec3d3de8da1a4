using ELNERA.XRPlatform;
using System;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when loading a scene into the editor failed.
    /// </summary>
    public struct EditorSceneLoadErrorEvent : IEvent
    {
        public Exception Exception { get; }

        public EditorSceneLoadErrorEvent(Exception exception)
        {
            Exception = exception;
        }
    }
}
