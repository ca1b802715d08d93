using System.Linq;
using Solvenex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A lost connection in the online run of two: this test is one client, Alice's start
    /// (the room's master) the other; the two step in turns.</summary>
    public partial class JobsOnlineTests
    {
        static GameObject DisconnectTip => GameObject.Find("UI_Root/Menu_Canvas/TipBox_Disconnect");

        /// <summary>Both starts run in turn, the room's master eight frames (more than one of the 0.1 s polls) to the
        /// other's two, until the condition holds here. A scene loads at once here: so that the master, as on real
        /// machines, has loaded a scene before the other's first messages for it come (his RPCs to her, his hero, her
        /// DestroyAll before it), she gets the frames his load would take.</summary>
        static void MasterAhead(OtherStart alice, System.Func<bool> done, string what)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 60, "timed out waiting for " + what + " (here " + Scene + ", master " + PhotonNetwork.isMasterClient + ", players " + PhotonNetwork.playerList.Length + "; Alice " + aliceScene + "):\n"
                    + string.Join("\n", alice.Log.Where(line => !line.StartsWith("[scene] ") && !line.StartsWith("> ")).TakeLast(30)));
                bool master = PhotonNetwork.isMasterClient;
                Run(master ? "frames 8" : "frames 2");
                Alice(alice, master ? "frames 2" : "frames 8");
            }
        }

        /// <summary>In the run of two, this start drops: it goes offline and rejoins the room by its name, which stays
        /// closed while her run goes on; on her tip Alice returns to the room, which opens again, this start gets in,
        /// and she continues the run: both load the reconnect scene.</summary>
        static void DropRejoinAndContinue(OtherStart alice)
        {
            Run("drop");
            TestServer.Until(() => Scene == "OffLineScene", "the offline scene");
            Assert.False(PhotonNetwork.inRoom);

            // Her tip: she chooses (continue, or all back to the room); time stands still meanwhile.
            alice.Until("show UI_Root/Menu_Canvas/TipBox_Disconnect", "/tips_str: " + UITextCtrl.Instance.disconnected_host_str[GameLanguage.English]);
            Assert.Contains("[show] UI_Root/Menu_Canvas/TipBox_Disconnect/yes_text/Text: Return", Alice(alice, "show UI_Root/Menu_Canvas/TipBox_Disconnect"));
            Alice(alice, "press RightArrow", "press Return");   // Return

            Together(alice, () => PhotonNetwork.inRoom && PhotonNetwork.playerList.Length == 2, "back in her room");
            Assert.Equal("Room One", PhotonNetwork.room.Name);
            Assert.Equal(new[] { "Alice", "Player" }, UIMgr.Instance.gameRoomUI.player_list.Take(2).Select(card => card.nick_name_text.text));
            // His player properties, set as he joined, reach her in real time; each sets her menu back (ChangeLanguage),
            // and his frame rate picks the next master: she starts once they are in.
            System.Threading.Thread.Sleep(200);
            Assert.Contains("[show] UI_Root/GameRoomUI/start: " + UITextCtrl.Instance.continues_str[GameLanguage.English], Alice(alice, "frames 5", "show UI_Root/GameRoomUI/start"));
            Alice(alice, "press UpArrow", "press Return");
            MasterAhead(alice, () => Scene == "ReconnectScene" && aliceScene == "ReconnectScene", "the reconnect scene on both");
        }

        [Fact]
        public void ADroppedPlayerRejoinsTheRoomAndTheRunWhenTheMasterReturnsToTheRoom()
        {
            using OtherStart alice = RunOfTwo();

            DropRejoinAndContinue(alice);

            // A run dropped in the start stage is taken up again at the genius trees, and on into the start stage.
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
        public void ADropInALevelStageTakesTheRunUpAgainInThatStage()
        {
            using OtherStart alice = RunOfTwo();
            // Alice takes up the start stage's broad sword and carries it on.
            AliceWalksTo(alice, GameObject.Find("Broad_Sword").transform.position);
            Alice(alice, "press Return");
            Together(alice, () => Hers.Weapon?.itemName == "Broad_Sword", "her broad sword");
            BothWalkIntoTheHall(alice);

            DropRejoinAndContinue(alice);

            // The room's start made this start the master (its frame rate, measured in the stage, is the better), so
            // the run is taken up from what it saved as it dropped: both heroes made again, with their weapon (hers
            // the broad sword) and armour, and the stage loaded again on both.
            Assert.True(PhotonNetwork.isMasterClient);
            Together(alice, () => Scene == "level1_hall_1" && aliceScene == "level1_hall_1" && DDSystem.Instance.heros.Count == 2
                && DDSystem.Instance.inputCtrl.inputLayer == InputController.InputLayer.GAME, "the stage again on both");
            Assert.All(DDSystem.Instance.heros, hero => Assert.True(hero.Weapon != null && hero.Armor != null && hero.IsAlive));
            Assert.Equal("Broad_Sword", Hers.Weapon.itemName);
            Assert.Equal(2, Alice(alice, "heroes").Count(line => line.StartsWith("[hero] ")));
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
