/*
 * Carries a rename of the edited project: the project together with its name before and after, set
 * in the constructor and read-only afterwards.
 */
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when the edited project is renamed.
    /// </summary>
    public struct EditorProjectRenamedEvent : IEvent
    {
        public PhysicalXRFileProject Project { get; }
        public string OldName { get; }
        public string NewName { get; }

        public EditorProjectRenamedEvent(PhysicalXRFileProject project, string oldName, string newName)
        {
            Project = project;
            OldName = oldName;
            NewName = newName;
        }
    }
}
