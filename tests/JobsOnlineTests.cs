using System;
using System.IO;
using System.Linq;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The online jobs, driven from the start with its own commands.</summary>
    public partial class JobsOnlineTests : IDisposable
    {
        /// <summary>Each test has Steam lobbies of its own (shared with the other start it runs, if any).</summary>
        public JobsOnlineTests()
        {
            Environment.SetEnvironmentVariable("STEAM_LOBBY_DIR", Path.Combine(Path.GetTempPath(), "lobbies-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>Pads plugged in stay plugged in across the engine's reset: the next test finds none.</summary>
        public void Dispose()
        {
            foreach (InControl.InputDevice pad in InControl.InputManager.Devices.ToArray())
                InControl.InputManager.DetachDevice(pad);
        }

        /// <summary>A fresh start's keys from the loading screen to the main menu.</summary>
        static readonly string[] ToMainMenu = { "frames 300", "press Return", "frames 120" };

        /// <summary>The keys from the main menu to the online lobby with a record picked: start game → online co-op;
        /// the regions are pinged, the best one joined, then the first record is played.</summary>
        static readonly string[] ToLobby = { "press DownArrow", "frames 10", "press Return", "frames 30",
            "press DownArrow", "frames 10", "press DownArrow", "frames 10", "press Return", "frames 300",
            "press Return", "frames 5", "press Return", "frames 200" };

        static UIGameLobby OpenLobby(string recentPlayers = null, string save = null)
        {
            StartGame(recentPlayers, save);
            Run(ToLobby);
            return UIMgr.Instance.gameLobbyUI;
        }

        /// <summary>A fresh start up to the main menu (start/Saves/SAVE in its data folder, a last session's recent players
        /// saved, if given; on the data folder of an earlier start, if given).</summary>
        static void StartGame(string recentPlayers = null, string save = null, string dir = null)
        {
            dir ??= Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            if (save != null)
                File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", save, "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            // The world goes without OnDestroy, so the input subject would still hold the last test's menus.
            typeof(InputListeningSub).GetField("m_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // The settings too are a plain static: a new launch reads them from its own (empty) data folder.
            typeof(GameSettingMgr).GetField("m_singleton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // And the room screens of the last tests are still listening for a master switch (they stop when hidden).
            PunGameLobbyCtrl.PhotonRoomMasterSwitch = null;
            if (recentPlayers != null)
                PlayerPrefs.SetString("RecentPlayerList", recentPlayers);
            Start.Scenes.Register();
            SceneManager.LoadScene(Start.Scenes.First);
            Run(ToMainMenu);
        }

        static void Run(params string[] commands)
        {
            foreach (string command in commands)
                Start.Program.Run(command);
        }

        /// <summary>Lobby menu entry 3, the create prompt: name row, type the name, down to back (a private room: on
        /// the way, the private row ticked), right to create.</summary>
        static string[] CreateRoomKeys(string name, bool isPrivate = false) => new[] { "press DownArrow", "press DownArrow", "press DownArrow", "press Return", "frames 10", "press Return" }
            .Concat(name != null ? new[] { "type " + name } : new string[0])
            .Concat(isPrivate ? new[] { "press DownArrow", "press DownArrow", "press Return", "press DownArrow" } : new[] { "press DownArrow", "press DownArrow", "press DownArrow" })
            .Concat(new[] { "press RightArrow", "press Return", "frames 120" }).ToArray();

        static void CreateRoom(string name) => Run(CreateRoomKeys(name));

        static string Tips(UIGameLobby lobby) => lobby.transform.Find("tips/tips_text").GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void LobbyPingsTheRegionsAndJoinsTheBestOne()
        {
            UIGameLobby lobby = OpenLobby();

            Assert.Equal("GameLobby", SceneManager.GetActiveScene().name);
            Assert.False(lobby.IsPinging);
            Assert.True(lobby.IsCanInput);
            Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
            Assert.Equal(8, lobby.server_dropdown.options.Count);
            Assert.Equal(PhotonNetwork.CloudRegion.ToString(), GameDataPersistance.GetBestRegion());
        }

        [Fact]
        public void PickingTheChinaRegionReconnectsThroughItsNameServer()
        {
            UIGameLobby lobby = OpenLobby();

            Run("press Return", "frames 10", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press Return", "frames 200");

            Assert.Equal(5, lobby.server_dropdown.value);
            Assert.Equal(CloudRegionCode.cn, PhotonNetwork.CloudRegion);
            Assert.True(PunGameLobbyCtrl.IsUsingChinaServer());
            Assert.True(PhotonNetwork.insideLobby);
            Assert.Equal("cn", GameDataPersistance.GetBestRegion());
        }

        [Fact]
        public void CreatingARoomOpensTheRoomScreen()
        {
            UIGameLobby lobby = OpenLobby();

            CreateRoom("Room One");

            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal("Room One", PhotonNetwork.room.Name);
            Assert.Equal(0, PhotonNetwork.room.CustomProperties["m"]);
            Assert.True(PhotonNetwork.room.IsVisible);
            Assert.True(UIMgr.Instance.gameRoomUI.gameObject.activeSelf);
            Assert.Equal("Room Name : Room One", UIMgr.Instance.gameRoomUI.room_name_text.text);
        }

        [Fact]
        public void AnEmptyRoomNameIsRefused()
        {
            UIGameLobby lobby = OpenLobby();

            CreateRoom(null);

            Assert.False(PhotonNetwork.inRoom);
            Assert.Equal(UITextCtrl.Instance.enter_room_str[GameSettingMgr.singleton.language], Tips(lobby));
        }
    
        [Fact]
        public void QuickJoinWithNoOpenRoomCreatesOne()
        {
            OpenLobby();

            Run("press DownArrow", "press Return", "frames 120");

            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal(NetworkMgr.gameLobbyCtrl.NickName + "'s Room ", PhotonNetwork.room.Name);
            Assert.Equal(0, PhotonNetwork.room.CustomProperties["m"]);
            Assert.True(UIMgr.Instance.gameRoomUI.gameObject.activeSelf);
        }

        [Fact]
        public void JoiningAnUnknownRoomNameShowsThatThereIsNoSuchRoom()
        {
            UIGameLobby lobby = OpenLobby();

            Run("press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press Return", "frames 10",
                "press Return", "type Nowhere", "press DownArrow", "press RightArrow", "press Return", "frames 60");

            Assert.False(PhotonNetwork.inRoom);
            Assert.Equal(string.Format(UITextCtrl.Instance.without_room_str[GameSettingMgr.singleton.language], "Nowhere"), Tips(lobby));
        }

        [Fact]
        public void TheMasterStartsTheRoomAndTheRecordsAreLoaded()
        {
            OpenLobby();
            CreateRoom("Room One");
            var steam = (SteamGameLobbyCtrl)NetworkMgr.gameLobbyCtrl;
            Assert.True(steam.IsInLobby);
            Assert.Equal("Room One", Steamworks.SteamMatchmaking.GetLobbyData(steam.LobbyID, "PhotonRoomName"));
            Assert.Equal("Room One", DiscordRpc.CurrentPresence.partyId);

            Room room = PhotonNetwork.room;

            Run("press UpArrow", "press Return");
            Assert.False(room.IsOpen);
            Assert.False(room.IsVisible);

            Run("frames 400");
            Assert.Equal(0, ((GameRecordData)PhotonNetwork.player.TagObject).record_index);
            Assert.Equal("chapter0_scene1_dukeSecretRoom", SceneManager.GetActiveScene().name);
        }
    
        static string CoverTips() => UIMgr.Instance.sceneChange.transform.Find("TipsText").GetComponent<TextMeshProUGUI>().text;

        /// <summary>The friend's platform lobby the invitation names, with the room, region and version it carries.</summary>
        static CSteamID FriendLobby(string version)
        {
            CSteamID lobby = CSteamID.Nil;
            CallResult<LobbyCreated_t> created = CallResult<LobbyCreated_t>.Create((r, failed) => lobby = new CSteamID(r.m_ulSteamIDLobby));
            created.Set(SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, 4));
            Run("frames 2");
            SteamMatchmaking.SetLobbyData(lobby, "PhotonRegion", "eu");
            SteamMatchmaking.SetLobbyData(lobby, "PhotonRoomName", "Friend Room");
            SteamMatchmaking.SetLobbyData(lobby, "PhotonVersion", version);
            return lobby;
        }

        [Fact]
        public void AnInvitationToALobbyThatIsGoneSaysTheJoinFailed()
        {
            StartGame();

            // What MainMenu.Init does with "+connect_lobby <id>".
            ((SteamGameLobbyCtrl)NetworkMgr.gameLobbyCtrl).OnJoinRequestedLobby(new CSteamID(104145741382942727));
            Run("frames 10");

            Assert.Equal(UITextCtrl.Instance.join_room_failed_str[GameSettingMgr.singleton.language], CoverTips());
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AnInvitationFromAnotherVersionIsRefused()
        {
            StartGame();

            ((SteamGameLobbyCtrl)NetworkMgr.gameLobbyCtrl).OnJoinRequestedLobby(FriendLobby("0.9"));
            Run("frames 150");

            Assert.Equal("GameLobbyInvited", SceneManager.GetActiveScene().name);
            Assert.Equal(UITextCtrl.Instance.version_no_match_str[GameSettingMgr.singleton.language], CoverTips());
            Assert.False(PhotonNetwork.inRoom);
        }

        [Fact]
        public void AnInvitationOfTheSameVersionPicksARecordAndJoinsTheFriendsRoom()
        {
            StartGame();

            ((SteamGameLobbyCtrl)NetworkMgr.gameLobbyCtrl).OnJoinRequestedLobby(FriendLobby("1.0"));
            Run("frames 150", "press Return", "frames 5", "press Return", "frames 200");

            // The friend's room is on the friend's side; this server holds only this player.
            Assert.Equal("eu", PhotonNetwork.CloudRegion.ToString());
            Assert.Equal(string.Format(UITextCtrl.Instance.without_room_str[GameSettingMgr.singleton.language], "Friend Room"), CoverTips());

            // Two seconds on, the cover (down since the record was picked) takes the player back to the menu.
            Run("frames 300");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void RecentPlayersListsTheSteamPlayersAndOpensTheFriendRequest()
        {
            UIGameLobby lobby = OpenLobby("{\"RecentPlayerList\":[{\"NickName\":\"Friend\",\"UniqueId\":\"Steam_2\"},{\"NickName\":\"Old Tester\",\"UniqueId\":\"Test_host\"}]}");

            Run("press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press Return", "frames 10");
            RecentPlayerUnit[] units = lobby.GetComponentsInChildren<RecentPlayerUnit>();
            Assert.Single(units);
            Assert.Equal("Friend", units[0].name_text.text);
            // The entry that is no Steam id is dropped from the saved list.
            Assert.DoesNotContain("Test_host", GameDataPersistance.GetRecentPlayerList());

            Run("press UpArrow", "press Return");

            Assert.Equal("friendadd 2", SteamFriends.OverlayPage);
        }
    
        /// <summary>In the room: entry 1 opens the phrases; the first one is retyped, then back saves them.</summary>
        static void EditFirstPhrase(string phrase)
        {
            Run("press DownArrow", "press Return", "frames 5", "press DownArrow", "press UpArrow");
            if (phrase != null)
                Run("type " + phrase);
            Run("press Return", "press Escape", "press Return", "frames 5");
        }

        [Fact]
        public void ACustomPhraseIsSavedThroughTheWordFilter()
        {
            OpenLobby();
            CreateRoom("Room One");

            EditFirstPhrase("you idiot");

            Assert.True(GameDataPersistance.IsHadSaveDialog());
            Assert.Contains("\"you *****\"", GameDataPersistance.GetDialogList());
            Run("press Return", "frames 5");
            Assert.Equal("you *****", UIMgr.Instance.gameRoomUI.GetComponentInChildren<DialogListCtrl>().dialog_input_list[0].text);
        }

        [Fact]
        public void UnchangedPhrasesAreNotSaved()
        {
            OpenLobby();
            CreateRoom("Room One");

            EditFirstPhrase(null);

            Assert.False(GameDataPersistance.IsHadSaveDialog());
        }
    
        [Fact]
        public void ThePadsVoiceButtonTurnsTheMicOnAndOffInTheRoom()
        {
            OpenLobby();
            CreateRoom("Room One");
            Run("pad 1", "frames 2");

            // The first seat of the room's menu input is the first pad; its voice button is control 55.
            Run("pad 1 Control55", "frames 2");
            Assert.True(GameSettingMgr.singleton.isOpenMic);
            Assert.Contains("\"isOpenMic\":true", GameDataPersistance.GetGameSetting());

            Run("pad 1 Control55", "frames 2");
            Assert.False(GameSettingMgr.singleton.isOpenMic);
            Assert.Contains("\"isOpenMic\":false", GameDataPersistance.GetGameSetting());
        }

        [Fact]
        public void AConnectionLostInTheLobbySaysSoAndGoesBackToTheMainMenu()
        {
            OpenLobby();

            Run("drop", "frames 10");
            Assert.False(PhotonNetwork.connected);
            Assert.Equal(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language], CoverTips());

            Run("frames 120");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ALostConnectionInTheRoomGoesBackToTheLobbyAndReconnects()
        {
            UIGameLobby lobby = OpenLobby();
            CreateRoom("Room One");

            Run("drop", "frames 200");

            Assert.False(PhotonNetwork.inRoom);
            Assert.False(NetworkMgr.gameLobbyCtrl.IsInLobby);
            Assert.True(PhotonNetwork.insideLobby);
            Assert.True(lobby.IsCanInput);
            Assert.Equal(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language], UIMgr.Instance.gameRoomUI.transform.Find("tips_obj/tips").GetComponent<TextMeshProUGUI>().text);
        }
    }
}
