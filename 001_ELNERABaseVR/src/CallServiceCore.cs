/*
 * Wraps an Agora RTC engine to join and leave one voice or video channel at a time and to track
 * who is in it. JoinChannel loads the engine lazily, sets up video, volume reporting and
 * encryption, then asks to join. The connected state only becomes true later, when the engine's
 * join-success callback fires. Engine callbacks keep the remote user list, LocalUid and
 * IsConnected current and re-raise them as this class's events. LeaveChannel, also reached through
 * Dispose, destroys the engine, so the next JoinChannel creates a new one.
 */
using agora_gaming_rtc;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class CallServiceCore : ICallServiceCore, IDisposable
    {
        private const string ENCRYPTION_KEY = "ENCRYPTION_KEY_PLACEHOLDER";

        public string ChannelName { get; private set; } = string.Empty;
        public uint LocalUid { get; private set; }
        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }
        public bool DisableVideo { get => _disableVideo; }
        public IReadOnlyList<uint> RemoteUsers { get => _remoteUsers; }

        public event OnJoinChannelSuccessHandler OnJoinChannel;
        public event OnLeaveChannelHandler OnLeaveChannel;
        public event OnUserJoinedHandler OnRemoteUserJoin;
        public event OnUserOfflineHandler OnRemoteUserLeave;

        protected IRtcEngine engine;

        private readonly bool _disableVideo;
        private readonly string _appId;
        /// <summary>
        /// Changed only by the user joined and offline callbacks and cleared on leave; callers see
        /// it read-only through RemoteUsers.
        /// </summary>
        private readonly List<uint> _remoteUsers = new();

        public CallServiceCore(string appId, bool disableVideo = false)
        {
            _disableVideo = disableVideo;
            _appId = appId;
        }

        public void JoinChannel(string channel)
        {
            //Already in a channel
            if (!string.IsNullOrEmpty(ChannelName))
            {
                // ChannelName is set as soon as the engine accepts a join request, so a second
                // call made while still connecting is also rejected here.
                Debug.LogError("User is already in a channel");
                return;
            }

            //Load engine if not alive
            if (engine == null)
            {
                // Callbacks are attached in OnEngineLoad before the join request, so the
                // join-success event has a handler when it arrives.
                Internal_LoadEngine();
            }

            if (!_disableVideo)
            {
                // Enable video function
                engine.EnableVideo();
                //Enable video observe function
                engine.EnableVideoObserver();
                //Disable localview function
                engine.EnableLocalVideo(false);
                // The false argument keeps the 360p landscape profile as is instead of swapping
                // width and height.
                engine.SetVideoProfile(VIDEO_PROFILE_TYPE.VIDEO_PROFILE_LANDSCAPE_360P, false);
            }

            //Enables the onAudioVolumeIndication callback to report which users are speaking and the speakers' volume every 250 milliseconds.
            engine.EnableAudioVolumeIndication(250, 3, false);

            //If encryption key matches the agora portal
            EncryptionConfig config = new()
            {
                encryptionKey = ENCRYPTION_KEY,
                encryptionMode = ENCRYPTION_MODE.AES_128_XTS
            };
            // Encryption is set before joining because it applies to the channel being joined.
            engine.EnableEncryption(true, config);       

            //Join the room
            int result = engine.JoinChannel(channel, null, 0);
            // Zero only means the request was accepted; IsConnected waits for
            // Callback_OnJoinChannelSuccess. Passing uid 0 lets the engine choose the local uid.
            if (result == 0)
            {
                IsConnecting = true;
                ChannelName = channel;
                Debug.Log($"Joined channel");
            }
            else
            {
                // On failure ChannelName stays empty, so JoinChannel can be called again.
                string error = IRtcEngine.GetErrorDescription(result);
                Debug.LogError($"Fail to join channel: {result}\n{error}");
            }
        }

        public void LeaveChannel()
        {
            if (engine == null)
            {
                return;
            }

            // Clearing ChannelName lets a later JoinChannel pass the already-in-a-channel check.
            ChannelName = string.Empty;
            engine.LeaveChannel();
            engine.DisableVideoObserver();
            // engine is set to null so the next JoinChannel loads a fresh engine instead of using
            // the destroyed one.
            engine = null;
            IRtcEngine.Destroy();
            _remoteUsers.Clear();
            // Resets LocalUid and IsConnected directly, without waiting for the leave callback.
            OnEngineUnload();
            Debug.Log("Left channel");
        }

        public void Dispose()
        {
            // A second Dispose returns at once because engine is already null.
            LeaveChannel();
        }

        private void Internal_LoadEngine()
        {
            engine = IRtcEngine.GetEngine(_appId);
            engine.SetLogFilter(
                LOG_FILTER.ERROR | LOG_FILTER.WARNING | LOG_FILTER.INFO | LOG_FILTER.DEBUG);
            OnEngineLoad();
        }

        /// <summary>
        /// Overrides must call this base method, or the four callbacks that keep state current are
        /// never attached.
        /// </summary>
        protected virtual void OnEngineLoad()
        {
            engine.OnUserJoined = Callback_OnUserJoined;
            engine.OnUserOffline = Callback_OnUserOffline;
            engine.OnLeaveChannel = Callback_OnLeaveChannel;
            engine.OnJoinChannelSuccess = Callback_OnJoinChannelSuccess;
        }

        protected virtual void OnEngineUnload()
        {
            LocalUid = 0;
            IsConnected = false;
        }

        private void Callback_OnUserJoined(uint uid, int elapsed)
        {
            // A uid reported twice is stored twice; each offline report removes only one entry.
            _remoteUsers.Add(uid);
            OnRemoteUserJoin?.Invoke(uid, elapsed);
        }

        private void Callback_OnUserOffline(uint uid, USER_OFFLINE_REASON reason)
        {
            _remoteUsers.Remove(uid);
            OnRemoteUserLeave?.Invoke(uid, reason);
        }

        private void Callback_OnJoinChannelSuccess(string channelName, uint uid, int elapsed)
        {
            // This is the uid the engine chose for the 0 passed at join.
            LocalUid = uid;
            IsConnected = true;
            IsConnecting = false;
            OnJoinChannel?.Invoke(channelName, uid, elapsed);
        }

        private void Callback_OnLeaveChannel(RtcStats stats)
        {
            LocalUid = 0;
            IsConnected = false;
            OnLeaveChannel?.Invoke(stats);
        }
    }
}
