using System.Linq;
using Solvenex;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The online jobs of two starts in one room (issue 23): this test is one client, as the start runs it;
    /// the other is a start of its own (OtherStart), both on the run's Photon server.</summary>
    public partial class JobsOnlineTests
    {
        /// <summary>The other start, Alice, from its loading screen to a room of hers (on its room screen).</summary>
        static OtherStart AliceInRoom(string room)
        {
            var alice = new OtherStart(2, "Alice");
            alice.Run(ToMainMenu);
            alice.Run(ToLobby);
            alice.Run(CreateRoomKeys(room));
            Assert.Contains("[show] UI_Root/GameRoomUI/room_name: room name : " + room.ToLower(), alice.Run("show UI_Root/GameRoomUI/room_name"));
            return alice;
        }

        static string Text(Component ui, string path) => ui.transform.Find(path).GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void ARoomOfAnotherStartIsJoinedFromTheList()
        {
            using OtherStart alice = AliceInRoom("Room One");
            UIGameLobby lobby = OpenLobby();

            // The list fetched as the lobby opened shows her room: one player of four.
            UILobbyRoomUnit row = lobby.GetComponentInChildren<UILobbyRoomUnit>();
            Assert.Equal("room one", Text(row, "name"));
            Assert.Equal("1 / 4", Text(row, "num"));

            Run("press RightArrow", "press Return", "press Return", "frames 60");   // into the list; its join prompt opens on Join

            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal("Room One", PhotonNetwork.room.Name);
            Assert.Equal(2, PhotonNetwork.playerList.Length);
            Assert.Equal("Alice", PhotonNetwork.masterClient.NickName);
            Assert.False(PhotonNetwork.isMasterClient);
            UIGameRoom screen = UIMgr.Instance.gameRoomUI;
            Assert.True(screen.gameObject.activeSelf);
            Assert.Equal(new[] { "Alice", "Player" }, screen.player_list.Take(2).Select(card => card.nick_name_text.text));
            // Her room screen shows the second player's card.
            alice.Until("text UI_Root/GameRoomUI/player_1/player", line => line == "[text] UI_Root/GameRoomUI/player_1/player = ", "a second card");
        }
    }
}
