using UnityEngine;

namespace ELNERA.Utilities
{
    /// <summary>
    /// Input that aims a camera from screen positions inside its viewport.
    /// </summary>
    public interface ICameraInput
    {
        Ray GetWorldRay(Vector2 screenPosition);
        bool ContainsScreenPoint(Vector2 screenPosition);
    }
}
