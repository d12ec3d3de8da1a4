/*
 * Reads controller input from two sources with no device attached. The first test checks the
 * SteamVR source through a VRController and expects every button idle and every axis at zero.
 * Asset builds an action asset with one map named Right holding an action for each member of the
 * button, axis and pose enums. Each action is named after its enum member with a Button, Axis or
 * Pose suffix, and the caller can leave named actions out. VRInteractionTests reuses Asset to
 * drive hands through the Input System source.
 */
using System;
using System.Linq;
using ELNERA.BaseVR;
using UnityEngine;
using UnityEngine.InputSystem;
using Valve.VR;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>Controller input (BaseVR over the SteamVR action set of 006, or the Input System); no device is attached.</summary>
    public class VRInputTests : StandInTest
    {
        [Fact]
        public void TheSteamVrSourceFindsEveryActionOfTheGeneratedSetAndReadsAControllerAtRest()
        {
            // The object stays inactive until the hand is set on the source, so the controller
            // wakes with a left-hand source.
            var go = new GameObject("Controller");
            go.SetActive(false);
            go.AddComponent<SteamVRInputSource>().Hand = VRHand.Left;
            var controller = go.AddComponent<VRController>();
            go.SetActive(true);

            // The generated action set has 12 actions under the xrproj path.
            Assert.Equal(12, SteamVR_Input.actions.Length);
            Assert.Equal("/actions/xrproj", SteamVR_Actions.xrproj.fullPath);
            // Every button reports neither pressed, down nor up.
            foreach (ButtonId button in Enum.GetValues(typeof(ButtonId)))
            {
                var state = controller.GetButton(button);
                Assert.False(state.Pressed || state.Down || state.Up);
            }
            Assert.Equal(0f, (float)controller.GetSingleAxis(SingleAxisId.Trigger));
            Assert.Equal(Vector2.zero, controller.GetVectorAxis(VectorAxisId.Thumbstick).Value);
        }

        internal static InputActionAsset Asset(params string[] leaveOut)
        {
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            var map = asset.AddActionMap("Right");
            // Each name is the enum member plus a suffix. For example ButtonId.Grip gives
            // "GripButton", and a SingleAxisId member named Grip gives "GripAxis", the name the
            // last test leaves out.
            var names = Enum.GetNames(typeof(ButtonId)).Select(n => n + "Button")
                .Concat(Enum.GetNames(typeof(SingleAxisId)).Select(n => n + "Axis"))
                .Concat(Enum.GetNames(typeof(VectorAxisId)).Select(n => n + "Axis"))
                .Concat(Enum.GetNames(typeof(Vector3Id)).Select(n => n + "Pose"))
                .Concat(Enum.GetNames(typeof(QuaternionId)).Select(n => n + "Pose"));
            // Except drops the left-out names, and it would also drop any duplicate names.
            foreach (var name in names.Except(leaveOut)) map.AddAction(name);
            return asset;
        }

        [Fact]
        public void TheInputSystemSourceNeedsAnActionForEveryControl()
        {
            var source = new GameObject("Right").AddComponent<InputSystemSource>();
            source.Hand = VRHand.Right;

            source.Asset = Asset();
            // One step is run before the first read of the source.
            StandInEngine.Step();
            Assert.False(source.GetButton(ButtonId.Grip).Pressed);

            var other = new GameObject("Right").AddComponent<InputSystemSource>();
            other.Hand = VRHand.Right;
            // Setting an asset that lacks one control's action throws ArgumentException, so a
            // source accepts only an asset with every control.
            Assert.Throws<ArgumentException>(() => other.Asset = Asset("GripAxis"));
        }
    }
}
