/*
 * Reads one hand's controller state from a Unity Input System action map each frame and serves it
 * through IVRInputSource. Init picks the map named after the hand. It finds one action per id enum
 * value by name and stores each action's position in a shared action list. Five dictionaries keyed
 * by the id enums hold these entries. Update reads every action into its entry, so the getters can
 * compare current and last values. GetPose adds a controller offset and moves velocities into the
 * parent's space, and haptics go straight to the XR device at the hand's node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// InputSystemSource is a unified source of controller input,
    /// leveraging the new Unity Input System.
    /// </summary>
    [DefaultExecutionOrder(-50)]
    public class InputSystemSource : MonoBehaviour, IVRInputSource
    {
        [SerializeField]
        private InputActionAsset _inputAsset;
        [SerializeField]
        private VRHand _side;

        /// <summary>
        /// Each entry holds an index into _actions rather than the action itself. The 1D and 2D
        /// axes share the Axis suffix, and position and rotation entries share Pose.
        /// </summary>
        private readonly Dictionary<ButtonId, InputValue<float>> _buttonValues = new();
        private readonly Dictionary<SingleAxisId, InputValue<float>> _axes1D = new();
        private readonly Dictionary<VectorAxisId, InputValue<Vector2>> _axes2D = new();
        private readonly Dictionary<Vector3Id, InputValue<Vector3>> _axes3D = new();
        private readonly Dictionary<QuaternionId, InputValue<Quaternion>> _rotations = new();

        private readonly List<InputAction> _actions = new();

        private InputActionMap _map;

        /// <summary>
        /// This is looked up again on every access, so haptics go to whichever device sits at the
        /// hand's node at that moment.
        /// </summary>
        private UnityEngine.XR.InputDevice Device => InputDevices.GetDeviceAtXRNode(Hand == VRHand.Left ? XRNode.LeftHand : XRNode.RightHand);

        public VRHand Hand
        {
            get => _side;
            set => _side = value;
        }

        public InputActionAsset Asset
        {
            get => _inputAsset;
            // Setting the asset runs Init again at once, rebuilding the dictionaries from the new
            // asset.
            set
            {
                _inputAsset = value;
                Init();
            }
        }

        private void Awake()
        {
            // An asset given before the source woke (added to an object not yet active) is set up already.
            if (Asset != null && _map == null)
            {
                Init();
            }
        }

        private void Init()
        {
            _buttonValues.Clear();
            _axes1D.Clear();
            _axes2D.Clear();
            _axes3D.Clear();
            _rotations.Clear();
            _actions.Clear();
            // Passing true makes a missing map throw; VRHand.Left, for instance, needs a map named
            // Left.
            _map = _inputAsset.FindActionMap(_side.ToString(), true);

            InitActions("Button", _buttonValues);
            InitActions("Axis", _axes1D);
            InitActions("Axis", _axes2D);
            InitActions("Pose", _rotations);
            InitActions("Pose", _axes3D);
            _map.Enable();
        }

        private void OnEnable()
        {
            if (_map is not null && !_map.enabled)
            {
                _map.Enable();
            }
        }

        private void OnDisable()
        {
            _map?.Disable();
        }

        private void InitActions<TId, TValue>(string suffix, IDictionary<TId, InputValue<TValue>> values)
            where TId : IConvertible where TValue : struct
        {
            foreach (TId id in Enum.GetValues(typeof(TId)))
            {
                // For an enum value named X and the suffix Button, this looks up the action
                // XButton.
                InitAction(id, id + suffix, values);
            }
        }

        private void InitAction<TId, TValue>(TId id, string actionName, IDictionary<TId, InputValue<TValue>> values)
            where TId : IConvertible where TValue : struct
        {
            // A missing action throws. The index is taken before the add, so the first action gets
            // 0, the second 1, and each entry's index matches its action's slot in _actions.
            InputAction action = _map.FindAction(actionName, true);
            values.Add(id, new InputValue<TValue>(_actions.Count));

            _actions.Add(action);
        }

        private void Update()
        {
            UpdateActions(_buttonValues);
            UpdateActions(_axes1D);
            UpdateActions(_axes2D);
            UpdateActions(_axes3D);
            UpdateActions(_rotations);

            // Pressing Space on the keyboard, read through the legacy Input class, sends a strong
            // haptic pulse.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                TriggerHaptics(HapticsProfile.Strong);
            }
        }

        private void UpdateActions<TId, TValue>(Dictionary<TId, InputValue<TValue>> values) where TId : IConvertible where TValue : struct
        {
            foreach ((TId _, InputValue<TValue> value) in values)
            {
                InputAction action = _actions[value.ActionIndex];
                value.Update(action.ReadValue<TValue>());
            }
        }

        /// <inheritdoc />
        public ButtonState GetButton(ButtonId button)
        {
            InputValue<float> value = _buttonValues[button];
            // Any value above zero counts as pressed. With LastValue 0 and Value 0.7 the state is
            // pressed and newly down; with 0.7 then 0 it is only released.
            bool pressed = value.Value > 0;
            bool pressedOld = value.LastValue > 0;

            return new ButtonState(pressed, pressed && !pressedOld, !pressed && pressedOld);
        }

        /// <inheritdoc />
        public VectorAxisState GetVectorAxis(VectorAxisId axis)
        {
            InputValue<Vector2> value = _axes2D[axis];
            // The second argument is the change since the last update: going from (0.2, 0) to
            // (0.5, 0) gives (0.3, 0).
            return new VectorAxisState(value.Value, value.Value - value.LastValue);
        }

        /// <inheritdoc />
        public SingleAxisState GetSingleAxis(SingleAxisId axis)
        {
            InputValue<float> value = _axes1D[axis];
            return new SingleAxisState(value.Value, value.Value - value.LastValue);
        }

        /// <inheritdoc />
        public PoseState GetPose()
        {
            Vector3 velocity = _axes3D[Vector3Id.Velocity].Value;
            Vector3 angularVelocity = _axes3D[Vector3Id.AngularVelocity].Value;
            Vector3 position = _axes3D[Vector3Id.Position].Value;
            Quaternion rotation = _rotations[QuaternionId.Rotation].Value;

            // When an offset exists, the position moves by it in the controller's rotated frame,
            // and the rotation offset is applied on the controller's local side.
            if (VRUtils.TryGetControllerOffset(_side, out Vector3 positionOffset, out Quaternion rotationOffset))
            {
                position += rotation * positionOffset;
                rotation *= rotationOffset;
            }

            Transform parent = transform.parent;

            // Only the velocities go through the parent's TransformVector, into world space
            // including scale; position and rotation stay as read. A parent transform is required.
            return new PoseState(position, rotation, parent.TransformVector(velocity), parent.TransformVector(angularVelocity));
        }

        /// <inheritdoc />
        public void TriggerHaptics(HapticsProfile haptics)
        {
            // The impulse goes on channel 0, with amplitude and duration taken from the profile.
            Device.SendHapticImpulse(0, haptics.Amplitude, haptics.Duration);
        }
    }
}
