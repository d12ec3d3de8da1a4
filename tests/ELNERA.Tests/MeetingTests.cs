/*
 * Tests CallService when no call can be made. JoinChannel leaves it neither connecting nor
 * connected, with an empty channel name. BlockAudio mutes the microphone and keeps it muted,
 * ignoring ToggleAudio until the block is lifted.
 */
using ELNERA.BaseVR;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>Meetings (BaseVR): the voice call over the Agora stand-in, which has no service.</summary>
    public class MeetingTests : StandInTest
    {
        [Fact]
        public void JoiningACallWithNoServiceIsRefusedAndCanBeRetried()
        {
            var call = new CallService("app");
            var joined = false;
            call.OnJoinChannel += (_, _, _) => joined = true;

            call.JoinChannel("room");

            Assert.False(joined || call.IsConnecting || call.IsConnected);
            Assert.Equal(string.Empty, call.ChannelName);
            // Leaving after the refused join is expected to complete, and a second join is refused
            // the same way.
            call.LeaveChannel();
            call.JoinChannel("room");
            Assert.Equal(string.Empty, call.ChannelName);
        }

        [Fact]
        public void ABlockedMicrophoneIsMutedAndStaysMutedUntilUnblocked()
        {
            var call = new CallService("app");
            call.ToggleAudio(true);
            bool? toggled = null;
            call.OnToggleAudio += on => toggled = on;

            call.BlockAudio(true);
            Assert.True(call.IsAudioMuted && call.IsAudioBlocked);
            Assert.False(toggled);

            toggled = null;
            call.ToggleAudio(true);
            // While blocked, ToggleAudio raises no OnToggleAudio event and the mute holds.
            Assert.Null(toggled);
            Assert.True(call.IsAudioMuted);

            call.BlockAudio(false);
            call.ToggleAudio(true);
            Assert.False(call.IsAudioMuted);
        }
    }
}
