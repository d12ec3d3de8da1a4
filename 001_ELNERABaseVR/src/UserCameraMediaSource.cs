using Zenject;
using agora_gaming_rtc;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// The call users' cameras as media, each under its call uid (the id MeetingController projects
    /// on the screen): the local user's from the start and once more under the uid the call gives it,
    /// and each remote user's while it is in the call.
    /// </summary>
    public class UserCameraMediaSource : MediaSource
    {
        public const string ID = "UserCamera";

        public override string Id => ID;

        [Inject] private ICallService _callService;

        private void Start()
        {
            AddCamera(_callService.LocalUid);
            foreach (var uid in _callService.RemoteUsers) AddCamera(uid);
            _callService.OnJoinChannel += OnJoinChannel;
            _callService.OnRemoteUserJoin += OnRemoteUserJoin;
            _callService.OnRemoteUserLeave += OnRemoteUserLeave;
        }

        private void OnDestroy()
        {
            if (_callService == null) return;
            _callService.OnJoinChannel -= OnJoinChannel;
            _callService.OnRemoteUserJoin -= OnRemoteUserJoin;
            _callService.OnRemoteUserLeave -= OnRemoteUserLeave;
        }

        private void OnJoinChannel(string channelName, uint uid, int elapsed) => AddCamera(uid);

        private void OnRemoteUserJoin(uint uid, int elapsed) => AddCamera(uid);

        private void OnRemoteUserLeave(uint uid, USER_OFFLINE_REASON reason) => RemoveMedia(uid.ToString());

        private void AddCamera(uint uid)
        {
            if (!MediaMap.ContainsKey(uid.ToString())) AddMedia(uid.ToString(), new UserCameraMedia(uid));
        }
    }
}
