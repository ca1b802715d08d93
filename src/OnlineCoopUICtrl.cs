/*
 * Gets an online co-op player into a Photon room in one of three ways. EnterLobby opens the lobby
 * and pings servers. InviteJoinRoom joins a room named by an invite, and OfflineJoinRoom
 * reconnects to the room held in punGameLobbyCtrl. The two join paths install handlers on static
 * PunGameLobbyCtrl delegates through RegisterCallBack, so Photon results come back to JoinLobbyEnd
 * on success or to an error route that returns to the main menu. Each join path pairs its worker
 * coroutine with a timeout coroutine, both started by name so either can stop the other.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
    public class OnlineCoopUICtrl : MonoBehaviour
    {
        private bool m_isServer;

        private DDSystem ddSystem;

        /// <summary>
        /// Set on the first ErrorBackToMainMenu call so later failures on this component do not
        /// start a second return to the menu.
        /// </summary>
        private bool isHadBackToMainMenu = false;

        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            ddSystem.menuInputCtrl.SetMenuButtom();
        }

        #region 进入大厅
        public void EnterLobby()
        {
            // Clears the join handlers so Photon room results no longer drive this component while
            // it is in the lobby.
            UnRegisterCallBack();

            // Any running join or timeout coroutine is stopped before the lobby flow starts.
            StopAllCoroutines();
            StartCoroutine(EnterLobbyTimer());
        }

        IEnumerator EnterLobbyTimer()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            if (NetworkMgr.gameLobbyCtrl.Initialized)
            {
                UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.connecting_server_str[GameSettingMgr.singleton.language], Color.white);

                yield return new WaitForEndOfFrame();

                UIMgr.Instance.gameLobbyUI.Show();
                UIMgr.Instance.gameLobbyUI.CheckServerPing();
            }
            else
            {
                UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language], Color.red);

                yield return new WaitForSeconds(2);
                UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
            }
        }
        #endregion

        #region 被邀请加入房间；既然分为邀请者和被邀请者，那么把相同部分的代码作为通用接口，差异部分开新分支
        public void InviteJoinRoom()
        {
            // Handlers are installed before the coroutines start, so a Photon result that arrives
            // during the wait is already routed here.
            RegisterCallBack();
            StopAllCoroutines();

            StartCoroutine("CheckInviteJoinRoomTimeOut");
            StartCoroutine("InviteJoinRoomTimer");
        }

        IEnumerator CheckInviteJoinRoomTimeOut()
        {
            yield return new WaitForSeconds(30);

            // The timeout acts only when there is no room and the lobby controller reports being
            // in the lobby; if either check fails after 30 seconds, nothing happens.
            if (PhotonNetwork.inRoom == false &&
                NetworkMgr.gameLobbyCtrl.IsInLobby)
            {
                StopCoroutine("InviteJoinRoomTimer");
                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.join_room_failed_str[GameSettingMgr.singleton.language], Color.red, 2);

                yield return new WaitForSeconds(2);
                UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
            }
        }

        IEnumerator InviteJoinRoomTimer()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.joining_room_str[GameSettingMgr.singleton.language], Color.white);

            yield return new WaitForEndOfFrame();

            UIMgr.Instance.gameLobbyUI.Hide();
            // Polls every 0.1 seconds until the invite's room name, region and version are all
            // non-empty; the timeout coroutine bounds this wait.
            while (NetworkMgr.punGameLobbyCtrl.pun_room_name == null ||
                NetworkMgr.punGameLobbyCtrl.pun_room_name == string.Empty ||
                NetworkMgr.punGameLobbyCtrl.pun_region == null ||
                NetworkMgr.punGameLobbyCtrl.pun_region == string.Empty ||
                NetworkMgr.punGameLobbyCtrl.pun_version == null ||
                NetworkMgr.punGameLobbyCtrl.pun_version == string.Empty)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Already being in the invited room counts as success: the room UI is shown and the
            // timeout is cancelled.
            if (PhotonNetwork.inRoom &&
                PhotonNetwork.room.Name == NetworkMgr.punGameLobbyCtrl.pun_room_name)
            {
                UIMgr.Instance.gameRoomUI.Show();
                StopCoroutine("CheckInviteJoinRoomTimeOut");
                yield break;
            }

            if (NetworkMgr.punGameLobbyCtrl.pun_version == GameSettingMgr.singleton.pun_version)
            {
                // The region code is parsed from the room name string.
                CloudRegionCode bestRegion = Region.Parse(NetworkMgr.punGameLobbyCtrl.pun_room_name);
                string room_name = NetworkMgr.punGameLobbyCtrl.pun_room_name;

                // A self-hosted connection is stopped and awaited, then the host type is switched
                // to BestRegion for the region connect below.
                if (PhotonNetwork.PhotonServerSettings.HostType == ServerSettings.HostingOption.SelfHosted)
                {
                    PunGameLobbyCtrl.StopPhoton();

                    while (PhotonNetwork.connected)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.BestRegion;

                // After a self-hosted stop, connected is false, so ConnectToRegion is
                // taken and OnPhoton_ConnectionMaster then joins the room.
                if (PhotonNetwork.connected)
                {
                    // A direct join is used only when the room's region and the current server
                    // agree on being China or not. For example, a China room while connected
                    // outside China takes the else branch and reconnects.
                    if (PunGameLobbyCtrl.IsChinaRegion(bestRegion) && PunGameLobbyCtrl.IsUsingChinaServer())
                    {
                        PhotonNetwork.JoinRoom(room_name);
                    }
                    else if(PunGameLobbyCtrl.IsChinaRegion(bestRegion) == false && PunGameLobbyCtrl.IsUsingChinaServer() == false)
                    {
                        PhotonNetwork.JoinRoom(room_name);
                    }
                    else
                    {
                        StartCoroutine(DisconnectAndReconnectTimer(bestRegion));
                    }
                }
                else
                {
                    PunGameLobbyCtrl.ConnectToRegion(bestRegion);
                }
            }
            else
            {
                VersionNotMatch();
            }
        }

        /// <summary>
        /// Leaves the lobby and waits until Photon reports leaving. It then stops Photon, waits for
        /// the disconnect flag and connects to the room's region, after which
        /// OnPhoton_ConnectionMaster joins the room. It is started from an IEnumerator, so
        /// StopAllCoroutines is what stops it.
        /// </summary>
        IEnumerator DisconnectAndReconnectTimer(CloudRegionCode region)
        {
            PhotonNetwork.LeaveLobby();

            while (PhotonNetwork.insideLobby)
            {
                yield return new WaitForEndOfFrame();
            }

            PunGameLobbyCtrl.StopPhoton();

            while (PunGameLobbyCtrl.isDisConnectFromPhoton == false)
            {
                yield return new WaitForEndOfFrame();
            }

            PunGameLobbyCtrl.ConnectToRegion(region);
        }

        void InviteJoinRoomError()
        {
            StartCoroutine(JoinRoomErrorTimer());
        }

        /// <summary>
        /// Unlike ErrorBackToMainMenu, this route neither sets isHadBackToMainMenu nor clears the
        /// Photon handlers.
        /// </summary>
        IEnumerator JoinRoomErrorTimer()
        {
            StopCoroutine("CheckInviteJoinRoomTimeOut");
            StopCoroutine("InviteJoinRoomTimer");

            UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.join_room_failed_str[GameSettingMgr.singleton.language], Color.red, 2);

            yield return new WaitForSeconds(2);
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }

        /// <summary>
        /// Stops both invite coroutines, then goes through the guarded ErrorBackToMainMenu route.
        /// </summary>
        void VersionNotMatch()
        {
            StopCoroutine("CheckInviteJoinRoomTimeOut");
            StopCoroutine("InviteJoinRoomTimer");

            ErrorBackToMainMenu(UITextCtrl.Instance.version_no_match_str[GameSettingMgr.singleton.language]);
        }
        #endregion

        #region 离线后重连游戏
        public void OfflineJoinRoom()
        {
            PunGameLobbyCtrl.isOtherExitGame = false;
            RegisterCallBack();
            // Unlike the other entry points, this one does not stop running coroutines first.
            StartCoroutine("DelayStartOfflineJoinRoom");
            StartCoroutine("CheckReConnectedTimer");
        }

        IEnumerator CheckReConnectedTimer()
        {
            // Reconnection gets 15 seconds before the player is sent back, half of the invite
            // timeout.
            yield return new WaitForSeconds(15);

            if (!PhotonNetwork.inRoom)
            {
                StopCoroutine("DelayStartOfflineJoinRoom");

                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.join_room_failed_str[GameSettingMgr.singleton.language], Color.red, 2);

                yield return new WaitForSeconds(2);
                UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
            }
        }

        IEnumerator DelayStartOfflineJoinRoom()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.reconnecting_str[GameSettingMgr.singleton.language], Color.yellow);

            yield return new WaitForEndOfFrame();

            UIMgr.Instance.gameLobbyUI.Hide();
            CloudRegionCode bestRegion = Region.Parse(NetworkMgr.punGameLobbyCtrl.pun_room_name);
            string room_name = NetworkMgr.punGameLobbyCtrl.pun_room_name;

            // There are three cases. Connected and in a room reopens the room and shows the room
            // UI. Connected but outside a room joins by name. Not connected connects to the parsed
            // region, after which OnPhoton_ConnectionMaster joins.
            if (PhotonNetwork.connected)
            {
                if (PhotonNetwork.inRoom)
                {
                    PhotonNetwork.room.IsOpen = true;
                    // A private room is reopened but kept out of the lobby list; a public one is
                    // made visible again.
                    PhotonNetwork.room.IsVisible = NetworkMgr.punGameLobbyCtrl.pun_room_is_private ? false : true;
                    UIMgr.Instance.gameRoomUI.Show();
                }
                else
                {
                    PhotonNetwork.JoinRoom(room_name);
                }
            }
            else
            {
                PunGameLobbyCtrl.ConnectToRegion(bestRegion);
            }

            DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;

            StopCoroutine("CheckConnectedTimer");
            // The cover is lifted right after the join or connect request is issued, without
            // waiting for its result.
            UIMgr.Instance.sceneChange.UnCover();
        }

        void OnReJoinRoomError()
        {
            // Runs when rejoining the saved room fails: the room is joined or recreated under the
            // same name with the configured player cap and privacy.
            RoomOptions roomOptions = new RoomOptions();

            roomOptions.MaxPlayers = GameSettingMgr.singleton.MaxPlayerNum;
            roomOptions.IsVisible = NetworkMgr.punGameLobbyCtrl.pun_room_is_private ? false : true;
            ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
            // The current ping is stored under the s_p key and named in
            // CustomRoomPropertiesForLobby, so lobby room listings carry it.
            table.Add("s_p", PhotonNetwork.GetPing());
            roomOptions.CustomRoomPropertiesForLobby = new string[] { "s_p" };
            roomOptions.CustomRoomProperties = table;
            PhotonNetwork.JoinOrCreateRoom(NetworkMgr.punGameLobbyCtrl.pun_room_name, roomOptions, TypedLobby.Default);
        }
        #endregion

        #region 加入大厅了
        /// <summary>
        /// Success end of both join paths: stopping every coroutine cancels the pending timeout, so
        /// it cannot send the player back after joining.
        /// </summary>
        void JoinLobbyEnd()
        {
            Debug.LogWarning("JoinLobbyEnd");
            UnRegisterCallBack();

            StopAllCoroutines();

            UIMgr.Instance.gameRoomUI.Show();

            DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;

            UIMgr.Instance.sceneChange.UnCover();
        }
        #endregion

        #region 连接失败
        void ErrorBackToMainMenu(string tips_str)
        {
            // Only the first error on this component starts the return; for example, a connection
            // failure followed by a create-room failure shows just the connection tip.
            if (isHadBackToMainMenu)
            {
                return;
            }

            isHadBackToMainMenu = true;
            UnRegisterCallBack();
            StartCoroutine(ErrorBackToMenuTimer(tips_str));
        }

        IEnumerator ErrorBackToMenuTimer(string tips_str)
        {
            UIMgr.Instance.sceneChange.SetTipsStr(tips_str, Color.red);
            // The tip and error sound are followed by a half-second wait before the menu loads,
            // shorter than the two seconds used elsewhere.
            ddSystem.audioMgr.playSoundEffect(AudioCategory.error_button.ToString(), false, false, true);

            yield return new WaitForSeconds(0.5f);
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }
        #endregion

        #region 注册連接回調
        /// <summary>
        /// Plain assignment replaces whatever handlers another component had set on these static
        /// delegates.
        /// </summary>
        void RegisterCallBack()
        {
            PunGameLobbyCtrl.ConnectedMasterFailed = OnPhoton_ConnectionFail;
            PunGameLobbyCtrl.RoomJoined = OnPhoton_JoinedRoom;
            PunGameLobbyCtrl.RoomCreatedFailed = OnPhoton_CreateRoomFailed;
            PunGameLobbyCtrl.RoomJoinedFailed = OnPhoton_JoinRoomFailed;
            PunGameLobbyCtrl.ConnectedMaster = OnPhoton_ConnectionMaster;
        }

        void UnRegisterCallBack()
        {
            // Nulling the delegates stops later Photon events from reaching this component once it
            // has finished or failed.
            PunGameLobbyCtrl.ConnectedMasterFailed = null;
            PunGameLobbyCtrl.RoomJoined = null;
            PunGameLobbyCtrl.RoomCreatedFailed = null;
            PunGameLobbyCtrl.RoomJoinedFailed = null;
            PunGameLobbyCtrl.ConnectedMaster = null;
        }
        #endregion
        
        #region Photon回调
        void OnPhoton_ConnectionMaster()
        {
            PhotonNetwork.JoinRoom(NetworkMgr.punGameLobbyCtrl.pun_room_name);
        }

        void OnPhoton_ConnectionFail(DisconnectCause cause)
        {
            Debug.LogWarning("OnPhotonConnectionFail");
            ErrorBackToMainMenu(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language]);
        }

        void OnPhoton_CreateRoomFailed(object[] codeAndMsg)
        {
            Debug.LogWarning("OnPhotonCreateRoomFailed");
            ErrorBackToMainMenu(UITextCtrl.Instance.creating_room_failed_str[GameSettingMgr.singleton.language]);
        }

        void OnPhoton_JoinedRoom()
        {
            JoinLobbyEnd();
        }

        void OnPhoton_JoinRoomFailed(object[] codeAndMsg)
        {
            // The branch follows punGameLobbyCtrl's gameRoomCommon: an invite join fails back to
            // the menu, an offline rejoin tries JoinOrCreateRoom, and any other value is ignored.
            if (NetworkMgr.punGameLobbyCtrl.gameRoomCommon == PunGameLobbyCtrl.GameRoomCommon.JoinRoom)
            {
                InviteJoinRoomError();
            }
            else if (NetworkMgr.punGameLobbyCtrl.gameRoomCommon == PunGameLobbyCtrl.GameRoomCommon.OfflineJoinRoom)
            {
                OnReJoinRoomError();
            }
        }
        #endregion

    }
}
