/*
 * Registers its configured rectangles as ignore areas on the player eye's navigation camera input,
 * and does nothing if the eye has no such component.
 */
using UnityEngine;
using ELNERA.Utilities;
using Zenject;
using ELNERA.BaseVR;

namespace ELNERA.XRPlatform
{
    public class CameraInputIgnoreArea : MonoBehaviour
    {
        [SerializeField]
        private RectTransform[] _area;

        [Inject]
        private IPlayerController _player;

        void Awake()
        {
            if (_player.Eye.TryGetComponent<NavigationCameraInput>(out var cameraInput))
                cameraInput.AddIgnoreArea(_area);
        }
    }
}
