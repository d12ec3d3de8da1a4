/*
 * Adds local microphone muting and a blocking lock on top of the CallServiceCore engine, and
 * raises an event when either changes. While blocked, ToggleAudio does nothing, so
 * BlockAudio(true) mutes first and only then sets the lock. Unblocking leaves the mute as it is.
 * OnEngineLoad forwards the engine's volume reports to OnUsersSpeak.
 */
using System;
using Zenject;

namespace ELNERA.BaseVR
{
   public class CallService : CallServiceCore, ICallService
   {
      public CallService(string appId, bool disableVideo = false) : base(appId, disableVideo) { }

      public event agora_gaming_rtc.OnVolumeIndicationHandler OnUsersSpeak;

      public event Action<bool> OnAudioBlocked;

      public event Action<bool> OnToggleAudio;

      public bool IsAudioMuted { get; private set; }

      public bool IsAudioBlocked { get; private set; }

      public void ToggleAudio(bool enable)
      {
         if (IsAudioBlocked)
            return;
         IsAudioMuted = !enable;
         // If the engine is not loaded yet, only the flag and the event change, and the stream
         // itself is not muted.
         engine?.MuteLocalAudioStream(IsAudioMuted);
         OnToggleAudio?.Invoke(enable);
      }

      public void BlockAudio(bool block)
      {
         if (block && !IsAudioMuted)
            ToggleAudio(false);
         IsAudioBlocked = block;
         OnAudioBlocked?.Invoke(block);
      }

      protected override void OnEngineLoad()
      {
         base.OnEngineLoad();
         engine.OnVolumeIndication = (speakers, number, volume) => OnUsersSpeak?.Invoke(speakers, number, volume);
      }
   }
}
