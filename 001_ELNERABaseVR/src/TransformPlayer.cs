/*
 * On each playing update, writes the clip's current frame to this object's local position and
 * rotation.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class TransformPlayer : BasePlayer<TransformClip>
    {
        protected override void DoUpdate()
        {
            transform.localPosition = Clip.GetPosition();
            transform.localRotation = Clip.GetRotation();
        }
    }
}
