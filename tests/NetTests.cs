/*
 * Three tests build the Steam platform's lobby controllers on one object and step a frame, then
 * drive the game's network code through them: a Photon room made via PunGameLobbyCtrl's static
 * callbacks, a DDSystem ping sent as an RPC, and DLC gating in single player.
 * BuildLobbyControllers resets the engine first, so each test starts from an empty world.
 */
using ExitGames.Client.Photon;
using Solvenex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NetTests
    {
        /// <summary>The Steam platform's lobby controllers, as the start builds them (their Awakes fill NetworkMgr).</summary>
        private static void BuildLobbyControllers()
        {
            Engine.Reset();
            var go = new GameObject("NetworkCtrl");
            go.AddComponent<DiscordController>();
            go.AddComponent<SteamGameLobbyCtrl>();
            go.AddComponent<PunGameLobbyCtrl>();
            Engine.Step(1);
        }

        [Fact]
        public void RoomCreatedAndJoinedThroughPunGameLobbyCtrl()
        {
            BuildLobbyControllers();
            bool connected = false, created = false, joined = false;
            // These callbacks are static fields, so each test sets them afresh before connecting.
            PunGameLobbyCtrl.ConnectedMaster = () => connected = true;
            PunGameLobbyCtrl.RoomCreated = () => created = true;
            PunGameLobbyCtrl.RoomJoined = () => joined = true;

            PunGameLobbyCtrl.OffLineReset();
            PunGameLobbyCtrl.ConnectToRegion(CloudRegionCode.eu);
            // Two frames let the master-server connection come back before the flag is read.
            Engine.Step(2);
            Assert.True(connected);

            // The room carries the lobby's mode property (keyed by mode_str, value 0) and room for
            // four players.
            var options = new RoomOptions { MaxPlayers = 4, CustomRoomProperties = new Hashtable { { PunGameLobbyCtrl.mode_str, 0 } } };
            PhotonNetwork.CreateRoom("room_1", options, TypedLobby.Default);
            Engine.Step(2);

            // The creator gets both callbacks: the room is made and then joined.
            Assert.True(created && joined);
            Assert.Equal("room_1", NetworkMgr.punGameLobbyCtrl.pun_room_name);
            Assert.Equal("eu", NetworkMgr.punGameLobbyCtrl.pun_region);
            // The local player's entry in the room holds the same unique id as the lobby
            // controller.
            Assert.Equal(NetworkMgr.gameLobbyCtrl.UniqueId, PunGameLobbyCtrl.GetPlayerInfo_UniqueId(PhotonNetwork.player.ID));
            Assert.Equal("room_1", DiscordRpc.CurrentPresence.partyId);
        }

        [Fact]
        public void RpcFromDDSystemReachesItsPunRpcMethod()
        {
            BuildLobbyControllers();
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            var system = new GameObject("system");
            system.AddComponent<PhotonView>().viewID = 1;
            var ddSystem = system.AddComponent<DDSystem>();
            PhotonNetwork.ConnectUsingSettings("test");
            Engine.Step(2);
            PhotonNetwork.CreateRoom("room_2", new RoomOptions { MaxPlayers = 4 }, TypedLobby.Default);
            Engine.Step(2);
            // Before any sync, the ping stored for the local player reads 4000.
            Assert.Equal(4000, ddSystem.GetPlayerPing(PhotonNetwork.player.ID));

            ddSystem.SyncPlayerPing();

            // No frame is stepped after SyncPlayerPing, so the RPC reaches its method within the
            // call and stores the current Photon ping.
            Assert.Equal(PhotonNetwork.GetPing(), ddSystem.GetPlayerPing(PhotonNetwork.player.ID));
        }

        [Fact]
        public void DlcIsNotOwnedThroughContentUnlockCtrl()
        {
            BuildLobbyControllers();
            GameSettingMgr.singleton.gameType = GameType.SingelPlayer;

            // In single player neither the lobby nor ContentUnlockCtrl unlocks DLC stages, while
            // normal stages stay open.
            Assert.False(NetworkMgr.gameLobbyCtrl.IsCanPlayDLC);
            Assert.False(ContentUnlockCtrl.Instance.IsUnlockStageLevel_InNet(StageType.DLC));
            Assert.True(ContentUnlockCtrl.Instance.IsUnlockStageLevel_InNet(StageType.Normal));
        }
    }
}
