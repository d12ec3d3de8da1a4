/*
 * Serves one hand's controller input from SteamVR actions through IVRInputSource. Awake starts
 * SteamVR and fetches each action by name into dictionaries keyed by button or axis id. The
 * getters then query those actions for the hand in _hand, so changing Hand at runtime switches
 * hands with no new setup. Pressed, down and up states and axis deltas come from SteamVR itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

namespace ELNERA.BaseVR
{
    public class SteamVRInputSource : MonoBehaviour, IVRInputSource
    {
        [SerializeField]
        private VRHand _hand;

        private readonly Dictionary<ButtonId, SteamVR_Action_Boolean> _actionMap = new();
        private readonly Dictionary<SingleAxisId, SteamVR_Action_Single> _singleAxisMap = new();
        private readonly Dictionary<VectorAxisId, SteamVR_Action_Vector2> _vectorAxisMap = new();

        public VRHand Hand
        {
            get => _hand;
            set => _hand = value;
        }

        /// <summary>
        /// Any value other than Left maps to the right hand.
        /// </summary>
        private SteamVR_Input_Sources SteamHand => _hand is VRHand.Left ? SteamVR_Input_Sources.LeftHand : SteamVR_Input_Sources.RightHand;

        private SteamVR_Action_Pose HandPose { get; set; }

        private SteamVR_Action_Vibration Haptics { get; set; }

        private Transform Parent => transform.parent;

        private SteamVR_Action_Boolean GetBoolAction(string actionName) =>
            SteamVR_Input.GetBooleanAction(actionName);

        private void Awake()
        {
            SteamVR.Initialize(false);
            
            HandPose = SteamVR_Input.GetPoseAction("pose");
            Haptics = SteamVR_Input.GetVibrationAction("haptics");

            // Only these ids get an action, and the getters index the dictionaries directly, so
            // asking for any other id throws KeyNotFoundException.
            _actionMap.Add(ButtonId.Action, GetBoolAction("action_click"));
            _actionMap.Add(ButtonId.Menu, GetBoolAction("menu_click"));
            _actionMap.Add(ButtonId.Grip, GetBoolAction("grip_click"));
            _actionMap.Add(ButtonId.Trackpad, GetBoolAction("trackpad_click"));
            _actionMap.Add(ButtonId.Thumbstick, GetBoolAction("thumbstick_click"));
            _actionMap.Add(ButtonId.TrackpadTouch, GetBoolAction("trackpad_touch"));
            _singleAxisMap.Add(SingleAxisId.Trigger, SteamVR_Input.GetSingleAction("trigger_axis"));
            _singleAxisMap.Add(SingleAxisId.Grip, SteamVR_Input.GetSingleAction("grip_axis"));
            _vectorAxisMap.Add(VectorAxisId.Trackpad, SteamVR_Input.GetVector2Action("trackpad_axis"));
            _vectorAxisMap.Add(VectorAxisId.Thumbstick, SteamVR_Input.GetVector2Action("thumbstick_axis"));
        }

        /// <inheritdoc />
        public ButtonState GetButton(ButtonId button)
        {
            SteamVR_Action_Boolean boolean = _actionMap[button];
            return new ButtonState(boolean.GetState(SteamHand), boolean.GetStateDown(SteamHand),
                boolean.GetStateUp(SteamHand));
        }

        /// <inheritdoc />
        public VectorAxisState GetVectorAxis(VectorAxisId axis)
        {
            SteamVR_Action_Vector2 vector = _vectorAxisMap[axis];
            return new VectorAxisState(vector.GetAxis(SteamHand), vector.GetAxisDelta(SteamHand));
        }

        /// <inheritdoc />
        public SingleAxisState GetSingleAxis(SingleAxisId axis)
        {
            SteamVR_Action_Single single = _singleAxisMap[axis];
            return new SingleAxisState(single.GetAxis(SteamHand), single.GetAxisDelta(SteamHand));
        }

        /// <inheritdoc />
        public PoseState GetPose()
        {
            // Position and rotation are returned locally as the action reports them, while both
            // velocities are converted by the parent transform, so the object needs a parent.
            return new PoseState(HandPose.GetLocalPosition(SteamHand), HandPose.GetLocalRotation(SteamHand),
                Parent.TransformVector(HandPose.GetVelocity(SteamHand)),
                Parent.TransformVector(HandPose.GetAngularVelocity(SteamHand)));
        }

        /// <inheritdoc />
        public void TriggerHaptics(HapticsProfile profile)
        {
            // Starts at once with the profile's duration and amplitude, and Frequency is
            // multiplied by 320, so 0.5 becomes 160.
            Haptics.Execute(0f, profile.Duration, profile.Frequency * 320, profile.Amplitude, SteamHand);
        }
    }
}
