/*
 * Relays Photon PUN callbacks to static Action events that other code subscribes to, and stores
 * room and per-player data in Photon custom property tables. Most callbacks return early in
 * offline mode, and several act differently depending on the name of the active scene. Static
 * flags carry connection state between calls: StopPhoton, LeaveRoom and DisconnectFromNameServer
 * turn off automatic retries, OffLineReset turns them back on, and OnDisconnectedFromPhoton checks
 * isSelfStopPhoton to tell a requested stop from a lost connection. When a first connection fails,
 * a coroutine waits for the disconnect and then retries while switching name servers. Avatar
 * images are split into 9216-byte chunks, each stored as its own player property and joined again
 * by the reader.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
using MiniJSON;

namespace Solvenex
{
	public partial class PunGameLobbyCtrl : Photon.PunBehaviour
	{
        /// <summary>
        /// When false, OnFailedToConnectToPhoton skips the retry coroutine. Only OffLineReset sets
        /// it back to true; the connect, stop, leave and name-server-disconnect methods all clear
        /// it.
        /// </summary>
        private static bool isNeedReconnect = true;
        public enum GameRoomCommon
        {
            EnterLobby,
            CreateRoom,
            JoinRoom,
            OfflineJoinRoom,
        }

        #region VARIABLES
        /// <summary>
        /// Counts failed first-connection attempts. It goes up in OnFailedToConnectToPhoton before
        /// the retry coroutine reads it, and goes back to 0 on any successful connect or on
        /// OffLineReset.
        /// </summary>
        static int connect_times = 0;

        /// <summary>
        /// The disconnect prompt made by OtherDisConnected. It is kept so that a second disconnect
        /// refreshes the existing box instead of creating another one.
        /// </summary>
        GameObject disConnectedChoiceObj;
        /// <summary>
        /// These events are raised through the null-checked Invoke helpers, so an event with no
        /// subscriber is skipped quietly.
        /// </summary>
        public static Action ConnectedMaster;
        public static Action ConnectedPhoton;
        public static Action<DisconnectCause> ConnectedMasterFailed;
        public static Action RoomCreated;
        public static Action<object[]> RoomCreatedFailed;
        public static Action RoomJoined;
        public static Action<object[]> RoomJoinedFailed;
        public static Action DisconnectedFromPhoton;
		public static Action<PhotonPlayer> OthersDisconnectedFromPhotonOrLeaveRoom;
        public static Action<PhotonPlayer> OthersDisconnectedFromPhoton;
        public static Action PhotonStopCallBack;
        public static Action<PhotonPlayer> PhotonRoomMerberEnterOrLeave;
        public static Action<PhotonPlayer> PhotonRoomMasterSwitch;
        public static Action PhotonRoomListUpdate;
		public static Action<ExitGames.Client.Photon.Hashtable> PhotonRoomCustomRoomPropertiesChanged;
		public static Action<object[]> RandomJoinRoomFailed;
        public static Action DisconnectReturnRoom;
        public static Action MaxCCUReached;

        /// <summary>
        /// Set before a requested disconnect so that OnDisconnectedFromPhoton neither raises
        /// DisconnectedFromPhoton nor ends the game. That handler reads the flag once and clears
        /// it. OnJoinedRoom also clears it.
        /// </summary>
        static bool isSelfStopPhoton = false;
        /// <summary>
        /// Set by OnDisconnectedFromPhoton and polled by the retry coroutine, which waits on it for
        /// up to 5 seconds. StopPhoton sets it directly when there is no connection to drop, since
        /// no disconnect callback will arrive in that case.
        /// </summary>
        [NonSerialized]
        public static bool isDisConnectFromPhoton;
        /// <summary>
        /// Once any connect callback sets this, later connection failures are not retried until
        /// OffLineReset clears it.
        /// </summary>
        static bool isConnectSucceed = false;

		/// <summary>
		/// While true, connection failures go straight to ConnectedMasterFailed and skip the retry
		/// logic. StopPhoton clears it.
		/// </summary>
		[NonSerialized]
		public static bool isForPing;
		[NonSerialized]
		public bool pun_room_is_private;
        public bool canPlay_dlc { get; private set; }

        [NonSerialized]
		public string pun_room_name = String.Empty;
		[NonSerialized]
		public int pun_room_mode;
		[NonSerialized]
		public string pun_region = String.Empty;
		[NonSerialized]
		public string pun_version = String.Empty;

		[NonSerialized]
		public string server_ip;
        public static CloudRegionCode bestRegion;

        /// <summary>
        /// Chunk size in bytes for splitting avatar image data across player properties. The writer
        /// and the reader must use the same value, or chunk offsets will not line up.
        /// </summary>
        static int avatar_data_size = 9216;
        /// <summary>
        /// These keys are shared between the setters and getters below, and by every client reading
        /// the same tables, so a renamed key stops clients on the old name from finding the value.
        /// </summary>
        public const string server_ping_str = "s_p";
		public const string mode_str = "m";
		public const string lobby_id_str = "lobby_id";
        public const string unique_id_str = "u_id";
        public const string roomMaster_id_str = "rm_id";
        public const string roomCreator_id_str = "rc_id";
        public const string dlc_str = "dlc";
        public const string avatar_data_str = "avatar_data_";
        public const string avatar_width_str = "avatar_width";
        public const string avatar_height_str = "avatar_height";
        public const string avatar_packet_num_str = "avatar_packet_num";
        public const string avatar_data_size_str = "avatar_data_size";
        public const string player_seed_str = "p_seed";
        public const string player_level_str = "p_level";
        public const string player_round_str = "p_round";
        public const string player_fps_str = "p_fps";
        #endregion

        [NonSerialized]
        public GameType gameType;
        [NonSerialized]
        public static bool isOtherExitGame=false;
        [NonSerialized]
        public GameRoomCommon gameRoomCommon;
        #region UNITY_FUNCTIONS

        /// <summary>
        /// Caches the components that receive PUN's callback messages, so callbacks can reach this
        /// PunBehaviour-derived object.
        /// </summary>
        void Start()
		{
			PhotonNetwork.CacheSendMonoMessageTargets(typeof(Photon.PunBehaviour));
		}
        public override void OnPhotonMaxCccuReached ()
        {
            base.OnPhotonMaxCccuReached ();
            Invoke (MaxCCUReached);
        }
        /// <summary>
        /// Forwards master-client changes to PhotonRoomMasterSwitch, but only when online.
        /// </summary>
        public override void OnMasterClientSwitched (PhotonPlayer newMasterClient)
		{
            UnityEngine.Debug.LogWarning ("OnMasterClientSwitched "+ PhotonNetwork.offlineMode);
            base.OnMasterClientSwitched (newMasterClient);

            if (PhotonNetwork.offlineMode) {
                return;
            }
            Invoke (PhotonRoomMasterSwitch, newMasterClient);
        }

        /// <summary>
        /// Runs before PUN destroys a leaving player's networked objects. In gameplay scenes, each
        /// view that player owned is given to the master client so the object stays alive. In the
        /// menu and lobby scenes nothing is transferred.
        /// </summary>
        public override void OnPhotonPlayerDisconnectedBeforeDestroy(PhotonPlayer otherPlayer)
        {
            UnityEngine.Debug.LogWarning("OnPhotonPlayerDisconnectedBeforeDestroy " + PhotonNetwork.offlineMode);
            if (PhotonNetwork.offlineMode)
            {
                return;
            }
            base.OnPhotonPlayerDisconnectedBeforeDestroy(otherPlayer);

            string scene = SceneManager.GetActiveScene().name;

            if (scene.Equals("MainMenu"))
            {
                return;
            }

            if (scene.Equals("GameLobby") || scene.Equals("OffLineScene") || scene.Equals("GameLobbyInvited"))
            {
                return;
            }

            // Matches by reference on the owner, so only views whose owner is exactly the leaving
            // PhotonPlayer instance are moved, and both ownership and creatorship go to the master
            // client.
            foreach (PhotonView photon_view in PhotonNetwork.networkingPeer.photonViewList.Values)
            {
                if (ReferenceEquals(photon_view.owner, otherPlayer))
                {
                    photon_view.TransferOwnership(PhotonNetwork.masterClient);
                    photon_view.TransferCreatorship(PhotonNetwork.masterClient);
                }
            }
        }

        /// <summary>
        /// This callback and OnConnectedToMaster both reset the failure count and mark a success,
        /// so from then on failures are no longer retried.
        /// </summary>
        public override void OnConnectedToPhoton()
        {
            base.OnConnectedToPhoton();
            UnityEngine.Debug.LogWarning("OnConnectedToPhoton");

            if (PhotonNetwork.offlineMode)
            {
                return;
            }
            Invoke(ConnectedPhoton);
            connect_times = 0;
            isConnectSucceed = true;
        }
        public override void OnConnectedToMaster()
		{
            base.OnConnectedToMaster();
            UnityEngine.Debug.LogWarning("OnConnectedToMaster");

            if (PhotonNetwork.offlineMode)
            {
                return;
            }
            Invoke(ConnectedMaster);
            connect_times = 0;
            isConnectSucceed = true;
        }
		/// <summary>
		/// Handles a failed connect attempt. A ping connection reports the failure at once. After
		/// an earlier success, or when retries are disabled, it does nothing. Otherwise it counts
		/// the attempt and starts the retry coroutine.
		/// </summary>
		public override void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
            base.OnFailedToConnectToPhoton(cause);

            if (PhotonNetwork.offlineMode)
            {
                return;
            }
            UnityEngine.Debug.LogWarning ("OnFailedToConnectToPhoton " + cause);
            if (isForPing) {
				Invoke (ConnectedMasterFailed, cause);
                return;
			}

            if (isConnectSucceed)
            {
                return;
            }

            if (!isNeedReconnect)
            {
                return;
            }
            // The count is raised before the coroutine starts, so the first failure is handled
            // with connect_times equal to 1.
            connect_times++;
            StartCoroutine(FailConnecteToPhotonWaitDisConnectFromPhoton(cause));
        }

        /// <summary>
        /// Waits until OnDisconnectedFromPhoton reports the drop, or 5 seconds at most, and then
        /// picks a strategy from connect_times. Attempts 1 and 2 choose the name server from the IP
        /// country, or the China host when gameLobbyCtrl is not initialized. Attempt 3 forces the
        /// abroad host with no region override. Attempt 4 and later raise ConnectedMasterFailed and
        /// stop retrying.
        /// </summary>
        IEnumerator FailConnecteToPhotonWaitDisConnectFromPhoton(DisconnectCause cause)
        {
            UnityEngine.Debug.LogWarning("FailConnecteToPhotonWaitDisConnectFromPhoton");
            float timer = 0;
            // The timer adds up frame deltaTime, so the wait ends after about 5 seconds of game
            // time even if no disconnect is reported.
            while (!isDisConnectFromPhoton)
            {
                timer += Time.deltaTime;
                if (timer>5.0f)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }

            // Clearing isDisConnectFromPhoton before reconnecting makes the next failure wait for
            // a fresh disconnect instead of seeing the old one.
            if (connect_times<=2)
            {
                isDisConnectFromPhoton = false;
                if (NetworkMgr.gameLobbyCtrl.Initialized)
                {
                    // An IP country of CN selects the China name server. The cached best region is
                    // cleared whenever it points to the other side, so PUN picks a region again
                    // instead of reusing one on the wrong server.
                    string ipCountry = NetworkMgr.gameLobbyCtrl.GetIPCountry();
                    if (ipCountry == "CN")
                    {
                        SetNameServerHost(true);
                        if (PhotonHandler.BestRegionCodeInPreferences != CloudRegionCode.cn)
                        {
                            PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.none);
                        }
                    }
                    else
                    {
                        SetNameServerHost(false);
                        if (PhotonHandler.BestRegionCodeInPreferences == CloudRegionCode.cn)
                        {
                            PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.none);
                        }
                    }

                    // A fresh ConnectUsingSettings is used when fully disconnected; otherwise
                    // Reconnect is used.
                    if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
                    {
                        PhotonNetwork.ConnectUsingSettings(GameSettingMgr.singleton.pun_version);
                    }
                    else
                    {
                        PhotonNetwork.Reconnect();
                    }
                }
                else
                {
                    SetNameServerHost(true);
                    if (PhotonHandler.BestRegionCodeInPreferences != CloudRegionCode.cn)
                    {
                        PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.none);
                    }

                    if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
                    {
                        PhotonNetwork.ConnectUsingSettings(GameSettingMgr.singleton.pun_version);
                    }
                    else
                    {
                        PhotonNetwork.Reconnect();
                    }
                }
            }
            else if (connect_times==3)
            {
                // Third attempt: always the abroad host with the best-region override removed,
                // whatever the IP country says.
                isDisConnectFromPhoton = false;
                SetNameServerHost(false);
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.none);
                if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
                {
                    PhotonNetwork.ConnectUsingSettings(GameSettingMgr.singleton.pun_version);
                }
                else
                {
                    PhotonNetwork.Reconnect();
                }
            }
            else
            {
                // Fourth failure and later: no more retries; subscribers get the last cause.
                Invoke(ConnectedMasterFailed, cause);
            }
        }

		public override void OnCreatedRoom()
		{
            base.OnCreatedRoom();

            if (PhotonNetwork.offlineMode)
            {
                return;
            }
            Invoke(RoomCreated);
        }

        public override void OnLeftRoom()
        {
            base.OnLeftRoom();

            if (PhotonNetwork.offlineMode)
            {
                return;
            }
        }

        public override void OnLeftLobby()
        {
            base.OnLeftLobby();

            if (PhotonNetwork.offlineMode)
            {
                return;
            }

            UnityEngine.Debug.LogWarning("OnLeftLobby");
        }

        public override void OnJoinedLobby()
        {
            base.OnJoinedLobby();

            if (PhotonNetwork.offlineMode)
            {
                return;
            }

            UnityEngine.Debug.LogWarning("OnJoinedLobby");
        }

        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
		{
            base.OnPhotonCreateRoomFailed(codeAndMsg);

            if (PhotonNetwork.offlineMode)
            {
                return;
            }
            UnityEngine.Debug.LogWarning ("OnPhotonCreateRoomFailed");
			Invoke (RoomCreatedFailed, codeAndMsg);
		}

		/// <summary>
		/// Records the joined room's name, visibility, version and region in this instance and
		/// chooses the game mode from the room's mode property. It then sets up the player data and
		/// the DiscordController party and join secret, and raises RoomJoined last, so subscribers
		/// see the fields already filled.
		/// </summary>
		public override void OnJoinedRoom()
		{
			
            base.OnJoinedRoom();

            if (PhotonNetwork.offlineMode)
            {
                return;
            }
            isSelfStopPhoton = false;

            // A room hidden from the lobby listing is treated as private.
            pun_room_is_private = !PhotonNetwork.room.IsVisible;
            pun_version = GameSettingMgr.singleton.pun_version;
            pun_room_name = PhotonNetwork.room.Name;
            UnityEngine.Debug.LogWarning("OnJoinedRoom " + pun_room_name);
            pun_region = PhotonNetwork.CloudRegion.ToString ();
			
			// Mode 0 maps to PVE and every other value to PVP_Butcher. A missing mode property
			// converts from null to 0 and so also gives PVE.
			pun_room_mode = Convert.ToInt32 (PhotonNetwork.room.CustomProperties [mode_str]);
			if (pun_room_mode==0)
			{
				GameSettingMgr.singleton.gameMode = GameMode.PVE;
			}
			else
			{
				GameSettingMgr.singleton.gameMode = GameMode.PVP_Butcher;
			}
            UnityEngine.Debug.LogWarning("OnJoinedRoom " + GameSettingMgr.singleton.gameMode);

            NetworkMgr.gameLobbyCtrl.InitPlayerData ();


            // discord 房間邀請
            DiscordController.Instance.UpdatePartyInfo(pun_room_name, PhotonNetwork.room.PlayerCount, PhotonNetwork.room.MaxPlayers);
            // The join secret is a JSON object with the room name, cloud region and version. With
            // these, an invited client has what it needs to find the same room.
            var joinSecretDic = new Dictionary<string, string>()
            {
                {"pun_room_name",  PhotonNetwork.room.Name},
                {"pun_region",  PhotonNetwork.networkingPeer.CloudRegion.ToString()},
                {"pun_version",  GameSettingMgr.singleton.pun_version},
            };
            string joinSecret = Json.Serialize(joinSecretDic);
            DiscordController.Instance.SetJoinSecret(joinSecret);

            Invoke (RoomJoined);
		}

		public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
		{
			
            base.OnPhotonJoinRoomFailed(codeAndMsg);

            if (PhotonNetwork.offlineMode)
            {
                return;
            }

            UnityEngine.Debug.LogWarning ("OnPhotonJoinRoomFailed");
			Invoke (RoomJoinedFailed, codeAndMsg);
		}

        /// <summary>
        /// Logs resend and CRC-loss counters for diagnosis. Only a ping connection gets the failure
        /// reported as ConnectedMasterFailed here; otherwise the handler only logs.
        /// </summary>
        public override void OnConnectionFail(DisconnectCause cause)
        {
            base.OnConnectionFail(cause);

            if (PhotonNetwork.offlineMode)
            {
                return;
            }
            UnityEngine.Debug.LogWarning ("OnConnectionFail " + cause+ " "+ PhotonNetwork.MaxResendsBeforeDisconnect+ " "+ PhotonNetwork.PacketLossByCrcCheck+" "+PhotonNetwork.ResentReliableCommands);

			if (isForPing) {
				Invoke (ConnectedMasterFailed, cause);
                return;
			}
        }

        /// <summary>
        /// Handles every drop of the Photon connection. A requested stop only clears
        /// isSelfStopPhoton. An unexpected drop in a gameplay scene saves offline data, ends the
        /// game, shows the connection error and moves to the offline scene. DisconnectedFromPhoton
        /// is raised in every scene except the main menu.
        /// </summary>
        public override void OnDisconnectedFromPhoton()
		{
            base.OnDisconnectedFromPhoton();

            if (PhotonNetwork.offlineMode)
            {
                return;
            }

            UnityEngine.Debug.LogWarning ("OnDisconnectedFromPhoton , isConnectSucceed ： "+isConnectSucceed+" ， isNeedReconnect ：  "+ isNeedReconnect + " ， isSelfStopPhoton ： "+ isSelfStopPhoton);
            // Set before anything else so the retry coroutine, which polls this flag, sees the
            // drop even if this handler returns early.
            isDisConnectFromPhoton = true;

            // LeaveRoom also sets isSelfStopPhoton, so the first disconnect after leaving a room
            // raises no event unless OnJoinedRoom cleared the flag in between.
            if (!isSelfStopPhoton) {
				string scene = SceneManager.GetActiveScene ().name;
				if (scene.Equals ("MainMenu")) {
					return;
				}
				// Lobby and offline scenes skip the game teardown but still get the event below.
				if (!scene.Equals ("GameLobby") && !scene.Equals ("OffLineScene")) {
					if (scene.Equals ("ReconnectScene")) {

						ReconnectCtrl reconnectCtrl = GameObject.Find ("ReconnectCtrl").GetComponent<ReconnectCtrl> ();
					} else {
						// If there is no system object, the handler returns before
						// DisconnectedFromPhoton is raised.
						GameObject system = GameObject.Find ("system");
						if (system==null)
						{
							return;
						}
						DDSystem ddSystem = system.GetComponent<DDSystem> ();
						// Offline data is saved before EndGame so the current progress is written
						// before the game is torn down.
						OffLineDataMgr.singleton.SaveData ();
						ddSystem.EndGame ();

						UIMgr.Instance.sceneChange.SetTipsStrAndDisappear (UITextCtrl.Instance.connect_error_str [GameSettingMgr.singleton.language], Color.yellow, 2.0f);
                        StartCoroutine(DelayChangeScene(SceneChange.LoadScene.OffLine));
					}
				}
				Invoke (DisconnectedFromPhoton);
			} else {
				isSelfStopPhoton = false;
			}
		}

		public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
		{
           
            base.OnPhotonPlayerConnected(newPlayer);

            if (PhotonNetwork.offlineMode)
            {
                return;
            }

            UnityEngine.Debug.LogWarning ("OnPhotonPlayerConnected "+PhotonNetwork.ServerTimestamp);
            // photon event
			// room manage
			Invoke (PhotonRoomMerberEnterOrLeave, newPlayer);
		}

		// A joiner sets his name and face (InitPlayerData) only once in the room, after the others heard of
		// his join: his card is drawn again when they arrive.
		public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
		{
			// Element 0 of the array is the player whose properties changed. That player's card is
			// redrawn through the same event used for joins and leaves.
			base.OnPhotonPlayerPropertiesChanged(playerAndUpdatedProps);
			if (PhotonNetwork.offlineMode)
			{
				return;
			}
			Invoke (PhotonRoomMerberEnterOrLeave, (PhotonPlayer)playerAndUpdatedProps[0]);
		}

		/// <summary>
		/// Handles another player leaving. OthersDisconnectedFromPhoton is always raised when
		/// online. Lobby and offline scenes only redraw the member list. In gameplay,
		/// isOtherExitGame decides between a delayed check and an immediate rebuild of the heroes
		/// for the players who remain.
		/// </summary>
		public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
		{
           
            base.OnPhotonPlayerDisconnected(otherPlayer);
            UnityEngine.Debug.LogWarning("OnPhotonPlayerDisconnected" + PhotonNetwork.offlineMode);
            if (PhotonNetwork.offlineMode)
            {
                return;
            }
            // photon event
            // room manage
            Invoke(OthersDisconnectedFromPhoton, otherPlayer);
			string scene = SceneManager.GetActiveScene ().name;
			if (scene.Equals ("MainMenu")) {
				return;
			}
			if (scene.Equals ("OffLineScene")) {
				Invoke (PhotonRoomMerberEnterOrLeave, otherPlayer);
                    return;
			}

            if (scene.Equals("GameLobby")|| scene.Equals("GameLobbyInvited"))
            {
                Invoke(PhotonRoomMerberEnterOrLeave, otherPlayer);
                return;
            }

            // When isOtherExitGame is false, the leave is checked one frame later against the
            // cached player count, as a possible disconnect.
            if (!isOtherExitGame)
            {
                StartCoroutine(DelayOthersDisconnectedFromPhotonOrLeaveRoom(otherPlayer));
            }
            else 
            {
                // This branch needs a system object in the scene, and every PhotonPlayer's
                // TagObject must hold a GameRecordData with the player's unique id.
                DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                // The cached player count is updated here. With one player left in a non-PVE mode
                // the match cannot go on, so the client returns to the offline scene.
                GameSettingMgr.singleton.player_num = PhotonNetwork.room.PlayerCount;
                if (GameSettingMgr.singleton.player_num == 1&& GameSettingMgr.singleton.gameMode != GameMode.PVE)
                {
                    StartCoroutine(DelayChangeScene(SceneChange.LoadScene.OffLine));
                    return;
                }

                // Heroes that still match a player in the room are revived. All others, including
                // empty slots, are gathered, and those that exist are destroyed together with
                // their bags.
                List<Hero> heroList = new List<Hero>(); 

                for (int i = 0; i < ddSystem.heros.Count; i++)
                {
                    Hero hero = ddSystem.heros[i];

                    if (hero != null)
                    {
                        bool hasInRoomList = false;
                        // A hero matches when its UserUniqueID equals that of any player still in
                        // the room.
                        foreach (PhotonPlayer pp in PhotonNetwork.playerList)
                        {
                            GameRecordData gd = (GameRecordData)pp.TagObject;
                            if (hero.UserUniqueID == gd.user_unique_id)
                            {
                                hero.RebornWhenSomePlayerLeave();
                                hasInRoomList = true;
                                break;
                            }
                        }

                        if (!hasInRoomList)
                        {
                            heroList.Add(hero);
                        }
                    }
                    else
                    {
                        heroList.Add(hero);
                    }
                }

                foreach (Hero h in heroList)
                {
                    if (h != null)
                    {
                        ddSystem.bagMgr.DeleteBag(h.NetId);
                        DestroyImmediate(h.gameObject);
                    }
                }

                if (UIMgr.Instance.gameUI != null)
                {
                    UIMgr.Instance.gameUI.RemoveCharacterStatus();
                }

                // With one player left in PVE, play switches to single-player: voice recording
                // stops, the local hero takes index 0 and its voice UI is removed. If there is no
                // local hero, the client shows an error and leaves.
                if (GameSettingMgr.singleton.player_num == 1)
                {
                    GameSettingMgr.singleton.gameType = GameType.SingelPlayer;
                    VoiceChatMgr.Instance.StopVoiceRecord();

                    Hero localPlayer = ddSystem.GetLocalPlayer();
                    
                    if(localPlayer!=null)
                    { 
                        ddSystem.GetLocalPlayer().PlayerIndex = 0;

                        if (UIMgr.Instance.gameUI)
                        {
                            UIMgr.Instance.gameUI.GetCharacterStatus(localPlayer.name).DeleteVoiceUI();
                        }
                    }
                    else
                    {
                        UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language], Color.red, 2.0f);
                        StartCoroutine(DelayChangeScene(SceneChange.LoadScene.OffLine));
                        return;
                    }
                }

                // In PVE, saved data for players who are no longer in the room is deleted.
                if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
                {
                    ddSystem.gameDataMgr.DeletePlayerDataNotInRoom();
                }

                // Marks scene loading as finished for all clients. Otherwise the stage could keep
                // waiting for the player who left.
                ddSystem.stageCtrl.isEveryClientsLoadSceneOver = true;
				Invoke (OthersDisconnectedFromPhotonOrLeaveRoom, otherPlayer);
            }

        }

        /// <summary>
        /// Waits one frame, then compares the room's current player list with the cached
        /// player_num. Example: player_num 3 and a list of 2 raises the event and runs
        /// OtherDisConnected. If the list is not shorter, nothing happens.
        /// </summary>
        IEnumerator DelayOthersDisconnectedFromPhotonOrLeaveRoom(PhotonPlayer otherPlayer)
        {
            yield return new WaitForEndOfFrame();
            UnityEngine.Debug.LogWarning("DelayOthersDisconnectedFromPhotonOrLeaveRoom : " + PhotonNetwork.countOfPlayersInRooms+" "+GameSettingMgr.singleton.player_num+"   "+ PhotonNetwork.playerList.Length);
            if (PhotonNetwork.playerList.Length< GameSettingMgr.singleton.player_num)
            {
                Invoke(OthersDisconnectedFromPhotonOrLeaveRoom, otherPlayer);
                OtherDisConnected(otherPlayer);
            }
        }

        /// <summary>
        /// Unlike most handlers here, this one and the next two forward their events without an
        /// offline-mode check.
        /// </summary>
        public override void OnReceivedRoomListUpdate()
		{
            base.OnReceivedRoomListUpdate();

			Invoke (PhotonRoomListUpdate);
		}
 

		public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
		{
            base.OnPhotonCustomRoomPropertiesChanged(propertiesThatChanged);

            UnityEngine.Debug.LogWarning ("OnPhotonCustomRoomPropertiesChanged");
			Invoke (PhotonRoomCustomRoomPropertiesChanged, propertiesThatChanged);
		}

		public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
		{
            base.OnPhotonRandomJoinFailed(codeAndMsg);
            Invoke (RandomJoinRoomFailed, codeAndMsg);
		}
			

		#endregion


		#region PUBLIC_FUNCTIONS
		public void SetDLCSwitch (bool v)
		{
			canPlay_dlc = v;
		}

		#endregion

		#region PRIVATE_FUNCTIONS


		/// <summary>
		/// Reacts to another player's disconnect during gameplay and does nothing in lobby, menu,
		/// offline and reconnect scenes. It records the current scene as the stage name. In PVE it
		/// either leaves, for the listed UI scenes, or shows the disconnect choice box. In other
		/// modes it shows a tip while more than one player remains, and otherwise leaves.
		/// </summary>
		public void OtherDisConnected(PhotonPlayer otherPlayer)
		{
			UnityEngine.Debug.LogError ("OtherDisConnected Callback");
			string scene = SceneManager.GetActiveScene ().name;
			if (scene.Equals ("GameLobbyInvited")) {
				return;
			}
			if (scene.Equals ("GameLobby")) {
				return;
			}
			if (scene.Equals ("MainMenu")) {
				return;
			}
			if(scene.Equals ("OffLineScene")){
				return;
			}
			if(scene.Equals ("ReconnectScene")){
				return;
			}
			UnityEngine.Debug.LogError ("OtherDisConnected Succeed");

			// The scene name is stored before any scene change so offline play knows which stage
			// it was in.
			OffLineDataMgr.singleton.cur_stage_name = scene;

			if (GameSettingMgr.singleton.gameMode == GameMode.PVE) {
				if (scene.Equals("GeniusUI") || scene.Equals("LoadData") || scene.Equals("StatisticUI") || scene.Equals("LocalPVPStatisticUI"))
                {
                    string sb_name = otherPlayer.NickName;
					string content = string.Format (UITextCtrl.Instance.sb_connect_failed_str [GameSettingMgr.singleton.language], sb_name);
					UIMgr.Instance.sceneChange.SetTipsStrAndDisappear (content, Color.yellow, 2.0f);
					StartCoroutine(DelayChangeScene(SceneChange.LoadScene.OffLine));

				} else {
					
					// Plain assignment replaces every other subscriber of DisconnectReturnRoom.
					// After this, DisconnectedReturnRoom leads only to this instance's scene
					// change.
					DisconnectReturnRoom = DisconnectedReturnRoomEvent;

					// The prefab path ends with the language name, so each language needs its own
					// TipBox_Disconnect prefab under Resources.
					if (disConnectedChoiceObj == null) {

						// 根據語言生成不同的掉線提示
						string language_str = GameSettingMgr.singleton.language.ToString ();
						var ResourceloadObj = Resources.Load ("UI/Disconnect/TipBox_Disconnect_" + language_str);
						GameObject DisConnectedChoiceObj = (GameObject)ResourceloadObj;
						disConnectedChoiceObj = Instantiate (DisConnectedChoiceObj);
						disConnectedChoiceObj.transform.SetParent (UIMgr.Instance.menuUICanvas);
						disConnectedChoiceObj.transform.name = "TipBox_Disconnect";
						disConnectedChoiceObj.transform.localScale = Vector3.one;
						// The box starts at a far off-screen position. Code outside this class
						// places it on screen.
						disConnectedChoiceObj.transform.localPosition = new Vector3 (-10000, 10000, 0);
					} else {
						// A box that already exists is refreshed by a message to its UpdataInfo
						// method, so only one box is shown.
						disConnectedChoiceObj.SendMessage ("UpdataInfo");
					}
				}

			} else {
				// The cached player count is only updated here while other players remain; with
				// one player left, the client goes offline instead.
				if (PhotonNetwork.room.PlayerCount > 1) {
					GameSettingMgr.singleton.player_num = PhotonNetwork.room.PlayerCount;
					string sb_name = otherPlayer.NickName;
					string content = string.Format (UITextCtrl.Instance.sb_connect_failed_str [GameSettingMgr.singleton.language], sb_name);
					UIMgr.Instance.sceneChange.SetTipsStrAndDisappear (content, Color.yellow, 2.0f);
				} else {
                    StartCoroutine(DelayChangeScene(SceneChange.LoadScene.OffLine));
                }

			}

		}

        /// <summary>
        /// Raises DisconnectReturnRoom, which OtherDisConnected points to this instance's
        /// DisconnectedReturnRoomEvent.
        /// </summary>
        public static void DisconnectedReturnRoom()
        {
            Invoke(DisconnectReturnRoom);
        }

        public void DisconnectedReturnRoomEvent()
        {
            StartCoroutine(DelayChangeScene(SceneChange.LoadScene.OffLine));
        }

        /// <summary>
        /// Gives the shown tip 2 seconds, clears it, then starts the cover transition to the given
        /// scene. The last 1-second wait comes after the transition has already started.
        /// </summary>
        IEnumerator DelayChangeScene(SceneChange.LoadScene scene)
        {
            yield return new WaitForSeconds(2.0f);
            UIMgr.Instance.sceneChange.SetTipsStr(string.Empty, Color.white);
            UIMgr.Instance.sceneChange.Cover(scene);
            yield return new WaitForSeconds(1.0f);
        }
    

		/// <summary>
		/// Null-checked invoke: an event with no subscribers is skipped. The generic overload below
		/// passes one argument.
		/// </summary>
		static void Invoke(Action callback)
		{
			if (callback!=null)
			{
				callback.Invoke ();
			}
		}

		static void Invoke<T>(Action<T> callback, T value)
		{
			if (callback!=null)
			{
				callback.Invoke (value);
			}
		}

        /// <summary>
        /// Turns off automatic retries and clears the exit flag, then connects to the name server
        /// only, using the version from GameSettingMgr.
        /// </summary>
        public static void ConnectToNameServer(string version)
		{
            isNeedReconnect = false;
            isOtherExitGame = false;
            PhotonNetwork.ConnectToNameServer(GameSettingMgr.singleton.pun_version);
		}

        /// <summary>
        /// The flags are set before disconnecting so that the disconnect callback sees a requested
        /// stop. The order is: leave the room, leave the lobby, then disconnect. Also called on
        /// application quit.
        /// </summary>
        public static void StopPhoton()
		{
            isNeedReconnect = false;
			isSelfStopPhoton = true;
			isDisConnectFromPhoton = false;
			isForPing = false;
            isOtherExitGame = false;
            LeaveRoom ();
			if (PhotonNetwork.insideLobby) {
				PhotonNetwork.LeaveLobby ();
			}
			// With no connection to drop, no disconnect callback will come, so the disconnected
			// flag is set here for any code that waits on it.
			if (PhotonNetwork.connected || PhotonNetwork.connecting) {
				PhotonNetwork.Disconnect ();
			} else {
				isDisConnectFromPhoton = true;
			}
			// PhotonStopCallBack is raised right away, without waiting for the disconnect to
			// finish.
			Invoke (PhotonStopCallBack);
		}
        /// <summary>
        /// Goes from an existing name-server connection to the given region's master server. The
        /// name server host and the best-region override are set for that region first.
        /// </summary>
        public static void ConnectToRegionInNameServer(CloudRegionCode bestRegion)
        {
            UnityEngine.Debug.LogWarning("ConnectToRegionInNameServer " + bestRegion);
            SetNameServerHost(bestRegion);
            PhotonNetwork.IsJustConnectToNameServer = false;
            isOtherExitGame = false;
            PhotonNetwork.OverrideBestCloudServer(bestRegion);
            PhotonNetwork.networkingPeer.ConnectToRegionMaster(bestRegion);
        }

        /// <summary>
        /// Starts a full connection through the settings with the best region fixed to the given
        /// one. The cn region selects the China name server.
        /// </summary>
        public static void ConnectToRegion(CloudRegionCode bestRegion)
        {
            PhotonNetwork.IsJustConnectToNameServer = false;
            isOtherExitGame = false;
            SetNameServerHost(bestRegion);
            PhotonNetwork.OverrideBestCloudServer(bestRegion);
            PhotonNetwork.ConnectUsingSettings(GameSettingMgr.singleton.pun_version);
        }

        /// <summary>
        /// Clears the best-region override so the next full connection chooses a region again on
        /// the chosen name server.
        /// </summary>
        public static void ConnectToPhotonResetBestRegion(bool isUseChinaServer)
        {
            
            SetNameServerHost(isUseChinaServer);
            isOtherExitGame = false;
            PhotonNetwork.IsJustConnectToNameServer = false;
            PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.none);
            PhotonNetwork.ConnectUsingSettings(GameSettingMgr.singleton.pun_version);
		}

		/// <summary>
		/// Connects only to the name server for pinging regions. IsJustConnectToNameServer tells
		/// PUN to stop there, and isPingOver is reset so callers can wait for the ping results.
		/// </summary>
		public static void ConnectToPhotonForPing(bool isUseChinaServer)
		{
            SetNameServerHost(isUseChinaServer);
            isOtherExitGame = false;
            PhotonNetwork.IsJustConnectToNameServer = true;
            PhotonNetwork.ConnectToNameServer(GameSettingMgr.singleton.pun_version);
			PhotonNetwork.photonMono.isPingOver = false;
		}

		/// <summary>
		/// Resets isPingOver before pinging so a waiting caller does not read the results of a
		/// previous round.
		/// </summary>
		public static void PingAvailableRegions()
		{
			
			PhotonNetwork.photonMono.isPingOver = false;
			PhotonHandler.PingAvailableRegions();
		}

		/// <summary>
		/// Acts only while connected to the name server. It marks the disconnect as requested, so
		/// it raises no DisconnectedFromPhoton, and turns off retries before dropping the
		/// connection.
		/// </summary>
		public static void DisconnectFromNameServer()
		{
            UnityEngine.Debug.LogWarning("Call DisconnectFromNameServer");
            if (PhotonNetwork.Server == ServerConnection.NameServer)
			{
                isNeedReconnect = false;
                isSelfStopPhoton = true;
				isDisConnectFromPhoton = false;
                isOtherExitGame = false;
                LeaveRoom();
				PhotonNetwork.networkingPeer.DisconnectFromNameServer();
			}
		}

		/// <summary>
		/// Clears the room fields on the instance registered in Awake, so Awake must have run
		/// first. It marks the following disconnect as requested and turns off retries. Leaving the
		/// room is only requested when actually in one.
		/// </summary>
		public static void LeaveRoom()
		{
			
			NetworkMgr.punGameLobbyCtrl.pun_region = String.Empty;
			NetworkMgr.punGameLobbyCtrl.pun_room_name = String.Empty;
			NetworkMgr.punGameLobbyCtrl.pun_version = String.Empty;
			NetworkMgr.punGameLobbyCtrl.pun_room_is_private = false;
            isNeedReconnect = false;
			isSelfStopPhoton = true;
            isOtherExitGame = false;
            if (PhotonNetwork.inRoom)
			{
                PhotonNetwork.LeaveRoom (true);
			}


		}

		/// <summary>
		/// Restores the starting connection state: retries are on again, the failure count is 0, no
		/// success is recorded and no disconnect is pending.
		/// </summary>
		public static void OffLineReset()
		{
			isConnectSucceed = false;
			connect_times = 0;
			isDisConnectFromPhoton = false;
            isNeedReconnect = true;
            isOtherExitGame = false;
        }

		/// <summary>
		/// Registers this instance as NetworkMgr.punGameLobbyCtrl, which LeaveRoom uses, and keeps
		/// it across scene loads so the callbacks keep arriving.
		/// </summary>
		void Awake()
		{
			NetworkMgr.punGameLobbyCtrl = this;
			DontDestroyOnLoad(transform.gameObject);
		}

        void OnApplicationQuit()
        {
            StopPhoton();
        }

        /// <summary>
        /// true selects the China name server host and false the abroad host.
        /// </summary>
        public static void SetNameServerHost(bool isChina)
        {
            if (isChina)
            {
                PhotonNetwork.networkingPeer.NameServerHost = PhotonNetwork.networkingPeer.NameServerHost_cn;
            }
            else
            {
                PhotonNetwork.networkingPeer.NameServerHost = PhotonNetwork.networkingPeer.NameServerHost_abroad;
            }
        }

        /// <summary>
        /// Only CloudRegionCode.cn selects the China host; every other region, including none, uses
        /// the abroad host.
        /// </summary>
        public static void SetNameServerHost(CloudRegionCode region)
        {
            bool isChina = false;
            if (region.Equals(CloudRegionCode.cn))
            {
                isChina = true;
            }

            if (isChina)
            {
                PhotonNetwork.networkingPeer.NameServerHost = PhotonNetwork.networkingPeer.NameServerHost_cn;
            }
            else
            {
                PhotonNetwork.networkingPeer.NameServerHost = PhotonNetwork.networkingPeer.NameServerHost_abroad;
            }
        }
        /// <summary>
        /// Compares the current host with the China host, so the result follows the last
        /// SetNameServerHost call.
        /// </summary>
        public static bool IsUsingChinaServer()
        {
            return PhotonNetwork.networkingPeer.NameServerHost == PhotonNetwork.networkingPeer.NameServerHost_cn;
        }

        public static bool IsChinaRegion(CloudRegionCode region)
        {
            return region.Equals(CloudRegionCode.cn);
        }


		/// <summary>
		/// Does nothing unless connected and in a room. The room's property table is updated with
		/// the lobby id and sent back to the room.
		/// </summary>
		public static void SetLobbyId (string lobby_id)
		{
            if (!PhotonNetwork.connected)
            {
                return;
            }
            if (!PhotonNetwork.inRoom)
            {
                return;
            }
            UnityEngine.Debug.LogWarning("SetLobbyId " + lobby_id);
            ExitGames.Client.Photon.Hashtable roomProp = PhotonNetwork.room.CustomProperties;
            if (roomProp.ContainsKey(lobby_id_str))
            {
                roomProp[lobby_id_str] = lobby_id;
            }
            else
            {
                roomProp.Add(lobby_id_str, lobby_id);
            }
            PhotonNetwork.room.SetCustomProperties(roomProp);
		}

		/// <summary>
		/// Returns an empty string when not in a room or when no lobby id is set.
		/// </summary>
		public static string GetLobbyId ()
		{
			string lobby_id = String.Empty;
            if (!PhotonNetwork.connected)
            {
                return lobby_id;
            }
            if (!PhotonNetwork.inRoom)
            {
                return lobby_id;
            }
            ExitGames.Client.Photon.Hashtable roomProp = PhotonNetwork.room.CustomProperties;

            if (roomProp.ContainsKey(lobby_id_str))
            {
                lobby_id = Convert.ToString(roomProp[lobby_id_str]);
                return lobby_id;
            }
            return lobby_id;
		}

		/// <summary>
		/// Writes only the ping entry to the room properties; the local player's table is left
		/// untouched.
		/// </summary>
		public static void SetRoomInfo_Ping() {
			// set room info for ping box
			ExitGames.Client.Photon.Hashtable roomProp = new ExitGames.Client.Photon.Hashtable();
			// GetPing returns the round-trip time to the current server in milliseconds.
			int ping = PhotonNetwork.GetPing ();
			if (roomProp.ContainsKey (server_ping_str)) {
				roomProp [server_ping_str] = ping;
			} else {
				roomProp.Add (server_ping_str, ping);
			}
			PhotonNetwork.room.SetCustomProperties (roomProp);
		}

		/// <summary>
		/// Writes only the room master entry to the room properties, like SetRoomInfo_Ping.
		/// </summary>
		public static void SetRoomInfo_RoomMaster(int master_id) {
			ExitGames.Client.Photon.Hashtable roomProp = new ExitGames.Client.Photon.Hashtable();
			if (roomProp.ContainsKey (roomMaster_id_str)) {
				roomProp [roomMaster_id_str] = master_id;
			} else {
				roomProp.Add (roomMaster_id_str, master_id);
			}
			PhotonNetwork.room.SetCustomProperties (roomProp);
		}

		/// <summary>
		/// Outside a room this returns the local player. Inside, it looks up the stored master id
		/// and falls back to the current master client when the id is missing or that player is no
		/// longer in the room.
		/// </summary>
		public static PhotonPlayer GetRoomInfo_RoomMaster() {
            if (!PhotonNetwork.connected)
            {
                return PhotonNetwork.player;
            }
            if (!PhotonNetwork.inRoom)
            {
                return PhotonNetwork.player;
            }
            PhotonPlayer photonPlayer = null;
            ExitGames.Client.Photon.Hashtable roomProp = PhotonNetwork.room.CustomProperties;
			if (roomProp.ContainsKey (roomMaster_id_str)) {
                int id = Convert.ToInt32(roomProp[roomMaster_id_str]);
                photonPlayer = PhotonNetwork.GetPlayer(id);
            }
            if (photonPlayer == null)
            {
                photonPlayer = PhotonNetwork.masterClient;
            }
            return photonPlayer;
		}

		/// <summary>
		/// Updates the local player's property table and sends the whole table back as player
		/// properties. The other player setters below follow the same pattern.
		/// </summary>
		public static void SetPlayerInfo_UniqueId(string id) {
			ExitGames.Client.Photon.Hashtable roomProp = PhotonNetwork.player.CustomProperties;
			if (roomProp.ContainsKey (unique_id_str)) {
				roomProp [unique_id_str] = id;
			} else {
				roomProp.Add (unique_id_str, id);
			}
			PhotonNetwork.SetPlayerCustomProperties (roomProp);
		}

		/// <summary>
		/// When the player or the property is missing, the player id itself is returned as text;
		/// for example, id 3 gives "3".
		/// </summary>
		public static string GetPlayerInfo_UniqueId(int player_id) {
			string v = player_id.ToString ();

            PhotonPlayer photonPlayer = PhotonPlayer.Find(player_id);
            if (photonPlayer==null)
            {
                return v;
            }

            ExitGames.Client.Photon.Hashtable roomProp = photonPlayer.CustomProperties;
			if (roomProp.ContainsKey (unique_id_str)) {
				return Convert.ToString (roomProp [unique_id_str]);
			}
			return v;
		}

        /// <summary>
        /// Returns "Player" when no player has this id.
        /// </summary>
        public static string GetPlayerInfo_NickName(int player_id)
        {
            string nick_name = "Player";

            PhotonPlayer photonPlayer = PhotonPlayer.Find(player_id);
            if (photonPlayer != null)
            {
                nick_name = photonPlayer.NickName;
            }
            return nick_name;
        }

        /// <summary>
        /// Rebuilds an avatar from the chunked properties. It returns false when the player is
        /// missing, the chunk count is not between 1 and the table's entry count, or the stated
        /// size is 0 or more than the chunks can hold. Width and height start at 184.
        /// </summary>
        public static bool GetPlayerInfo_AvatarData(int player_id,out byte[] data_byte, out int width, out int height)
        {
            data_byte = null;
            width = 184;
            height = 184;

            PhotonPlayer photonPlayer = PhotonPlayer.Find(player_id);
            if (photonPlayer==null)
            {
                return false;
            }
            ExitGames.Client.Photon.Hashtable roomProp = photonPlayer.CustomProperties;

            int packet_num = 0;
            if (roomProp.ContainsKey(avatar_packet_num_str))
            {
                packet_num = Convert.ToInt32(roomProp[avatar_packet_num_str]);
            }
            // Each chunk is its own table entry, so a valid chunk count cannot exceed the number
            // of entries.
            if (packet_num <= 0 || packet_num > roomProp.Count)
            {
                return false;
            }

            int dl = 0;
            if (roomProp.ContainsKey(avatar_data_size_str))
            {
                dl = Convert.ToInt32(roomProp[avatar_data_size_str]);
            }
            // The product is computed in long so a large chunk count cannot overflow int. Example:
            // 3 chunks hold at most 27648 bytes, so a stated size of 20000 passes.
            if (dl <= 0 || (long)dl > (long)packet_num * avatar_data_size)
            {
                return false;
            }

            if (roomProp.ContainsKey(avatar_packet_num_str))
            {
                width = Convert.ToInt32(roomProp[avatar_width_str]);
            }

            if (roomProp.ContainsKey(avatar_packet_num_str))
            {
                height = Convert.ToInt32(roomProp[avatar_height_str]);
            }
            UnityEngine.Debug.LogWarning(width + " " + height);
            // Chunks that are missing or not byte arrays are skipped, so their range stays zero in
            // the result.
            byte[] data = new byte[dl];

            for (int i = 0; i < packet_num; i++)
            {
                if (roomProp.ContainsKey(avatar_data_str + i))
                {
                    byte[] b = roomProp[avatar_data_str + i] as byte[];
                    if (b == null)
                    {
                        continue;
                    }
                    // Chunk i starts at i times 9216; a start at or past the stated size ends the
                    // copy.
                    long startPos = (long)i * avatar_data_size;
                    if (startPos >= dl)
                    {
                        break;
                    }
                    // The copy is limited to the chunk's own length and to the bytes left before
                    // the stated size. Example: size 20000, chunk 2 starts at 18432, so at most
                    // 1568 bytes are copied.
                    int count = avatar_data_size;
                    if (count > b.Length)
                    {
                        count = b.Length;
                    }
                    if (startPos + count > dl)
                    {
                        count = (int)(dl - startPos);
                    }
                    Array.Copy(b, 0, data, (int)startPos, count);
                }
            }
            data_byte = data;
            return true;
        }

        /// <summary>
        /// Splits the image into chunks of 9216 bytes and stores the chunk count, total size,
        /// width, height and every chunk in the local player's table, then sends it all in one
        /// call. A null image is ignored.
        /// </summary>
        public static void SetPlayerInfo_AvatarData(byte[] image_data,int width,int height)
        {
            if (image_data==null)
            {
                return;
            }
            ExitGames.Client.Photon.Hashtable roomProp = PhotonNetwork.player.CustomProperties;

            // Integer division plus one. Example: 20000 bytes gives 2 + 1 = 3 chunks. An exact
            // multiple such as 18432 gives 3 chunks, the last one empty.
            int packet_num = (int)image_data.Length / avatar_data_size + 1;
            if (roomProp.ContainsKey(avatar_packet_num_str))
            {
                roomProp[avatar_packet_num_str] = packet_num;
            }
            else
            {
                roomProp.Add(avatar_packet_num_str, packet_num);
            }

            if (roomProp.ContainsKey(avatar_data_size_str))
            {
                roomProp[avatar_data_size_str] = image_data.Length;
            }
            else
            {
                roomProp.Add(avatar_data_size_str, image_data.Length);
            }

            if (roomProp.ContainsKey(avatar_width_str))
            {
                roomProp[avatar_width_str] = width;
            }
            else
            {
                roomProp.Add(avatar_width_str, width);
            }

            if (roomProp.ContainsKey(avatar_height_str))
            {
                roomProp[avatar_height_str] = height;
            }
            else
            {
                roomProp.Add(avatar_height_str, height);
            }

            for (int i = 0; i < packet_num; i++)
            {
                int startPos = i * avatar_data_size;
                int count = avatar_data_size;
                // The last chunk is shortened to what is left. Example: 20000 bytes gives a final
                // chunk of 20000 - 18432 = 1568 bytes.
                if (startPos + count > image_data.Length)
                {
                    count = image_data.Length - startPos;
                }
                byte[] data = new byte[count];
                Array.Copy(image_data, startPos, data, 0, count);

                if (roomProp.ContainsKey(avatar_data_str + i))
                {
                    roomProp[avatar_data_str + i] = data;
                }
                else
                {
                    roomProp.Add(avatar_data_str + i, data);
                }
            }
            // Chunk entries with higher indices from an earlier, larger image stay in the table,
            // but the reader only reads up to the new chunk count.
            PhotonNetwork.SetPlayerCustomProperties(roomProp);
        }

        public static void SetPlayerInfo_PlayerSeed(int seed)
        {
            ExitGames.Client.Photon.Hashtable roomProp = PhotonNetwork.player.CustomProperties;
            if (roomProp.ContainsKey(player_seed_str))
            {
                roomProp[player_seed_str] = seed;
            }
            else
            {
                roomProp.Add(player_seed_str, seed);
            }
            PhotonNetwork.SetPlayerCustomProperties(roomProp);
        }

        /// <summary>
        /// Returns 0 when the player or the seed property is missing.
        /// </summary>
        public static int GetPlayerInfo_PlayerSeed(int player_id)
        {
            int v = 0;
            PhotonPlayer photonPlayer = PhotonPlayer.Find(player_id);
            if (photonPlayer == null)
            {
                return v;
            }

            ExitGames.Client.Photon.Hashtable roomProp = photonPlayer.CustomProperties;
            if (roomProp.ContainsKey(player_seed_str))
            { 
                return Convert.ToInt32(roomProp[player_seed_str]);
            }
            return v;
        }

        public static void SetPlayerInfo_Level(int level)
        {
            ExitGames.Client.Photon.Hashtable roomProp = PhotonNetwork.player.CustomProperties;
            if (roomProp.ContainsKey(player_level_str))
            {
                roomProp[player_level_str] = level;
            }
            else
            {
                roomProp.Add(player_level_str, level);
            }
            PhotonNetwork.SetPlayerCustomProperties(roomProp);
        }

        /// <summary>
        /// Returns 0 when the player or the level property is missing.
        /// </summary>
        public static int GetPlayerInfo_Level(int player_id)
        {
            int v = 0;
            PhotonPlayer photonPlayer = PhotonPlayer.Find(player_id);
            if (photonPlayer == null)
            {
                return v;
            }

            ExitGames.Client.Photon.Hashtable roomProp = photonPlayer.CustomProperties;
            if (roomProp.ContainsKey(player_level_str))
            {
                return Convert.ToInt32(roomProp[player_level_str]);
            }
            return v;
        }

        public static void SetPlayerInfo_GameRound(int gameRound)
        {
            ExitGames.Client.Photon.Hashtable roomProp = PhotonNetwork.player.CustomProperties;
            if (roomProp.ContainsKey(player_round_str))
            {
                roomProp[player_round_str] = gameRound;
            }
            else
            {
                roomProp.Add(player_round_str, gameRound);
            }
            PhotonNetwork.SetPlayerCustomProperties(roomProp);
        }

        /// <summary>
        /// Returns 0 when the player or the round property is missing.
        /// </summary>
        public static int GetPlayerInfo_GameRound(int player_id)
        {
            int v = 0;
            PhotonPlayer photonPlayer = PhotonPlayer.Find(player_id);
            if (photonPlayer == null)
            {
                return v;
            }

            ExitGames.Client.Photon.Hashtable roomProp = photonPlayer.CustomProperties;
            if (roomProp.ContainsKey(player_round_str))
            {
                return Convert.ToInt32(roomProp[player_round_str]);
            }
            return v;
        }

        /// <summary>
        /// Stored as a float, which the getter reads back with Convert.ToSingle.
        /// </summary>
        public static void SetPlayerInfo_FPS(float fps)
        {
            ExitGames.Client.Photon.Hashtable roomProp = PhotonNetwork.player.CustomProperties;
            if (roomProp.ContainsKey(player_fps_str))
            {
                roomProp[player_fps_str] = fps;
            }
            else
            {
                roomProp.Add(player_fps_str, fps);
            }
            PhotonNetwork.SetPlayerCustomProperties(roomProp);
        }

        /// <summary>
        /// Returns 40 when the player or the FPS property is missing.
        /// </summary>
        public static float GetPlayerInfo_FPS(int player_id)
        {
            int v = 40;
            PhotonPlayer photonPlayer = PhotonPlayer.Find(player_id);
            if (photonPlayer == null)
            {
                return v;
            }

            ExitGames.Client.Photon.Hashtable roomProp = photonPlayer.CustomProperties;
            if (roomProp.ContainsKey(player_fps_str))
            {
                return Convert.ToSingle(roomProp[player_fps_str]);
            }
            return v;
        }
        #endregion
    }
}
