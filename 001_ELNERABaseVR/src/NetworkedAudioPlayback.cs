/*
 * Shares audio playback across a Photon room. Play, pause, stop, seek and volume changes go out as
 * buffered RPCs to all clients, the sender included, and each client applies them through the base
 * AudioPlayback. Getters read local state only. SendStateTo pushes the current state to one
 * player, and LocalPlay starts playback on this client without any RPC.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.Video;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(PhotonView))]
    public class NetworkedAudioPlayback : AudioPlayback, INetworkedPlayablePlayback
    {
        private PhotonView _view;
        public override float Time
        {
            get => base.Time;
            // The value is not applied locally until the RPC comes back to this client.
            set => RPC("RPC_Seek", value);
        }

        public override float Volume
        {
            get => base.Volume;
            set => RPC("RPC_SetVolume", value);
        }

        private PhotonView View
        {
            get
            {
                if (_view.IsRefNull())
                {
                    _view = GetComponent<PhotonView>();
                }

                return _view;
            }
        }

        public override void Play()
        {
            RPC("RPC_Play");
        }

        public override void Stop()
        {
            RPC("RPC_Stop");
        }

        public override void Pause()
        {
            // The sender's current time travels with the pause so every client stops at the same
            // position.
            RPC("RPC_Pause", base.Time);
        }

        [PunRPC]
        private void RPC_Play()
        {
            base.Play();
        }

        [PunRPC]
        private void RPC_Pause(float time)
        {
            base.Time = time;
            base.Pause();
        }

        [PunRPC]
        private void RPC_Stop()
        {
            base.Stop();
        }

        [PunRPC]
        private void RPC_Seek(float time)
        {
            base.Time = time;
        }

        [PunRPC]
        private void RPC_SetVolume(float volume)
        {
            base.Volume = volume;
        }

        private void RPC(string methodName, params object[] args)
        {
            // AllBuffered stores the calls in the room so clients joining later replay them in
            // order.
            View.RPC(methodName, RpcTarget.AllBuffered, args);
        }

        public void SendStateTo(Player receiver)
        {
            View.RPC("RPC_ReceiveState", receiver, IsPlaying, Time, Volume);
        }

        public void LocalPlay()
        {
            base.Play();
        }

        [PunRPC]
        private void RPC_ReceiveState(bool isPlaying, float time, float volume)
        {
            base.Volume = volume;

            // Only starts playback; a false isPlaying never pauses a client that is already
            // playing.
            if(isPlaying && !IsPlaying)
                base.Play();

            base.Time = time;
        }
    }
}
