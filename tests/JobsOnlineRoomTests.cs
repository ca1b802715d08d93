using System;
using System.Collections.Generic;
using System.Linq;
using Solvenex;
using Steamworks;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The room of two, recent players and invitations: this test is one client, as
    /// the start runs it (its Steam name "Player", id 1); the other is a start of its own (OtherStart).</summary>
    public partial class JobsOnlineTests
    {
        /// <summary>Into Alice's room from the lobby's list (her room is the first row); his card is shown on hers.</summary>
        static UIGameRoom JoinAlice(OtherStart alice)
        {
            OpenLobby();
            Run("press RightArrow", "press Return", "press Return", "frames 60");
            Assert.Equal(2, PhotonNetwork.playerList.Length);
            alice.Until("show UI_Root/GameRoomUI", "/player_1/nick_name: Player");
            return UIMgr.Instance.gameRoomUI;
        }

        static string RoomTips(UIGameRoom screen) => screen.transform.Find("tips_obj/tips").GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void BothStartsShowTheSecondPlayerAndTheMasterKicksHim()
        {
            using OtherStart alice = AliceInRoom("Room One");
            UIGameRoom screen = JoinAlice(alice);   // her card of him has his name, which he set once in the room
            GameLanguage language = GameSettingMgr.singleton.language;

            // Here: her card with her name and face (her seed), and his own.
            Assert.Equal(new[] { "Alice", "Player" }, screen.player_list.Take(2).Select(card => card.nick_name_text.text));
            Assert.Equal(Math.Abs(PunGameLobbyCtrl.GetPlayerInfo_PlayerSeed(1) % 1000), screen.player_list[0].player_appearance.DNA);

            // Her keys: up twice onto the cards, right onto his, Return: the prompt names him; right to yes, Return.
            List<string> prompt = alice.Run("press UpArrow", "press UpArrow", "press RightArrow", "press Return", "show UI_Root/GameRoomUI/kick_tips");
            Assert.Contains("[show] UI_Root/GameRoomUI/kick_tips/tips_str: " + string.Format(UITextCtrl.Instance.kick_confirm_str[language], "Player"), prompt);
            alice.Run("press RightArrow", "press Return");

            TestServer.Until(() => !PhotonNetwork.inRoom, "kicked out");
            Assert.Equal(UITextCtrl.Instance.you_have_been_kick_str[language], RoomTips(screen));
            TestServer.Until(() => UIMgr.Instance.gameLobbyUI.IsCanInput, "back in the lobby");
            Assert.True(PhotonNetwork.insideLobby);
            Assert.False(NetworkMgr.gameLobbyCtrl.IsInLobby);   // out of her Steam lobby too
            alice.Until("text UI_Root/GameRoomUI/player_1/nick_name", line => line == "[text] UI_Root/GameRoomUI/player_1/nick_name = ", "his card gone");
        }

        [Fact]
        public void AKickIsRefusedToAPlayerWhoIsNotTheMaster()
        {
            using OtherStart alice = AliceInRoom("Room One");
            UIGameRoom screen = JoinAlice(alice);

            // His Up goes round his three entries and never onto the cards; a click on her card (its button's call) opens
            // no prompt.
            for (int i = 0; i < 3; i++)
            {
                Run("press UpArrow");
                Assert.DoesNotContain(screen.player_list, card => card.selected_obj.activeSelf);
            }
            screen.OnClickPlayer(0);
            Run("frames 30");

            Assert.False(screen.kick_tips.gameObject.activeSelf);
            Assert.Equal(2, PhotonNetwork.playerList.Length);
            Assert.Contains("[show] UI_Root/GameRoomUI/player_0/nick_name: Alice", alice.Run("frames 10", "show UI_Root/GameRoomUI"));
        }

        [Fact]
        public void AfterAStartTogetherEachListsTheOtherAmongTheRecentPlayers()
        {
            string hers, mine;
            using (OtherStart alice = AliceInRoom("Room One"))
            {
                JoinAlice(alice);
                alice.Run("press UpArrow", "press Return");   // her menu is on invite since his join: up to start
                // Each saves the other as the run starts.
                TestServer.Until(() => PlayerPrefs.GetString("RecentPlayerList", "").Contains("Steam_2"), "the list saved here");
                alice.Until("prefs RecentPlayerList", "\"UniqueId\":\"Steam_1\"");
                hers = alice.DataDir;
            }
            mine = Environment.GetEnvironmentVariable("GAME_DATA_DIR");

            // Another day, each start's lobby lists the other (entry 6).
            string[] recentPlayers = { "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press Return", "frames 10" };
            using OtherStart again = new OtherStart(2, "Alice", settings: new Dictionary<string, string> { ["GAME_DATA_DIR"] = hers });
            again.Run(ToMainMenu);
            again.Run(ToLobby);
            Assert.Contains(again.Run(recentPlayers.Append("show UI_Root/Menu_Canvas/GameLobbyUI/RecentPlayer").ToArray()), line => line.EndsWith("/name: Player"));

            StartGame(dir: mine);
            Run(ToLobby);
            Run(recentPlayers);
            Assert.Equal(new[] { "Alice" }, UIMgr.Instance.gameLobbyUI.GetComponentsInChildren<RecentPlayerUnit>().Select(unit => unit.name_text.text));
        }

        /// <summary>Bob's start launched with "+connect_lobby" and the Steam lobby of this client's room, on his version.</summary>
        static OtherStart InvitedBob(string version = null)
        {
            OpenLobby();
            CreateRoom("Room One");
            var steam = (SteamGameLobbyCtrl)NetworkMgr.gameLobbyCtrl;
            Assert.True(steam.IsInLobby);
            var settings = new Dictionary<string, string>();
            if (version != null) settings["PUN_VERSION"] = version;
            return new OtherStart(3, "Bob", new[] { "+connect_lobby", steam.LobbyID.m_SteamID.ToString() }, settings);
        }

        [Fact]
        public void AStartLaunchedWithTheLobbyOfARoomPicksARecordAndJoinsThatRoom()
        {
            using OtherStart bob = InvitedBob();

            // His main menu takes the invitation: the invited lobby reads her lobby's room, region and version, and
            // shows the record slots; he picks the first.
            bob.Run("frames 300", "frames 150", "press Return", "frames 5", "press Return", "frames 200");

            UIGameRoom screen = UIMgr.Instance.gameRoomUI;
            TestServer.Until(() => screen.player_list[1].nick_name_text.text == "Bob", "his card");
            Assert.Equal(2, PhotonNetwork.playerList.Length);
            TestServer.Until(() => SteamMatchmaking.GetNumLobbyMembers(((SteamGameLobbyCtrl)NetworkMgr.gameLobbyCtrl).LobbyID) == 2, "her Steam lobby joined");
            List<string> his = bob.Run("show UI_Root/GameRoomUI");
            Assert.Contains("[show] UI_Root/GameRoomUI/room_name: Room Name : Room One", his);
            Assert.Contains("[show] UI_Root/GameRoomUI/player_0/nick_name: Player", his);
            Assert.Contains("[show] UI_Root/GameRoomUI/player_1/nick_name: Bob", his);
        }

        [Fact]
        public void AnInvitationFromAStartOfAnotherVersionIsRefused()
        {
            using OtherStart bob = InvitedBob("0.9");

            List<string> shown = bob.Run("frames 300", "show UI_Root/Forward_Canvas/SceneChangeAnim");
            Assert.Contains("[scene] GameLobbyInvited", shown);
            Assert.Contains("[show] UI_Root/Forward_Canvas/SceneChangeAnim/TipsText: " + UITextCtrl.Instance.version_no_match_str[GameSettingMgr.singleton.language], shown);
            Assert.Equal("[scene] MainMenu", bob.Run("frames 200").Last());

            Run("frames 10");
            Assert.Single(PhotonNetwork.playerList);
            Assert.Equal(1, SteamMatchmaking.GetNumLobbyMembers(((SteamGameLobbyCtrl)NetworkMgr.gameLobbyCtrl).LobbyID));
        }
    }
}
