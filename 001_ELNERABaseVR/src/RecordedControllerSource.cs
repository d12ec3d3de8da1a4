/*
 * Replays a recorded controller as an IVRInputSource, with every query reading the clip's current
 * frame. DoUpdate does nothing because BasePlayer already advances the clip each update, and
 * haptics requests are ignored.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class RecordedControllerSource : BasePlayer<ViveControllerClip>, IVRInputSource
    {
        protected override void DoUpdate()
        {
        }

        public VRHand Hand { get; set; }

        public ButtonState GetButton(ButtonId button)
        {
            return Clip.GetButton(button);
        }

        public VectorAxisState GetVectorAxis(VectorAxisId axis)
        {
            return Clip.GetVectorAxis(axis);
        }

        public SingleAxisState GetSingleAxis(SingleAxisId axis)
        {
            return Clip.GetSingleAxis(axis);
        }

        public PoseState GetPose()
        {
            return Clip.GetPose();
        }

        public void TriggerHaptics(HapticsProfile profile)
        {
        }
    }
}
