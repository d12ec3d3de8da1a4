using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a track item that frame the camera in order to center the attention on a given <see cref="XRObject"/>.
    /// </summary>
    public class FrameTargetTrack : ActionTrack<XRScene,FrameTargetClip> { }
}
