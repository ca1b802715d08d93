using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Solvenex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Voice (issue 24, job 3) between two starts: Alice's start hears a sound file as its microphone and
    /// sends her voice through the Steam lobby's chat; this test's client receives and plays it.</summary>
    public partial class JobsOnlineTests
    {
        /// <summary>Alice in "Room One" with a microphone that hears two seconds of a tone (raw 16-bit samples at 11025 Hz).</summary>
        static OtherStart AliceWithAMicInRoom()
        {
            string mic = Path.Combine(Path.GetTempPath(), "mic-" + Guid.NewGuid().ToString("N") + ".raw");
            File.WriteAllBytes(mic, Enumerable.Range(0, 2 * 11025).SelectMany(i => BitConverter.GetBytes((short)(8000 * Math.Sin(i * 0.25)))).ToArray());
            Environment.SetEnvironmentVariable("STEAM_MIC", mic);   // for her start only (it takes this process's settings)
            try { return AliceInRoom("Room One"); }
            finally { Environment.SetEnvironmentVariable("STEAM_MIC", null); }
        }

        /// <summary>Her pad's voice button (the room reads the first seat, her first pad): her mic on, recording.</summary>
        static void AliceSpeaks(OtherStart alice) =>
            Assert.Contains(alice.Run("pad 1", "frames 2", "pad 1 Control55"), line => line.StartsWith("[Steam voice] recording, the microphone hears"));

        static AudioSource[] VoicePlaying => VoiceChatMgr.Instance.GetComponents<AudioSource>().Where(source => source.isPlaying).ToArray();

        /// <summary>Steps both starts in turns (she records at the pace of her own frames) until the condition holds here.</summary>
        static void UntilBoth(OtherStart alice, Func<bool> done, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 60, "timed out waiting for " + what + ":\n" + string.Join("\n", alice.Log.TakeLast(20)));
                alice.Run("frames 10");
                Run("frames 2");
            }
        }

        /// <summary>From the lobby into her room from the list, and into her Steam lobby, which carries the voice.</summary>
        static void JoinAlicesRoom()
        {
            Run("press RightArrow", "press Return", "press Return", "frames 60");
            TestServer.Until(() => NetworkMgr.gameLobbyCtrl.IsInLobby, "her Steam lobby joined");
        }

        [Fact]
        public void VoiceSpokenOnOneStartIsPlayedOnTheOther()
        {
            using OtherStart alice = AliceWithAMicInRoom();
            OpenLobby();
            JoinAlicesRoom();
            string from = null;
            VoiceChatMgr.Instance.OnReceiveVoice += sender => from = sender;

            AliceSpeaks(alice);
            UntilBoth(alice, () => VoicePlaying.Length > 0, "her voice played");

            Assert.Equal("Steam_2", from);
            Assert.Equal(0.5f, VoicePlaying[0].volume);   // at her mic's volume (50 of 100), sent with the voice
        }

        [Fact]
        public void WithVoiceReceivingTurnedOffNothingIsPlayed()
        {
            using OtherStart alice = AliceWithAMicInRoom();
            StartGame();
            // Options, game settings: the receive-voice row off (its mic row goes off with it), save; back to the menu.
            Run("press DownArrow", "press DownArrow", "press DownArrow", "press Return", "frames 10", "press Return", "frames 5");
            Run(Enumerable.Repeat("press DownArrow", 4).Append("press Return").Concat(Enumerable.Repeat("press DownArrow", 7)).Append("press Return").ToArray());
            Run("frames 30", "press Escape", "frames 30", "press Escape", "frames 30", "press UpArrow", "press UpArrow");
            Run(ToLobby.Skip(1).ToArray());   // on to Start game already
            Assert.False(GameSettingMgr.singleton.isReceiveVoiceChat);
            JoinAlicesRoom();
            string from = null;
            VoiceChatMgr.Instance.OnReceiveVoice += sender => from = sender;

            AliceSpeaks(alice);
            UntilBoth(alice, () => from != null, "her voice received");

            Assert.Equal("Steam_2", from);   // received, and told to whoever shows it,
            Assert.Empty(VoicePlaying);       // but not played
        }
    }
}
