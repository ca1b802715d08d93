using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Solvenex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Voice and quick chat between two starts: Alice's start hears a sound file as its
    /// microphone and sends her voice through the Steam lobby's chat, or sends a phrase in the run; this test's client
    /// receives, plays and shows them.</summary>
    public partial class JobsOnlineTests
    {
        /// <summary>Alice's start as made, with a microphone that hears two seconds of a tone (raw 16-bit samples at 11025 Hz).</summary>
        static OtherStart WithAMic(Func<OtherStart> alice)
        {
            string mic = Path.Combine(Path.GetTempPath(), "mic-" + Guid.NewGuid().ToString("N") + ".raw");
            File.WriteAllBytes(mic, Enumerable.Range(0, 2 * 11025).SelectMany(i => BitConverter.GetBytes((short)(8000 * Math.Sin(i * 0.25)))).ToArray());
            Environment.SetEnvironmentVariable("STEAM_MIC", mic);   // for her start (it takes this process's settings; this one never records)
            try { return alice(); }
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

        /// <summary>Alice's voice in the run of two is played here and lights her speaker on her status card.</summary>
        [Fact]
        public void VoiceSpokenInTheRunIsPlayedAndLightsTheSpeakerOnTheOtherStart()
        {
            using OtherStart alice = WithAMic(RunOfTwo);
            // Her status card here holds her speaker, dark while she says nothing.
            VoiceUI speaker = UnityEngine.Object.FindObjectsOfType<VoiceUI>().Single(icon => icon.GetComponentInParent<UICharacterStatus>().owner == Hers);
            Assert.False(speaker.logo_image.enabled);

            // In the run her keyboard is her first seat: T turns her mic on.
            Assert.Contains(alice.Run("press T"), line => line.StartsWith("[Steam voice] recording, the microphone hears"));
            UntilBoth(alice, () => VoicePlaying.Length > 0 && speaker.logo_image.enabled, "her voice played, her speaker lit");

            Assert.Equal(0.5f, VoicePlaying[0].volume);   // at her mic's volume (50 of 100), sent with the voice
            // Her two seconds said, her speaker goes dark again.
            UntilBoth(alice, () => !speaker.logo_image.enabled, "her speaker dark again");
        }

        /// <summary>The rule: with "Receive voice" off in the options, her voice comes (the code still tells the speaker
        /// icons) but nothing plays.</summary>
        [Fact]
        public void WithVoiceReceivingTurnedOffNothingIsPlayed()
        {
            using OtherStart alice = WithAMic(() => AliceInRoom("Room One"));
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

        /// <summary>A phrase of Alice's quick-chat wheel (Left Alt opens it, 1 picks the first phrase) shows over
        /// her hero on this start, and, her hero being off this start's camera (in the hall), on her status card too.</summary>
        [Fact]
        public void AQuickChatPhraseSentInTheRunShowsOnTheOtherStart()
        {
            using OtherStart alice = RunOfTwo();
            alice.Until("said hero", "[said] hero: (nothing)");   // her hero's first words ("Where am I?") said
            alice.Run("press RightArrow 200");                     // through the gate into the hall
            UntilBoth(alice, () => !Hers.IsInCamera(), "her hero off this camera");

            alice.Run("press LeftAlt", "frames 30", "press Alpha1");

            string phrase = UITextCtrl.Instance.dialog_1_str[GameSettingMgr.singleton.language];
            Transform card = UIMgr.Instance.gameUI.GetCharacterStatus(Hers.name).transform.Find("status/Dialog");
            UntilBoth(alice, () => Hers.dialogBox != null && Said(Hers) == phrase, "her phrase over her hero");
            Assert.Equal(phrase, card.Find("content").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(new Vector3(150, -190, 0), card.localPosition);   // shown (hidden, it is moved far off)
            Assert.Equal("[said] hero: " + phrase, alice.Run("said hero")[0]);   // and over hers on her own start
        }

        static string Said(Creature who) => who.dialogBox.gameObject.activeInHierarchy ? who.dialogBox.transform.Find("content").GetComponent<UnityEngine.UI.Text>().text : null;
    }
}
