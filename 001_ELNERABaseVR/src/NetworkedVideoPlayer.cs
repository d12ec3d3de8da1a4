/*
 * Wraps a Unity VideoPlayer that renders into a RenderTexture. It syncs play/pause, stop and seek
 * across a Photon room through RPCs sent to all clients. PlayVideo starts a video locally and
 * raises OnPlay once it begins, while the RPC handlers raise OnUpdateVideoStatus after play state
 * changes.
 */
using System;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(VideoPlayer))]
    public class NetworkedVideoPlayer : NetworkedBehaviour
    {
        public UnityEvent OnPlay = new UnityEvent();
        public UnityEvent OnUpdateVideoStatus = new UnityEvent();
        public UnityEvent OnDispose = new UnityEvent();

        public RenderTexture Texture;

        public VideoPlayer Player { get; private set; }

        public Texture Background => Texture;

        public bool IsPlaying { get; private set; }

        private void Awake()
        {
            Player = GetComponent<VideoPlayer>();
            // Playback starts only through PlayVideo or the RPCs. Texture is read once here, so it
            // must be assigned before Awake.
            Player.playOnAwake = false;
            Player.renderMode = VideoRenderMode.RenderTexture;
            Player.targetTexture = Texture;
            Player.isLooping = false;
        }

        public void Dispose()
        {
            Player.Stop();
            IsPlaying = false;
            OnDispose?.Invoke();
        }

        public Coroutine PlayVideo(VideoInfo video, Action onPlay, float delay)
        {
            // IsPlaying turns true before the video actually starts; only Dispose clears it.
            IsPlaying = true;
            return Player.PlayVideo(video, () =>
            {
                OnPlay.Invoke();
                onPlay?.Invoke();
                // The start offset is applied in the start callback, e.g. a delay of 5 begins the
                // clip 5 seconds in.
                Player.time = delay;
            });
        }

        public void PlayPause()
        {
            // The caller's time travels with the toggle so all clients align first; each client
            // then flips its own play state.
            RPC("RPC_PlayPause", RpcTarget.All, Player.time);
        }

        public void Stop()
        {
            RPC("RPC_Stop", RpcTarget.All);
        }

        public void SetTime(double time)
        {
            RPC("RPC_SetTime", RpcTarget.All, time);
        }

        [PunRPC]
        private void RPC_PlayPause(double time)
        {
            Player.time = time;
            if(Player.isPlaying)
                Player.Pause();
            else
                Player.Play();
            
            OnUpdateVideoStatus?.Invoke();
        }

        [PunRPC]
        private void RPC_Stop()
        {
            Player.frame = 0;
            Player.Pause();
            
            OnUpdateVideoStatus?.Invoke();
        }

        [PunRPC]
        private void RPC_SetTime(double time)
        {
            Player.time = time;
        }
    }
}
