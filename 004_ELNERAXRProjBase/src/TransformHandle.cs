using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A handle by which a part of a <see cref="Dummy"/> is posed; the handle's own transform is
    /// the pose.
    /// </summary>
    public class TransformHandle : MonoBehaviour
    {
    }
}
