// Stand-in for UnityEngine.Cursor: there is no pointer on screen, so a cursor image set by the program is not shown.
namespace UnityEngine
{
    public enum CursorMode { Auto, ForceSoftware }

    public static partial class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
