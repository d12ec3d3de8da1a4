// Stand-in for PointerEventData's cameras: the camera of the pointer's enter and press events
// (null for screen-space overlay canvases, as in Unity).
namespace UnityEngine.EventSystems
{
    public partial class PointerEventData
    {
        public Camera enterEventCamera { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}
