using agora_gaming_rtc;
using ELNERA.BaseNetworking;
using Photon.Pun;
using Zenject;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// A player's voice in the call: the owner tells every client its call uid once it joins the
    /// channel, and each client marks the player as speaking while the call reports volume for
    /// that uid (uid 0 is the local user).
    /// </summary>
    public class XRVoicePlayer : NetworkedBehaviour, IXRVoicePlayer
    {
        private ICallService _callService;

        public uint AgoraUid { get; private set; }
        public bool IsSpeaking { get; private set; }

        [Inject]
        public void Constructor(ICallService callService)
        {
            _callService = callService;
            _callService.OnJoinChannel += OnJoinChannel;
            _callService.OnUsersSpeak += OnUsersSpeak;
        }

        private void OnDestroy()
        {
            if (_callService == null) return;
            _callService.OnJoinChannel -= OnJoinChannel;
            _callService.OnUsersSpeak -= OnUsersSpeak;
        }

        private void OnJoinChannel(string channelName, uint uid, int elapsed)
        {
            if (IsOwner) RPC(nameof(RPC_SetUid), RpcTarget.AllBuffered, uid);
        }

        [PunRPC]
        private void RPC_SetUid(uint uid) => AgoraUid = uid;

        private void OnUsersSpeak(AudioVolumeInfo[] speakers, int speakerNumber, int totalVolume)
        {
            var uid = IsOwner ? 0u : AgoraUid;
            var speaking = false;
            for (var i = 0; i < speakerNumber && i < speakers.Length; i++)
            {
                if (speakers[i].uid == uid && speakers[i].volume > 0) speaking = true;
            }
            IsSpeaking = speaking;
        }
    }
}
