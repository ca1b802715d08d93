using System.Linq;
using Solvenex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A lost connection in the online run of two (issue 24, job 6): this test is one client, Alice's start
    /// (the room's master) the other; the two step in turns.</summary>
    public partial class JobsOnlineTests
    {
        static GameObject DisconnectTip => GameObject.Find("UI_Root/Menu_Canvas/TipBox_Disconnect");

        /// <summary>Both starts run in turn, the master eight frames (more than one of her 0.1 s polls) to this one's two,
        /// until the condition holds here. A scene loads at once here: so that the master, as on real machines, loads
        /// the stage (and clears what was made online, DestroyAll) before the other's hero is made in it, she gets the
        /// frames his load would take.</summary>
        static void MasterAhead(OtherStart alice, System.Func<bool> done, string what)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 60, "timed out waiting for " + what + " (here " + Scene + ", Alice " + aliceScene + ")");
                Alice(alice, "frames 8");
                Run("frames 2");
            }
        }

        [Fact]
        public void ADroppedPlayerRejoinsTheRoomAndTheRunWhenTheMasterReturnsToTheRoom()
        {
            using OtherStart alice = RunOfTwo();

            Run("drop");
            TestServer.Until(() => Scene == "OffLineScene", "the offline scene");
            Assert.False(PhotonNetwork.inRoom);   // the room stays closed while her run goes on: the rejoin waits

            // Her tip: she chooses (continue, or all back to the room); time stands still meanwhile.
            alice.Until("show UI_Root/Menu_Canvas/TipBox_Disconnect", "/tips_str: " + UITextCtrl.Instance.disconnected_host_str[GameLanguage.English]);
            Assert.Contains("[show] UI_Root/Menu_Canvas/TipBox_Disconnect/yes_text/Text: Return", Alice(alice, "show UI_Root/Menu_Canvas/TipBox_Disconnect"));
            Alice(alice, "press RightArrow", "press Return");   // Return: she goes back to the room, which opens again

            Together(alice, () => PhotonNetwork.inRoom && PhotonNetwork.playerList.Length == 2, "back in her room");
            Assert.Equal("Room One", PhotonNetwork.room.Name);
            Assert.Equal(new[] { "Alice", "Player" }, UIMgr.Instance.gameRoomUI.player_list.Take(2).Select(card => card.nick_name_text.text));
            Assert.Contains("[show] UI_Root/GameRoomUI/start: " + UITextCtrl.Instance.continues_str[GameLanguage.English], Alice(alice, "frames 5", "show UI_Root/GameRoomUI/start"));

            // She continues the run: both meet in the reconnect scene, which takes a run dropped in the start stage up
            // again at the genius trees, and on into the start stage.
            Alice(alice, "press UpArrow", "press Return");
            Together(alice, () => Scene == "GeniusUI" && aliceScene == "GeniusUI", "the genius trees on both");
            Assert.Equal("StartStage", OffLineDataMgr.singleton.cur_stage_name);
            Alice(alice, "press Escape", "frames 30", "press Return");
            Run("press Escape", "frames 30", "press Return");
            MasterAhead(alice, () => Scene == "StartStage" && aliceScene == "StartStage", "the start stage on both");
            Together(alice, () => DDSystem.Instance.heros.Count == 2 && DDSystem.Instance.inputCtrl.inputLayer == InputController.InputLayer.GAME, "both heroes up again");
            Assert.Equal(GameType.OnlineMutilPlayer, GameSettingMgr.singleton.gameType);

            // The run goes on past the reconnect's time limit (100 s), which ended with its load.
            Run("frames 6100");
            Assert.Equal("StartStage", Scene);
            Assert.Equal(2, PhotonNetwork.playerList.Length);
        }

        [Fact]
        public void WhenTheMasterDropsTheOtherBecomesTheMasterAndPlaysOn()
        {
            using OtherStart alice = RunOfTwo();
            Hero mine = Mine, hers = Hers;

            Alice(alice, "drop", "frames 1");
            TestServer.Until(() => DisconnectTip != null && Time.timeScale == 0, "the tip");

            // The server made this start the master, and her objects were handed to it before the room's cleanup.
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Single(PhotonNetwork.playerList);
            Assert.True(hers != null && hers.photonView.isMine);
            Assert.Equal(0, Time.timeScale);
            GameObject tip = DisconnectTip;
            Assert.True(tip.transform.Find("yes_text").gameObject.activeSelf);   // the master's choice

            Run("press Return", "frames 2");   // continue without her
            Assert.True(tip == null && hers == null);
            Assert.Equal(new[] { mine }, DDSystem.Instance.heros);
            Assert.Equal(1, GameSettingMgr.singleton.player_num);
            Assert.Equal(GameType.SingelPlayer, GameSettingMgr.singleton.gameType);
            float x = mine.transform.position.x;
            Run("press RightArrow 30");
            Assert.True(mine.transform.position.x > x + 1);

            // Her start tries to rejoin the room, which stays closed while the run goes on: after 15 s, the main menu.
            Assert.Equal("MainMenu", Alice(alice, "frames 1300").Last().Substring("[scene] ".Length));
            Assert.Single(PhotonNetwork.playerList);
        }

        [Fact]
        public void OnceTheRoomIsGoneADroppedPlayerIsAloneInANewRoomOfItsName()
        {
            using (OtherStart alice = AliceStartsARoomOfTwo(null))   // new records: the run begins with the prologue
            {
                Together(alice, () => Scene == "chapter0_scene1_dukeSecretRoom" && aliceScene == Scene, "the prologue on both");
                Run("drop");   // the tip, then the offline scene, which rejoins the room by its name
                TestServer.Until(() => Scene == "OffLineScene", "the offline scene");
            }   // she quits: the room, empty, is gone

            // Joining it fails (no such room); joining or creating it makes a new room of that name, his alone.
            TestServer.Until(() => PhotonNetwork.inRoom, "in a room again");
            Run("frames 10");
            Assert.Equal("Room One", PhotonNetwork.room.Name);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Single(PhotonNetwork.playerList);
            Assert.True(PhotonNetwork.room.IsOpen);
            Assert.Equal("OffLineScene", Scene);
            UIGameRoom screen = UIMgr.Instance.gameRoomUI;
            Assert.True(screen.gameObject.activeSelf);
            Assert.Equal(new[] { "Player", "" }, screen.player_list.Take(2).Select(card => card.nick_name_text.text));
        }
    }
}
