using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A track whose clips act on a target component of TargetType.
    /// </summary>
    public interface IActionTrack
    {
        Component Target { get; set; }
        System.Type TargetType { get; }
    }
}
