/*
 * Event payload carrying the id of the clicked editor view.
 */
using ELNERA.XRPlatform;

namespace ELNERA.XRProj
{
    public struct EditorViewClicked : IEvent
    {
        public string id { get; }
        
        public EditorViewClicked(string id) => this.id = id;
    }
}
