/*
 * On injection, adds an input source component to both controllers of the locally owned player: a
 * SteamVR source on OpenVR, otherwise an Input System source that is given the serialized action
 * asset.
 */
using System;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace ELNERA.BaseVR
{
    public class VRPlayerInputSetup : MonoBehaviour
    {
        [SerializeField] private InputActionAsset _inputAsset;

        [Inject]
        public void Constructor(VRPlayer player, Camera eye)
        {
            // Players not owned locally get no input sources.
            if (player.IsOwner)
            {
                if (VRUtils.Platform == VRPlatform.OpenVR)
                {
                    SetupControllers<SteamVRInputSource>(player);
                }
                else
                {
                    SetupControllers<InputSystemSource>(player,
                        input => { input.Asset = _inputAsset; });
                }
            }
        }

        private void SetupControllers<T>(VRPlayer player, Action<T> action = null) where T : Component, IVRInputSource
        {
            SetupController<T>(player.LeftController, VRHand.Left, action);
            SetupController<T>(player.RightController, VRHand.Right, action);
        }

        private void SetupController<T>(VRController controller, VRHand hand, Action<T> action) where T : Component,
            IVRInputSource
        {
            // Hand is set and the optional action runs only after AddComponent returns, so the
            // component's Awake and OnEnable run before either.
            var input = controller.AddComponent<T>();
            input.Hand = hand;
            action?.Invoke(input);
        }
    }
}
