/*
 * Shares video playback across a Photon room in the same way as the audio version: controls go out
 * as RPCs to every client and are applied through the base VideoPlayback, while getters stay
 * local. These RPCs are not buffered, so a late joiner catches up only through SendStateTo. Its
 * receiver matches both play and pause state, then applies volume and time.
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
    public class NetworkedVideoPlayback : VideoPlayback, INetworkedPlayablePlayback
    {
        private PhotonView _view;
        public override float Time
        {
            get => base.Time;
            // Seeking takes effect locally only once the RPC reaches this client.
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
            // RpcTarget.All runs the call on every client now, the sender included, but keeps
            // nothing for later joiners.
            View.RPC(methodName, RpcTarget.All, args);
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
            // Plays or pauses only when the local state differs. For example, remote playing while
            // local is paused calls Play.
            if(isPlaying != IsPlaying)
            {
                if(isPlaying)
                    base.Play();
                else
                    base.Pause();
            }

            base.Volume = volume;
            // Time is set after the play state changes, so the seek applies to the resumed or
            // paused playback.
            base.Time = time;
        }
    }
}
