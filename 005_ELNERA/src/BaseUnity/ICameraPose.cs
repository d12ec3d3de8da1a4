using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A place the camera can be moved to.
    /// </summary>
    public interface ICameraPose
    {
        CameraPoseMode Mode { get; set; }
        float FocusDistance { get; set; }
        bool IsActive { get; set; }
        Transform Transform { get; }
    }
}
