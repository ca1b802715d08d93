using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Solvenex;
using Steamworks;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The online jobs of two starts in one room: this test is one client, as the start runs it;
    /// the other is a start of its own (OtherStart), both on the run's Photon server and the test's Steam lobbies.</summary>
    public partial class JobsOnlineTests
    {
        /// <summary>The other start, Alice (Steam user 2), from its loading screen to the online lobby.</summary>
        static OtherStart AliceInLobby()
        {
            var alice = new OtherStart(2, "Alice");
            alice.Run(ToMainMenu);
            alice.Run(ToLobby);
            return alice;
        }

        /// <summary>Alice in a room she made, on its room screen.</summary>
        static OtherStart AliceInRoom(string room, bool isPrivate = false)
        {
            OtherStart alice = AliceInLobby();
            alice.Run(CreateRoomKeys(room, isPrivate));
            Assert.Contains("[show] UI_Root/GameRoomUI/room_name: Room Name : " + room, alice.Run("show UI_Root/GameRoomUI/room_name"));
            return alice;
        }

        static string Text(Component ui, string path) => ui.transform.Find(path).GetComponent<TextMeshProUGUI>().text;

        /// <summary>The room list's first row, as the lobby last filled it.</summary>
        static string FirstListedRoom(UIGameLobby lobby) => Text(lobby.GetComponentInChildren<UILobbyRoomUnit>(), "name");

        [Fact]
        public void ARoomOfAnotherStartIsJoinedFromTheList()
        {
            using OtherStart alice = AliceInRoom("Room One");
            UIGameLobby lobby = OpenLobby();

            // The list fetched as the lobby opened shows her room: one player of four.
            Assert.Equal("Room One", FirstListedRoom(lobby));
            Assert.Equal("1 / 4", Text(lobby.GetComponentInChildren<UILobbyRoomUnit>(), "num"));

            Run("press RightArrow", "press Return", "press Return", "frames 60");   // into the list; its join prompt opens on Join

            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal("Room One", PhotonNetwork.room.Name);
            Assert.Equal(2, PhotonNetwork.playerList.Length);
            Assert.Equal("Alice", PhotonNetwork.masterClient.NickName);
            Assert.False(PhotonNetwork.isMasterClient);
            UIGameRoom screen = UIMgr.Instance.gameRoomUI;
            Assert.True(screen.gameObject.activeSelf);
            Assert.Equal(new[] { "Alice", "Player" }, screen.player_list.Take(2).Select(card => card.nick_name_text.text));
            // Her Steam lobby, named in the room, is joined too: both starts see it.
            var steam = (SteamGameLobbyCtrl)NetworkMgr.gameLobbyCtrl;
            TestServer.Until(() => steam.IsInLobby, "the platform lobby joined");
            Assert.Equal(2u, SteamMatchmaking.GetLobbyOwner(steam.LobbyID).GetAccountID().m_AccountID);
            Assert.Equal(2, SteamMatchmaking.GetNumLobbyMembers(steam.LobbyID));
            // Her room screen shows the second player's card.
            AliceSeesTheSecondPlayer(alice);

            // Her face, rerolled (Tab), comes here by the room's RPC: her card takes the new one.
            int seed = PunGameLobbyCtrl.GetPlayerInfo_PlayerSeed(1);
            alice.Run("press Tab");
            TestServer.Until(() => PunGameLobbyCtrl.GetPlayerInfo_PlayerSeed(1) != seed
                && screen.player_list[0].player_appearance.DNA == Math.Abs(PunGameLobbyCtrl.GetPlayerInfo_PlayerSeed(1) % 1000), "her new face");
        }

        /// <summary>Alice's room screen shows a second player's card (her menu goes back to invite then).</summary>
        static void AliceSeesTheSecondPlayer(OtherStart alice) =>
            alice.Until("text UI_Root/GameRoomUI/player_1/player", line => line == "[text] UI_Root/GameRoomUI/player_1/player = ", "a second card");

        [Fact]
        public void WhenTheMasterLeavesTheNextPlayerBecomesTheMaster()
        {
            using OtherStart alice = AliceInRoom("Room One");
            OpenLobby();
            Run("press RightArrow", "press Return", "press Return", "frames 60");
            AliceSeesTheSecondPlayer(alice);
            PhotonPlayer switchedTo = null;
            Action<PhotonPlayer> heard = player => switchedTo = player;
            PunGameLobbyCtrl.PhotonRoomMasterSwitch += heard;
            try
            {
                alice.Run("press DownArrow", "press DownArrow", "press Return", "frames 120");   // her room screen's menu (on invite) down to leave

                TestServer.Until(() => switchedTo != null, "the master switched");
                Assert.Same(PhotonNetwork.player, switchedTo);
                Assert.True(PhotonNetwork.isMasterClient);
                Assert.Single(PhotonNetwork.playerList);
                Assert.False(UIMgr.Instance.gameRoomUI.player_list[1].IsHadPlayer());
                // The room goes on: Alice, back in the lobby, finds it in the list.
                Assert.Contains(alice.Run("show UI_Root"), line => line.EndsWith("/room_0/name: Room One"));
            }
            finally
            {
                PunGameLobbyCtrl.PhotonRoomMasterSwitch -= heard;
            }
        }

        /// <summary>Alice's lobby menu from the join entry (4): its prompt, the name typed, Join; what her lobby shows.</summary>
        static string[] JoinByNameKeys(string room) => new[] { "press Return", "frames 10", "press Return", "type " + room, "press DownArrow", "press RightArrow", "press Return", "frames 60", "show UI_Root" };

        [Fact]
        public void AFullOrClosedRoomIsNotListedAndRefusesTheJoin()
        {
            using OtherStart alice = AliceInLobby();
            OpenLobby();
            CreateRoom("Room One");
            Room room = PhotonNetwork.room;
            GameLanguage language = GameSettingMgr.singleton.language;

            room.MaxPlayers = 1;   // full with this player alone (on the server by the next frame)
            Run("frames 1");
            alice.Run("press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow");
            Assert.Contains(alice.Run(JoinByNameKeys("Room One")), line => line.EndsWith("/tips/tips_text: " + UITextCtrl.Instance.room_member_full_str[language]));

            room.MaxPlayers = 4;
            room.IsOpen = false;   // closed, as the master closes it when the run starts
            Run("frames 1");
            alice.Run("frames 200");   // the tip goes
            Assert.Contains(alice.Run(JoinByNameKeys("Room One")), line => line.EndsWith("/tips/tips_text: " + UITextCtrl.Instance.join_room_failed_str[language]));

            // Neither was listed: her list, refreshed, shows no room.
            List<string> shown = alice.Run("frames 200", "press DownArrow", "press Return", "frames 30", "show UI_Root");
            Assert.Contains(shown, line => line.EndsWith("/tips/tips_text: " + UITextCtrl.Instance.loading_room_list_str[language]));
            Assert.DoesNotContain(shown, line => line.Contains("/room_0/name:"));
            Assert.Single(PhotonNetwork.playerList);
        }

        [Fact]
        public void APrivateRoomIsNotListedButIsJoinedByName()
        {
            using OtherStart alice = AliceInRoom("Hidden", isPrivate: true);
            UIGameLobby lobby = OpenLobby();

            Assert.Empty(PhotonNetwork.GetRoomList());
            Assert.Equal("", FirstListedRoom(lobby));

            Run("press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press Return", "frames 10",
                "press Return", "type Hidden", "press DownArrow", "press RightArrow", "press Return", "frames 60");

            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal("Hidden", PhotonNetwork.room.Name);
            Assert.False(PhotonNetwork.room.IsVisible);
            Assert.Equal(2, PhotonNetwork.playerList.Length);
        }

        [Fact]
        public void WithNoServerToReachTheLobbySaysSoAndGoesBackToTheMainMenu()
        {
            string server = Environment.GetEnvironmentVariable("PHOTON_SERVER");
            var nobody = new TcpListener(IPAddress.Loopback, 0);   // a port that nothing listens on
            nobody.Start();
            Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + ((IPEndPoint)nobody.LocalEndpoint).Port);
            nobody.Stop();
            try
            {
                StartGame();
                Run(ToLobby.Take(9).ToArray());   // online co-op: the lobby connects to ping the regions
                Run("frames 60");

                Assert.False(PhotonNetwork.connected);
                Assert.Equal(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language], CoverTips());
                Run("frames 60");
                Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHOTON_SERVER", server);
            }
        }
    }
}
