/*
 * Shows a call participant's camera feed on a RawImage through an Agora VideoSurface when
 * UserCameraMedia is set, and detaches it on Dispose.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.UI;
using agora_gaming_rtc;
using Zenject;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(RawImage), typeof(VideoSurface))]
    public class UserCameraMediaPlayback : MediaPlayback<UserCameraMedia>
    {
        private VideoSurface _videoSurface;
        [Inject] private ICallService _callService;

        private void Awake()
        {
            _videoSurface = GetComponent<VideoSurface>();
        }

        protected override void OnSetMedia(UserCameraMedia media)
        {
            // Agora addresses the local camera as uid 0, so the local user's own uid is mapped to
            // 0.
            var uid = media.UserUID == _callService.LocalUid ? 0 : media.UserUID;
            _videoSurface.SetEnable(true);
            _videoSurface.SetForUser(uid);
            _videoSurface.SetVideoSurfaceType(AgoraVideoSurfaceType.RawImage);
        }

        public override void Dispose()
        {
            base.Dispose();

            if(_videoSurface != null)
            {
                // Resets the surface to the local uid and disables it so it stops rendering.
                _videoSurface.SetForUser(0);
                _videoSurface.SetEnable(false);
            }
        }
    }
}
