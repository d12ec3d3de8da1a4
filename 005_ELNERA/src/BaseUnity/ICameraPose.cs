using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>A place a viewer can be put at: a teleport point, a hotspot's pose.</summary>
    public interface ICameraPose
    {
        CameraPoseMode Mode { get; set; }
        float FocusDistance { get; set; }
        bool IsActive { get; set; }
        Transform Transform { get; }
    }
}
