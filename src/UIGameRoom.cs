/*
 * Runs the room screen shown after joining a Photon room. It lists the room's members in player
 * slots, drives a menu with Leave, Common Dialog, Invite and, for the room master only, Start, and
 * reacts to controller keys from the input subject as well as to mouse hover and click hooks. Show
 * registers the Photon room callbacks, the platform lobby callbacks and the input observer; Hide
 * and StartLoadScene remove them again. The fields current_index, isSubMenuInput and isCanInput
 * together decide where each key goes. Actions every client must see (start, face change, kick) go
 * out as RpcUICallMethodEvent messages that carry this screen's path and the method name to run.
 */
using ExitGames.Client.Photon;
using MiniJSON;
using OPS.Obfuscator.Attribute;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Solvenex
{
    public class UIGameRoom : MonoBehaviour, Observer
    {
        /// <summary>
        /// Found in Awake as the "tips" child of tips_obj, and written by ShowTips.
        /// </summary>
        private TMPro.TextMeshProUGUI tips_text;
        public TMPro.TextMeshProUGUI room_name_text;
        public GameObject tips_obj;
        public List<GameObject> menu_list;
        /// <summary>
        /// The highlighted menu entry, matching Confirm's cases (0 Leave, 1 Dialog, 2 Invite, 3
        /// Start). The value -1 means the row of player slots has focus instead, which only the
        /// room master can reach.
        /// </summary>
        private int current_index = 0;
        /// <summary>
        /// Number of entries that Up and Down cycle through. ChangeLanguage sets it to 4 for the
        /// room master and 3 for everyone else, so other members can never land on Start.
        /// </summary>
        private int menu_count = 0;
        public List<UI_ShowJoinedPlayer> player_list;
        /// <summary>
        /// Hide moves the panel to this point to take it off screen; it does not deactivate the
        /// GameObject.
        /// </summary>
        private Vector3 far_pos = new Vector3(-10000, -10000, 0);
        private Vector3 tar_pos = Vector3.zero;
        /// <summary>
        /// When false, HandleInput and the mouse hooks do nothing. ShowTips, Hide and
        /// RpcReadyStartGame clear it, and only Show sets it again.
        /// </summary>
        private bool isCanInput = false;
        public SameKeyTips kick_tips;
        /// <summary>
        /// Sent as receiver_name in every RPC message this screen broadcasts.
        /// </summary>
        private const string obj_path = "UI_Root/GameRoomUI";
        /// <summary>
        /// When true, keys go to the dialog list (current_index 1) or to the player-slot row
        /// (current_index -1) instead of the main menu.
        /// </summary>
        private bool isSubMenuInput = false;
        private DialogListCtrl dialogListCtrl;
        /// <summary>
        /// Player count written by ReflashPlayerList and read by CheckedIsCanStart.
        /// </summary>
        private int cur_player_num;
        private bool isCanInviteFriend = true;
        /// <summary>
        /// Compares the local player with the room master stored in the room info. That is not
        /// necessarily Photon's master client, because RpcReadyStartGame can move the master client
        /// to a different player.
        /// </summary>
        private bool IsRoomMaster
        {
            get
            {
                return PhotonNetwork.player == PunGameLobbyCtrl.GetRoomInfo_RoomMaster();
            }
        }
        bool isCanStart = false;
        bool isCanReStart = false;
        bool isStartGame = false;
        private DDSystem ddSystem;
        /// <summary>
        /// Caches the sibling and child components the screen uses. It also hands kick_tips this
        /// transform as the object it sends messages to; ChoiceEnd(bool) receives the yes/no answer
        /// and is not called from inside this class.
        /// </summary>
        void Awake()
        {
            // Starting value only; ChangeLanguage overwrites it before any navigation happens.
            menu_count = menu_list.Capacity;
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            tips_text = tips_obj.transform.Find("tips").GetComponent<TMPro.TextMeshProUGUI>();
            dialogListCtrl = transform.Find("DialogList").GetComponent<DialogListCtrl>();
            kick_tips.sendMsgObj = transform;
        }
        /// <summary>
        /// Slot index in the player row, kept between 0 and MaxPlayers-1 by the Left and Right
        /// wrap-around.
        /// </summary>
        int current_selected_player = 0;
        /// <summary>
        /// While true, every key goes to kick_tips until ChoiceEnd clears it.
        /// </summary>
        bool isKickPlayerConfirmInput = false;
        /// <summary>
        /// Copy of the selected slot taken when the confirm dialog opens. ChoiceEnd kicks this slot
        /// even if the selection has moved since.
        /// </summary>
        int currentSelectedKickPlayer = 0;
        /// <summary>
        /// Only the room master evaluates this. In PvE, Start is always available. In other modes
        /// it needs at least two players: with one player in PvP, the Start label turns grey (0.37)
        /// and isCanStart becomes false. The label is the TextMeshPro parent of menu entry 3.
        /// </summary>
        void CheckedIsCanStart()
        {
            if (!IsRoomMaster)
            {
                return;
            }
            if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
                menu_list[3].GetComponentInParent<TMPro.TextMeshProUGUI>().color = Color.white;
                isCanStart = true;
            }
            else
            {
                if (cur_player_num >= 2)
                {
                    menu_list[3].GetComponentInParent<TMPro.TextMeshProUGUI>().color = Color.white;
                    isCanStart = true;
                }
                else
                {
                    isCanStart = false;
                    menu_list[3].GetComponentInParent<TMPro.TextMeshProUGUI>().color = new Color(0.37f, 0.37f, 0.37f, 1);
                }
            }
        }
        /// <summary>
        /// Works out the number of free seats, for example MaxPlayers 4 minus PlayerCount 1 gives
        /// 3. If seats are free and we are not in a platform lobby, the room master creates one,
        /// and the OnCreateLobby callback then publishes its id; other members poll for that id and
        /// join. If we are already in a lobby, inviting is enabled and the master republishes the
        /// id. A full room with no lobby disables invites.
        /// </summary>
        void JoinPaltformLobby()
        {
            int need_other_player_count = PhotonNetwork.room.MaxPlayers - PhotonNetwork.room.PlayerCount;
            if (need_other_player_count > 0 && !NetworkMgr.gameLobbyCtrl.IsInLobby)
            {
                if (IsRoomMaster)
                {
                    NetworkMgr.gameLobbyCtrl.CreateLobby();
                }
                else
                {
                    StartCoroutine(DelayJoinPaltformLobby());
                }
            }
            else if (NetworkMgr.gameLobbyCtrl.IsInLobby)
            {
                SetIsCanInvite(true);
                if (IsRoomMaster)
                {
                    OnCreateLobby();
                }
            }
            else
            {
                SetIsCanInvite(false);
            }
        }
        /// <summary>
        /// Tries every 0.1 s to join the lobby id the master stored in the room info, with no limit
        /// on attempts. It stops once we are in the lobby, which also enables invites, or once
        /// JoinLobby accepts the request; in that second case OnEnterLobby enables invites later.
        /// </summary>
        IEnumerator DelayJoinPaltformLobby()
        {
            while (true)
            {
                if (NetworkMgr.gameLobbyCtrl.IsInLobby)
                {
                    SetIsCanInvite(true);
                    break;
                }
                string lobby_id = PunGameLobbyCtrl.GetLobbyId();
                bool isCan = NetworkMgr.gameLobbyCtrl.JoinLobby(lobby_id);
                if (isCan)
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
        /// <summary>
        /// The created and failed handlers are assigned and replace whatever was there, while
        /// OnEnterLobby is added with +=. Each Register therefore needs exactly one matching
        /// Unregister, or OnEnterLobby fires more than once.
        /// </summary>
        void RegisterGamelobbyCallback()
        {
            NetworkGameLobbyCtrl.OnCreatedLobby = OnCreateLobby;
            NetworkGameLobbyCtrl.OnLobbyCreatedFailed = OnCreateLobbyFailed;
            NetworkGameLobbyCtrl.OnEnterLobby += OnEnterLobby;
        }
        void UnRegisterGamelobbyCallback()
        {
            NetworkGameLobbyCtrl.OnCreatedLobby = null;
            NetworkGameLobbyCtrl.OnLobbyCreatedFailed = null;
            NetworkGameLobbyCtrl.OnEnterLobby -= OnEnterLobby;
        }
        /// <summary>
        /// Stores the platform lobby id in the room info, which is where DelayJoinPaltformLobby on
        /// the other members reads it.
        /// </summary>
        void OnCreateLobby()
        {
            SetIsCanInvite(true);
            PunGameLobbyCtrl.SetLobbyId(NetworkMgr.gameLobbyCtrl.LobbyIdString);
        }
        void OnCreateLobbyFailed()
        {
            SetIsCanInvite(false);
        }
        void OnEnterLobby()
        {
            SetIsCanInvite(true);
        }
        /// <summary>
        /// Hides every slot, then fills slot i with PhotonNetwork.playerList[i], so slot order
        /// follows Photon's player array. Kick and face change find players through each slot's
        /// PlayerID. Only the local player's slot shows the change-face tip. Afterwards it rechecks
        /// Start, and while in a platform lobby it turns invites off once the room is full, for
        /// example 4 of 4 players.
        /// </summary>
        void ReflashPlayerList()
        {
            if (PhotonNetwork.inRoom == false)
            {
                return;
            }
            int player_count = PhotonNetwork.playerList.Length;
            cur_player_num = player_count;
            foreach (var player in player_list)
            {
                player.HidePlayer();
                player.HideJoinTips();
            }
            for (int i = 0; i < player_count; i++)
            {
                var p = PhotonNetwork.playerList[i];
                if (player_list[i].IsHadPlayer() == false)
                {
                    player_list[i].ShowPlayer(PunGameLobbyCtrl.GetPlayerInfo_PlayerSeed(p.ID), PunGameLobbyCtrl.GetPlayerInfo_NickName(p.ID), p.ID, true);
                }
                if (player_list[i].IsPlayer(PhotonNetwork.player.ID))
                {
                    player_list[i].ShowChangeFaceTips();
                }
                else
                {
                    player_list[i].HideChangeFaceTips();
                }
            }
            CheckedIsCanStart();
            if (NetworkMgr.gameLobbyCtrl.IsInLobby)
            {
                if (player_count >= PhotonNetwork.room.MaxPlayers)
                {
                    SetIsCanInvite(false);
                }
                else
                {
                    SetIsCanInvite(true);
                }
            }
        }
        /// <summary>
        /// Works in three layers. The isCanInput gate comes first. Next comes the sub-menu: either
        /// the dialog list, or the player row together with its kick-confirm dialog. The main menu
        /// comes last.
        /// </summary>
        public void HandleInput(InputController.KeyType input)
        {
            if (isCanInput == false)
            {
                return;
            }
            if (isSubMenuInput == true)
            {
                // The dialog list opened by ShowDialog keeps focus until GetControl clears
                // isSubMenuInput.
                if (current_index == 1)
                {
                    dialogListCtrl.HandleInput(input);
                }
                else if (current_index == -1)
                {
                    if (isKickPlayerConfirmInput)
                    {
                        kick_tips.HandleInput(input);
                    }
                    else
                    {
                        switch (input)
                        {
                            case InputController.KeyType.Dialog_show:
                                break;
                            case InputController.KeyType.Voice_Chat:
                                break;
                            case InputController.KeyType.Up:
                                break;
                            case InputController.KeyType.Down:
                                // Leaving the player row downward lands on the last menu entry
                                // (menu_count - 1), which is Start for the room master.
                                ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                                isSubMenuInput = false;
                                current_index = menu_count - 1;
                                ShowSelected();
                                HideAllSelectedPlayer();
                                break;
                            case InputController.KeyType.Left:
                                ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                                // Wraps from the first slot to the last, for example 0 becomes 3
                                // in a four-player room.
                                if (current_selected_player == 0)
                                {
                                    current_selected_player = PhotonNetwork.room.MaxPlayers - 1;
                                }
                                else
                                {
                                    current_selected_player--;
                                }
                                Debug.LogWarning(current_index);
                                ShowSelectedPlayer();
                                break;
                            case InputController.KeyType.Right:
                                ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                                // Wraps forward through the modulo, for example (3 + 1) % 4 = 0.
                                current_selected_player++;
                                current_selected_player %= PhotonNetwork.room.MaxPlayers;
                                Debug.LogWarning(current_index);
                                ShowSelectedPlayer();
                                break;
                            case InputController.KeyType.PickUp:
                                ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                                // Opens the confirm dialog only if the selected slot holds a
                                // player other than ourselves.
                                KickPlayer();
                                break;
                            case InputController.KeyType.EXIT:
                                ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                                isSubMenuInput = false;
                                // EXIT leaves the player row and puts focus on Leave (index 0).
                                current_index = 0;
                                ShowSelected();
                                HideAllSelectedPlayer();
                                break;
                            case InputController.KeyType.SP_ATK:
                            case InputController.KeyType.TAB:
                                // SP_ATK and TAB reroll the local player's face in both the
                                // sub-menu layer and the main-menu layer.
                                ChangeFace();
                                break;
                        }
                    }
                }
            }
            else
            {
                switch (input)
                {
                    case InputController.KeyType.Up:
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        if (IsRoomMaster)
                        {
                            // Moves up with wrap-around. For the room master, wrapping to 0 enters
                            // the player row instead of landing on Leave: with menu_count 4, the
                            // step from 3 goes to 0 and becomes -1 with slot 0 selected.
                            // ShowSelected then clears every menu highlight.
                            current_index = ((current_index + 1) % menu_count);
                            if (current_index == 0)
                            {
                                current_index = -1;
                                isSubMenuInput = true;
                                current_selected_player = 0;
                                ShowSelectedPlayer();
                            }
                        }
                        else
                        {
                            // For other members the wrap lands on Leave, for example with
                            // menu_count 3 the step from 2 goes to 0.
                            current_index = ((current_index + 1) % menu_count);
                        }
                        ShowSelected();
                        break;
                    case InputController.KeyType.Down:
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        HideAllSelectedPlayer();
                        // Index 0 wraps to the last entry; otherwise the index decreases by one.
                        if (current_index == 0)
                        {
                            current_index = menu_count - 1;
                        }
                        else
                        {
                            current_index--;
                        }
                        ShowSelected();
                        break;
                    case InputController.KeyType.Left:
                        break;
                    case InputController.KeyType.Right:
                        break;
                    case InputController.KeyType.PickUp:
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                        Confirm();
                        break;
                    case InputController.KeyType.Width_Normal:
                        break;
                    case InputController.KeyType.Width_Black:
                        break;
                    case InputController.KeyType.Width_White:
                        break;
                    case InputController.KeyType.Width_Tall:
                        break;
                    case InputController.KeyType.EXIT:
                        break;
                    case InputController.KeyType.Music_turn_up:
                        break;
                    case InputController.KeyType.Music_turn_down:
                        break;
                    case InputController.KeyType.Sound_effect_turn_up:
                        break;
                    case InputController.KeyType.Sound_effect_turn_down:
                        break;
                    case InputController.KeyType.Music_turn_off:
                        break;
                    case InputController.KeyType.Dialog_show:
                        break;
                    case InputController.KeyType.BGSelect_up:
                        break;
                    case InputController.KeyType.BGSelect_down:
                        break;
                    case InputController.KeyType.Voice_Chat:
                        break;
                    case InputController.KeyType.SP_ATK:
                    case InputController.KeyType.TAB:
                        ChangeFace();
                        break;
                }
            }
        }
        /// <summary>
        /// The value -1 matches no case, so Confirm does nothing while the player row has focus.
        /// </summary>
        void Confirm()
        {
            switch (current_index)
            {
                case 3: //开始游戏
                    StartGame();
                    break;
                case 2: //邀请好友
                    InviteFirend();
                    break;
                case 1: //查看常用对话
                    ShowDialog();
                    break;
                case 0: //离开房间
                    BackToMenu(UITextCtrl.Instance.leaving_room_str[GameSettingMgr.singleton.language]);
                    break;
            }
        }
        /// <summary>
        /// Only PvE can continue from a record. Every room member's (unique id, level) pair from
        /// the room info must match a record in the local offline data, and the current stage name
        /// must be set and must not be "LoadData" or "SteamGameLobby". If one of two players has no
        /// matching record, the result is false.
        /// </summary>
        bool IsCanReStart()
        {
            if (GameSettingMgr.singleton.gameMode != GameMode.PVE)
            {
                return false;
            }
            bool isCanRead = true;
            foreach (var user in PhotonNetwork.playerList)
            {
                string uniqueId = PunGameLobbyCtrl.GetPlayerInfo_UniqueId(user.ID);
                int level = PunGameLobbyCtrl.GetPlayerInfo_Level(user.ID);
                bool isHad = false;
                foreach (var record in OffLineDataMgr.singleton.gameRecordDataList)
                {
                    if (record.user_unique_id == uniqueId && record.record_level == level)
                    {
                        isHad = true;
                        break;
                    }
                }
                if (isHad == false)
                {
                    isCanRead = false;
                    break;
                }
            }
            if (OffLineDataMgr.singleton.cur_stage_name == null || OffLineDataMgr.singleton.cur_stage_name.Equals("LoadData") || OffLineDataMgr.singleton.cur_stage_name.Equals("SteamGameLobby"))
            {
                isCanRead = false;
            }
            return isCanRead;
        }
        bool IsCanJoinGame()
        {
            if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Only the room master can start, and PvP is refused with a single player.
        /// StopAllCoroutines also ends CreateRoomTimer and any lobby retry loop. The room is hidden
        /// and closed so nobody can join during loading. In Photon, AutoCleanUp removes a leaving
        /// player's networked objects, so it is on for PvE and off for other modes. The chosen
        /// client id and the restart decision are broadcast to every client, including this one.
        /// </summary>
        void StartGame()
        {
            if (IsRoomMaster)
            {
                if (GameSettingMgr.singleton.gameMode != GameMode.PVE && PhotonNetwork.room.PlayerCount == 1)
                {
                    return;
                }
                StopAllCoroutines();
                PhotonNetwork.room.IsVisible = false;
                PhotonNetwork.room.IsOpen = false;
                if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
                {
                    PhotonNetwork.room.AutoCleanUp = true;
                }
                else
                {
                    PhotonNetwork.room.AutoCleanUp = false;
                }
                int bestClientId = GetBestClientId();
                PunGameLobbyCtrl.SetRoomInfo_RoomMaster(PunGameLobbyCtrl.GetRoomInfo_RoomMaster().ID);

                UICallMethodEventMessage evnt = new UICallMethodEventMessage();
                evnt.method_name = "RpcReadyStartGame";
                evnt.receiver_name = obj_path;
                evnt.int_para = bestClientId;
                // The restart decision is computed once on the room master and carried in
                // bool_para, so every client takes the same branch in StartLoadScene.
                evnt.bool_para = IsCanReStart();
                UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, evnt);
            }
        }
        /// <summary>
        /// Runs on every client. It blocks input and marks the game as starting. If the current
        /// master client is not the chosen one, the current master asks the server to switch, and
        /// every client also sets the new master in its local peer straight away. It then goes on
        /// to StartLoadScene.
        /// </summary>
        void RpcReadyStartGame(UICallMethodEventMessage evnt)
        {
            isCanReStart = evnt.bool_para;
            isCanInput = false;
            isStartGame = true;
            int shouldBeNewMaster = evnt.int_para;
            Debug.Log(shouldBeNewMaster);
            if (PhotonNetwork.room.MasterClientId != shouldBeNewMaster)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    PhotonNetwork.SetMasterClient(PhotonNetwork.GetPlayer(shouldBeNewMaster));
                    PhotonNetwork.networkingPeer.SetMasterClient(shouldBeNewMaster, false);
                }
                else
                {
                    PhotonNetwork.networkingPeer.SetMasterClient(shouldBeNewMaster, false);
                }
            }
            StartLoadScene();
        }
        /// <summary>
        /// Picks the member with the highest FPS reported in the player info. Starting from
        /// int.MinValue means any reported value wins, and on a tie the earlier player keeps the
        /// lead. A remote winner gives way to the current master client when the two differ by less
        /// than 2: master at 58 and other at 59 keeps the master, while other at 70 wins. If the
        /// winner is the local player, that master preference does not apply.
        /// </summary>
        int GetBestClientId()
        {
            float max_fps = int.MinValue;
            var max_fps_player = PhotonNetwork.masterClient;
            foreach (var client in PhotonNetwork.playerList)
            {
                var fps = PunGameLobbyCtrl.GetPlayerInfo_FPS(client.ID);
                if (fps > max_fps)
                {
                    max_fps = fps;
                    max_fps_player = client;
                }
            }
            var master_fps = PunGameLobbyCtrl.GetPlayerInfo_FPS(PhotonNetwork.masterClient.ID);
            if (max_fps_player != PhotonNetwork.player && Mathf.Abs(master_fps - max_fps) < 2)
            {
                max_fps_player = PhotonNetwork.masterClient;
            }
            Debug.LogWarning("max_fps_player.ID " + max_fps_player.ID);
            return max_fps_player.ID;
        }
        /// <summary>
        /// Reads the room's "curScn" property, which may be an int build index or a string scene
        /// name. It returns if that scene is already active, and otherwise loads it with
        /// PhotonNetwork.LoadLevel using the matching overload.
        /// </summary>
        public void JoinPVPGame()
        {
            for (int i = 0; i < player_list.Count; i++)
            {
                if (player_list[i].IsHadPlayer())
                {
                    int player_id = player_list[i].PlayerID;
                }
            }
            object scene = null;
            if (PhotonNetwork.room.CustomProperties.ContainsKey("curScn"))
            {
                scene = PhotonNetwork.room.CustomProperties["curScn"];
                if (scene is int)
                {
                    if (SceneManagerHelper.ActiveSceneBuildIndex == (int)scene)
                    {
                        return;
                    }
                }
                if (scene is string)
                {
                    if (SceneManagerHelper.ActiveSceneName != null && SceneManagerHelper.ActiveSceneName.Equals((string)scene))
                    {
                        return;
                    }
                }
            }
            Debug.LogWarning(scene);
            if (scene is int)
            {
                PhotonNetwork.LoadLevel((int)scene);
            }
            else
            {
                PhotonNetwork.LoadLevel((string)scene);
            }
        }
        /// <summary>
        /// Covers the screen, waits 3 s, then loads the given scene by build index if it is an int
        /// and by name otherwise.
        /// </summary>
        IEnumerator DelayChangeToPVPScene(object scene)
        {
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.Null);
            yield return new WaitForSeconds(3);
            if (scene is int)
            {
                PhotonNetwork.LoadLevel((int)scene);
            }
            else
            {
                PhotonNetwork.LoadLevel((string)scene);
            }
        }
        /// <summary>
        /// Runs on every client once the start RPC arrives. It lengthens the peer's disconnect
        /// timeout to 20000 (milliseconds in Photon's peer), clears the stage's per-client load
        /// flags, and resets the controller list to a single Controller_1.
        /// </summary>
        void StartLoadScene()
        {
            PhotonNetwork.networkingPeer.DisconnectTimeout = 20000;
            ddSystem.stageCtrl.ResetEveryClientsLoadSceneOverTag();
            GameSettingMgr.singleton.type_list = new List<ControllerType>();
            GameSettingMgr.singleton.type_list.Add(ControllerType.Controller_1);
            // Continue from a record: MaxPlayers shrinks to the current head count so the room
            // matches who is present. A single player is switched to single-player mode and the
            // rest to online mode. The reconnect scene then loads.
            if (isCanReStart)
            {
                int player_count = PhotonNetwork.room.PlayerCount;
                if (player_count == 1)
                {
                    PhotonNetwork.room.MaxPlayers = player_count;
                    GameSettingMgr.singleton.player_num = player_count;
                    GameSettingMgr.singleton.gameType = GameType.SingelPlayer;
                }
                else
                {
                    PhotonNetwork.room.MaxPlayers = player_count;
                    GameSettingMgr.singleton.player_num = player_count;
                    GameSettingMgr.singleton.gameType = GameType.OnlineMutilPlayer;
                    NetworkMgr.gameLobbyCtrl.StartGame();
                }
                if (GameSettingMgr.singleton.gameMode != GameMode.PVE)
                {
                    OffLineDataMgr.singleton.SavePlayerData();
                }
                StartCoroutine(DelayLoadReconnectSceneSetTips());
            }
            else
            {
                Debug.LogWarning("Start game player count" + PhotonNetwork.room.PlayerCount);
                // Fresh start with one member: the game is forced to single-player PvE and moved
                // into a local offline room by SinglePlayerLoadScene.
                if (PhotonNetwork.room.PlayerCount == 1)
                {
                    PhotonNetwork.room.MaxPlayers = 1;
                    GameSettingMgr.singleton.player_num = 1;
                    GameSettingMgr.singleton.gameType = GameType.SingelPlayer;
                    GameSettingMgr.singleton.gameMode = GameMode.PVE;
                    StartCoroutine(SinglePlayerLoadScene());
                }
                else
                {
                    GameSettingMgr.singleton.player_num = PhotonNetwork.room.PlayerCount;
                    GameSettingMgr.singleton.gameType = GameType.OnlineMutilPlayer;
                    NetworkMgr.gameLobbyCtrl.StartGame();
                    // Online PvE simply covers the screen with the LoadDataOnline transition.
                    if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
                    {

                        UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.LoadDataOnline);
                    }
                    else
                    {
                        // In PvP, every remote player in a slot gets a new GameRecordData in its
                        // TagObject with record index 0, its unique id and its Photon id. The
                        // local player's TagObject must already hold a GameRecordData, which only
                        // has its Photon id updated. Player seeds are stored by slot index.
                        for (int i = 0; i < player_list.Count; i++)
                        {
                            if (player_list[i].IsHadPlayer())
                            {
                                int player_id = player_list[i].PlayerID;
                                var photon_player = PhotonNetwork.GetPlayer(player_id);
                                if (photon_player.IsLocal == false)
                                {
                                    GameRecordData gamedata = new GameRecordData();
                                    gamedata.record_index = 0;
                                    gamedata.user_unique_id = PunGameLobbyCtrl.GetPlayerInfo_UniqueId(player_id);
                                    gamedata.photonPlayerId = photon_player.ID;
                                    photon_player.TagObject = gamedata;
                                }
                                else
                                {
                                    GameRecordData gamedata = (GameRecordData)photon_player.TagObject;
                                    gamedata.photonPlayerId = player_id;
                                }
                                GameSettingMgr.singleton.player_seed_list[i] = PunGameLobbyCtrl.GetPlayerInfo_PlayerSeed(player_id);
                            }
                        }
                        OffLineDataMgr.singleton.SavePlayerData();
                        UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.StartPVPMode);
                    }
                    // Updates the saved recent-player list, stored as JSON
                    // {"RecentPlayerList":[{"NickName","UniqueId"}]}. It drops entries with an
                    // illegal unique id or belonging to a current room member, trims the oldest
                    // entries from the front, and appends the other current members.
                    string recent_player_list = GameDataPersistance.GetRecentPlayerList();
                    var json_root = Json.Deserialize(recent_player_list) as Dictionary<string, object>;
                    var list = json_root["RecentPlayerList"] as List<object>;
                    var remove_list = new List<object>();
                    for (int i = 0; i < list.Count; i++)
                    {
                        var u = list[i] as Dictionary<string, object>;
                        var unique_id = Convert.ToString(u["UniqueId"]);
                        if (NetworkMgr.gameLobbyCtrl.IsLegalUniqueId(unique_id) == false)
                        {
                            remove_list.Add(u);
                            continue;
                        }
                        foreach (var p in PhotonNetwork.playerList)
                        {
                            if (p == PhotonNetwork.player)
                            {
                                continue;
                            }
                            var this_unique_id = PunGameLobbyCtrl.GetPlayerInfo_UniqueId(p.ID);
                            if (unique_id == this_unique_id)
                            {
                                remove_list.Add(u);
                                break;
                            }
                        }

                    }
                    // Removes the collected entries by reference; this is done after the scan so
                    // the list is not changed while it is being iterated.
                    for (int i = remove_list.Count - 1; i >= 0; i--)
                    {
                        list.Remove(remove_list[i]);
                    }
                    // The trim counts the local player too. For example, with 7 kept entries and 3
                    // players, surplus is 7 + 3 - 8 = 2, so indices 1 and 0 are removed. Adding
                    // the 2 other members then gives 7 entries.
                    int surplus = list.Count + PhotonNetwork.playerList.Length - 8;
                    if (surplus > 0)
                    {
                        for (int i = surplus - 1; i >= 0; i--)
                        {
                            list.RemoveAt(i);
                        }
                    }
                    foreach (var p in PhotonNetwork.playerList)
                    {
                        if (p == PhotonNetwork.player)
                        {
                            continue;
                        }
                        var nick_name = PunGameLobbyCtrl.GetPlayerInfo_NickName(p.ID);
                        var unique_id = PunGameLobbyCtrl.GetPlayerInfo_UniqueId(p.ID);
                        var recent_player = new Dictionary<string, string>();
                        recent_player.Add("NickName", nick_name);
                        recent_player.Add("UniqueId", unique_id);
                        list.Add(recent_player);
                    }
                    recent_player_list = Json.Serialize(json_root);
                    GameDataPersistance.SaveRecentPlayerList(recent_player_list);
                }
            }
            // Shared by every branch: it leaves the Photon lobby, stops input and drops the room
            // and lobby callbacks, so events during loading no longer reach this screen.
            PhotonNetwork.LeaveLobby();
            InputListeningSub.GetInstance().removeObserver(this);
            PunGameLobbyCtrl.PhotonRoomMerberEnterOrLeave = null;
            PunGameLobbyCtrl.PhotonRoomMasterSwitch -= PhotonRoomMasterSwitch;
            PunGameLobbyCtrl.DisconnectedFromPhoton = null;
            PunGameLobbyCtrl.PhotonRoomCustomRoomPropertiesChanged = null;
            UnRegisterGamelobbyCallback();
        }
        /// <summary>
        /// Waits a frame before and after setting the loading tip. It then stops Photon and polls
        /// every 0.1 s until it is disconnected and out of any room. Finally it switches to offline
        /// mode, where CreateRoom works locally, and creates a room named "LocalRoom" plus 0–9999
        /// before starting the LoadDataOnline transition.
        /// </summary>
        IEnumerator SinglePlayerLoadScene()
        {
            yield return new WaitForEndOfFrame();
            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.record_load_str[GameSettingMgr.singleton.language], Color.white);
            yield return new WaitForEndOfFrame();
            PunGameLobbyCtrl.StopPhoton();
            yield return new WaitForSeconds(0.1f);
            PhotonNetwork.offlineMode = false;
            while (PhotonNetwork.connected || PhotonNetwork.inRoom)
            {
                yield return new WaitForSeconds(0.1f);
            }
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("LocalRoom" + UnityEngine.Random.Range(0, 10000));
            yield return new WaitForEndOfFrame();
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.LoadDataOnline);
        }
        /// <summary>
        /// Shows the record-loading tip 1.5 s after starting.
        /// </summary>
        IEnumerator ClientDelayLoadRecordSetTips()
        {
            yield return new WaitForSeconds(1.5f);
            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.record_load_str[GameSettingMgr.singleton.language], Color.white);
        }
        /// <summary>
        /// Covers the screen with the reconnect transition and waits 1.5 s. A single player is
        /// moved into a local offline room in the same way as SinglePlayerLoadScene, while an
        /// online game keeps its connection. Both then load "ReconnectScene".
        /// </summary>
        IEnumerator DelayLoadReconnectSceneSetTips()
        {
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.ReconnectScene);
            yield return new WaitForSeconds(1.5f);
            switch (GameSettingMgr.singleton.gameType)
            {
                case GameType.SingelPlayer:
                    PunGameLobbyCtrl.StopPhoton();
                    yield return new WaitForSeconds(0.1f);
                    PhotonNetwork.offlineMode = false;
                    while (PhotonNetwork.connected || PhotonNetwork.inRoom)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    PhotonNetwork.offlineMode = true;
                    PhotonNetwork.CreateRoom("LocalRoom" + UnityEngine.Random.Range(0, 10000));
                    break;
                case GameType.OnlineMutilPlayer:
                    break;
            }
            PhotonNetwork.LoadLevel("ReconnectScene");
        }
        /// <summary>
        /// Does nothing while invites are disabled, for example when the room is full or no
        /// platform lobby exists.
        /// </summary>
        void InviteFirend()
        {
            if (isCanInviteFriend)
            {
                NetworkMgr.gameLobbyCtrl.InviteFriend();
            }
        }
        /// <summary>
        /// Keeps the platform lobby's joinable state in step with the invite flag, and greys the
        /// Invite label (0.317) when invites are off.
        /// </summary>
        public void SetIsCanInvite(bool isCan)
        {
            isCanInviteFriend = isCan;
            NetworkMgr.gameLobbyCtrl.SetLobbyJoinable(isCan);
            if (isCan)
            {
                menu_list[2].transform.parent.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
            }
            else
            {
                menu_list[2].transform.parent.GetComponent<TMPro.TextMeshProUGUI>().color = new Color(0.317f, 0.317f, 0.317f);
            }
        }
        /// <summary>
        /// current_index stays 1, so HandleInput keeps routing keys to the dialog list.
        /// </summary>
        void ShowDialog()
        {
            isSubMenuInput = true;
            dialogListCtrl.Show();
        }
        /// <summary>
        /// Gives keys back to the main menu and leaves current_index unchanged.
        /// </summary>
        public void GetControl()
        {
            isSubMenuInput = false;
        }
        /// <summary>
        /// The room master's idle timer was started by name, which is why the string form of
        /// StopCoroutine can stop it.
        /// </summary>
        void BackToMenu(string tips)
        {
            if (IsRoomMaster)
            {
                StopCoroutine("CreateRoomTimer");
            }
            StartCoroutine(BackToMenuTimer(tips));
        }
        /// <summary>
        /// ShowTips also blocks input. The coroutine leaves the Photon room and the platform lobby,
        /// waits at least 1 s and until we are out of the room, then rejoins the Photon lobby if
        /// needed. It waits for the lobby only if JoinLobby accepted the request, and it has no
        /// timeout, before returning to the lobby screen.
        /// </summary>
        IEnumerator BackToMenuTimer(string tips)
        {
            ShowTips(tips, Color.white);
            yield return new WaitForEndOfFrame();
            PunGameLobbyCtrl.LeaveRoom();
            NetworkMgr.gameLobbyCtrl.LeaveLobby();
            yield return new WaitForSeconds(1);
            while (PhotonNetwork.inRoom)
            {
                yield return new WaitForEndOfFrame();
            }
            bool isCanJoin = false;
            if (PhotonNetwork.insideLobby == false)
            {
                isCanJoin = PhotonNetwork.JoinLobby();
            }
            if (isCanJoin)
            {
                while (PhotonNetwork.insideLobby == false)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            Debug.LogWarning("isCanJoin" + isCanJoin);
            Hide();
        }
        /// <summary>
        /// Fires when someone joins or leaves. ChangeLanguage comes first because it sets
        /// menu_count and whether Start is shown.
        /// </summary>
        void PhotonRoomMerberEnterOrLeave(PhotonPlayer player)
        {
            UnityEngine.Debug.LogWarning("PhotonRoomMerberEnterOrLeave ");
            ChangeLanguage();
            ReflashPlayerList();
        }
        /// <summary>
        /// A new master may now have to create the platform lobby or publish its id. If the local
        /// client has become the master client, it publishes its ping to the room info and starts
        /// its own idle timer.
        /// </summary>
        void PhotonRoomMasterSwitch(PhotonPlayer player)
        {
            ChangeLanguage();
            ReflashPlayerList();
            JoinPaltformLobby();
            if (PhotonNetwork.isMasterClient)
            {
                PunGameLobbyCtrl.SetRoomInfo_Ping();
                StartCoroutine("CreateRoomTimer");
            }
        }
        /// <summary>
        /// Also used as the fallback when the lobby rejoin times out in CreateRoomTimer and
        /// BeKickBackToMenuTimer.
        /// </summary>
        void DisconnectedFromPhoton()
        {
            BackToMenu(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language]);
        }
        void PhotonRoomCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable table)
        {
            IsCanJoinGame();
        }
        /// <summary>
        /// Picks a random seed, with Random.Range's upper bound exclusive, and stores it in the
        /// local player's info so later refreshes show the same face. It then broadcasts the seed
        /// with the local player id as a string so every client redraws that slot.
        /// </summary>
        void ChangeFace()
        {
            UICallMethodEventMessage evnt = new UICallMethodEventMessage();
            evnt.method_name = "RpcChangeFace";
            evnt.receiver_name = obj_path;
            int playerSeed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
            evnt.int_para = playerSeed;
            evnt.string_para = PhotonNetwork.player.ID.ToString();
            PunGameLobbyCtrl.SetPlayerInfo_PlayerSeed(playerSeed);
            UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, evnt);
        }
        /// <summary>
        /// Updates every slot whose player id matches the sender's id.
        /// </summary>
        void RpcChangeFace(UICallMethodEventMessage evnt)
        {
            int playerSeed = evnt.int_para;
            int player_id = int.Parse(evnt.string_para);
            foreach (var player in player_list)
            {
                if (player.IsPlayer(player_id))
                {
                    player.ChangeFace(playerSeed);
                }
            }
        }
        /// <summary>
        /// Showing a tip always blocks input; the tip stays until Hide moves it away.
        /// </summary>
        void ShowTips(string tips_str, Color color)
        {
            isCanInput = false;
            tips_obj.SetActive(true);
            tips_obj.transform.localPosition = new Vector3(0, -100f, 0);
            tips_text.text = tips_str;
            tips_text.color = color;
        }
        /// <summary>
        /// Activates only the highlight object at current_index. With -1 (player row), every
        /// highlight is off.
        /// </summary>
        void ShowSelected()
        {
            for (int i = 0; i < menu_count; i++)
            {
                if (i == current_index)
                {
                    menu_list[i].gameObject.SetActive(true);
                }
                else
                {
                    menu_list[i].gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Resets focus and enables input. The room name shown is passed through the chat word
        /// filter with the room master's unique id. Enter/leave, disconnect and property callbacks
        /// are assigned, replacing earlier ones, while master switch is added with +=. Invites
        /// start disabled until JoinPaltformLobby or a lobby callback turns them on. The room
        /// master also starts the 4-minute idle timer.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            transform.localPosition = tar_pos;
            current_index = 0;
            isCanInput = true;

            string tips = UITextCtrl.Instance.room_name_str[GameSettingMgr.singleton.language] + " : " + PhotonNetwork.room.Name;
            tips = NetworkMgr.sensitiveWordFilter.FilterSensitiveWord_Chat(tips, PunGameLobbyCtrl.GetPlayerInfo_UniqueId(PunGameLobbyCtrl.GetRoomInfo_RoomMaster().ID));
            room_name_text.text = tips;
            // Four fixed slot positions, so player_list can have at most four entries.
            List<Vector3> player_pos = new List<Vector3>();
            player_pos.Add(new Vector3(-690f, 137f, 0));
            player_pos.Add(new Vector3(-230f, 137f, 0));
            player_pos.Add(new Vector3(230f, 137f, 0));
            player_pos.Add(new Vector3(690f, 137f, 0));
            for (int i = 0; i < player_list.Count; i++)
            {
                player_list[i].HidePlayer();
                player_list[i].Show(player_pos[i]);
            }
            ChangeLanguage();
            ShowSelected();
            PunGameLobbyCtrl.PhotonRoomMerberEnterOrLeave = PhotonRoomMerberEnterOrLeave;
            PunGameLobbyCtrl.PhotonRoomMasterSwitch += PhotonRoomMasterSwitch;
            PunGameLobbyCtrl.DisconnectedFromPhoton = DisconnectedFromPhoton;
            PunGameLobbyCtrl.PhotonRoomCustomRoomPropertiesChanged = PhotonRoomCustomRoomPropertiesChanged;
            ReflashPlayerList();
            SetIsCanInvite(false);
            RegisterGamelobbyCallback();
            // Puts the input controller into listener mode, so key presses reach this screen
            // through onNotify.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
            InputListeningSub.GetInstance().addObserver(this);
            CheckedIsCanStart();
            JoinPaltformLobby();
            if (IsRoomMaster)
            {
                StartCoroutine("CreateRoomTimer");
            }
        }
        /// <summary>
        /// Re-evaluates the Start label 2 s after a check, showing "continue" when a record can be
        /// resumed and "start" otherwise.
        /// </summary>
        IEnumerator CheckIsCanReStartTimer()
        {
            yield return new WaitForSeconds(2);
            if (IsCanReStart())
            {
                menu_list[3].GetComponentInParent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.continues_str[GameSettingMgr.singleton.language];
            }
            else
            {
                menu_list[3].GetComponentInParent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.start_str[GameSettingMgr.singleton.language];
            }
        }
        /// <summary>
        /// Sets the label immediately, then replaces any pending delayed recheck by stopping and
        /// restarting it by name, so at most one is waiting.
        /// </summary>
        void CheckIsCanReStart()
        {
            if (IsCanReStart())
            {
                menu_list[3].GetComponentInParent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.continues_str[GameSettingMgr.singleton.language];
            }
            else
            {
                menu_list[3].GetComponentInParent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.start_str[GameSettingMgr.singleton.language];
            }
            StopCoroutine("CheckIsCanReStartTimer");
            StartCoroutine("CheckIsCanReStartTimer");
        }
        /// <summary>
        /// After 240 s (60 × 4) of the master waiting, it shows a red tip for 3 s and leaves the
        /// room and the platform lobby. It then waits until it is out of the room and rejoins the
        /// Photon lobby. If the lobby is not reached within 10 s of frame time, it falls back to
        /// the disconnect path; otherwise it returns to the lobby screen. StartGame and BackToMenu
        /// stop it.
        /// </summary>
        IEnumerator CreateRoomTimer()
        {
            Debug.LogWarning("CreateRoomTimer");
            yield return new WaitForSeconds(60 * 4);
            isCanInput = false;
            ShowTips(UITextCtrl.Instance.wait_to_long_and_exit_str[GameSettingMgr.singleton.language], Color.red);
            yield return new WaitForSeconds(3);
            PunGameLobbyCtrl.LeaveRoom();
            NetworkMgr.gameLobbyCtrl.LeaveLobby();
            ShowTips(UITextCtrl.Instance.leaving_room_str[GameSettingMgr.singleton.language], Color.white);
            yield return new WaitForSeconds(1);
            while (PhotonNetwork.inRoom)
            {
                yield return new WaitForEndOfFrame();
            }
            if (PhotonNetwork.insideLobby == false)
            {
                PhotonNetwork.JoinLobby();
            }
            float timer = 10;
            while (PhotonNetwork.insideLobby == false)
            {
                timer -= Time.deltaTime;
                if (timer < 0)
                {
                    DisconnectedFromPhoton();
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
            Hide();
        }
        /// <summary>
        /// Besides refreshing the label texts, it decides the menu shape. The room master gets
        /// Start visible with its restart label checked and menu_count 4; others get Start hidden
        /// and menu_count 3. Unless a sub-menu has focus, the highlight resets to Invite (2).
        /// </summary>
        void ChangeLanguage()
        {
            menu_list[0].GetComponentInParent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.exit_str[GameSettingMgr.singleton.language];
            menu_list[1].GetComponentInParent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.show_dialog_str[GameSettingMgr.singleton.language];
            menu_list[2].GetComponentInParent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.invite_str[GameSettingMgr.singleton.language];

            if (IsRoomMaster)
            {
                menu_list[3].transform.parent.gameObject.SetActive(true);
                CheckIsCanReStart();
                menu_count = 4;
                if (isSubMenuInput == false)
                {
                    current_index = 2;
                }
            }
            else
            {
                menu_count = 3;
                menu_list[3].transform.parent.gameObject.SetActive(false);
                if (isSubMenuInput == false)
                {
                    current_index = 2;
                }
            }
            KeyTipsUI voiceTips = transform.Find("KeyTips_VoiceTips").GetComponent<KeyTipsUI>();
            voiceTips.tips_str = UITextCtrl.Instance.openOrCloseMic;
            voiceTips.ShowInMenu(false, false);
        }
        /// <summary>
        /// Moves the panel and its tip off screen and shows the game lobby with a refreshed room
        /// list. It removes the input observer, the enter/leave and master-switch handlers, and the
        /// platform lobby callbacks.
        /// </summary>
        void Hide()
        {
            tips_obj.SetActive(false);
            tips_obj.transform.localPosition = new Vector3(-10000, -10000, 0);
            transform.localPosition = far_pos;
            isCanInput = false;
            UIMgr.Instance.gameLobbyUI.Show();
            UIMgr.Instance.gameLobbyUI.UpdateRoomList();
            InputListeningSub.GetInstance().removeObserver(this);
            PunGameLobbyCtrl.PhotonRoomMerberEnterOrLeave = null;
            PunGameLobbyCtrl.PhotonRoomMasterSwitch -= PhotonRoomMasterSwitch;
            UnRegisterGamelobbyCallback();
        }
        /// <summary>
        /// Ignored while the dialog list has focus (sub-menu with index 1). From the player row,
        /// hovering a menu entry moves focus back to the menu.
        /// </summary>
        public void OnOverMenu(int index)
        {
            if (isCanInput == false)
            {
                return;
            }
            if (isSubMenuInput == true && current_index != -1)
            {
                return;
            }
            isSubMenuInput = false;
            HideAllSelectedPlayer();
            current_index = index;
            ShowSelected();
        }
        /// <summary>
        /// Uses the same guards as hovering, then selects the entry and runs Confirm on it
        /// immediately.
        /// </summary>
        public void OnClickMenu(int index)
        {
            if (isCanInput == false)
            {
                return;
            }
            if (isSubMenuInput == true && current_index != -1)
            {
                return;
            }
            HideAllSelectedPlayer();
            current_index = index;
            ShowSelected();
            Confirm();
        }
        /// <summary>
        /// Only the room master can focus the player row; hovering a slot selects it and clears the
        /// menu highlight.
        /// </summary>
        public void OnOverPlayer(int index)
        {
            if (isCanInput == false)
            {
                return;
            }
            if (IsRoomMaster == false)
            {
                return;
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            current_selected_player = index;
            isSubMenuInput = true;
            current_index = -1;
            ShowSelectedPlayer();
            ShowSelected();
        }
        /// <summary>
        /// Only the room master can click a slot. KickPlayer decides whether the confirm dialog
        /// opens.
        /// </summary>
        public void OnClickPlayer(int index)
        {
            if (isCanInput == false)
            {
                return;
            }
            if (IsRoomMaster == false)
            {
                return;
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
            current_selected_player = index;
            KickPlayer();
        }
        /// <summary>
        /// Loops up to MaxPlayers, so player_list needs at least that many slots.
        /// </summary>
        void ShowSelectedPlayer()
        {
            for (int i = 0; i < PhotonNetwork.room.MaxPlayers; i++)
            {
                if (i == current_selected_player)
                {
                    player_list[i].ShowSelected();
                }
                else
                {
                    player_list[i].HideSelected();
                }
            }
        }
        void HideAllSelectedPlayer()
        {
            for (int i = 0; i < PhotonNetwork.room.MaxPlayers; i++)
            {
                player_list[i].HideSelected();
            }
        }
        /// <summary>
        /// Only an occupied slot that is not the local player can be kicked. The confirm text is
        /// the localized format string filled with that player's nickname. While it is showing,
        /// HandleInput sends keys to kick_tips.
        /// </summary>
        void KickPlayer()
        {
            if (IsRoomMaster == false)
            {
                return;
            }
            currentSelectedKickPlayer = current_selected_player;
            if (player_list[currentSelectedKickPlayer].IsHadPlayer() && !player_list[currentSelectedKickPlayer].IsPlayer(PhotonNetwork.player.ID))
            {
                isKickPlayerConfirmInput = true;
                string tips = string.Format(UITextCtrl.Instance.kick_confirm_str[GameSettingMgr.singleton.language], player_list[currentSelectedKickPlayer].GetNickName());
                kick_tips.tips_string = tips;
                kick_tips.no_string = UITextCtrl.Instance.no_str[GameSettingMgr.singleton.language];
                kick_tips.yes_string = UITextCtrl.Instance.yes_str[GameSettingMgr.singleton.language];
                kick_tips.Show(true);
            }
        }
        /// <summary>
        /// The confirm flag is cleared first, so keys return to the player row whatever the answer.
        /// On yes, the Photon id from the remembered slot is broadcast to every client.
        /// </summary>
        void ChoiceEnd(bool isConfirm)
        {
            isKickPlayerConfirmInput = false;
            if (IsRoomMaster == false)
            {
                return;
            }
            if (isConfirm)
            {
                int kickPlayerId = player_list[currentSelectedKickPlayer].PlayerID;
                UICallMethodEventMessage evnt = new UICallMethodEventMessage();
                evnt.method_name = "RpcKickPlayer";
                evnt.receiver_name = obj_path;
                evnt.int_para = kickPlayerId;
                UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, evnt);
            }
        }
        /// <summary>
        /// Every client receives the kick, but only the client whose own id matches leaves.
        /// </summary>
        void RpcKickPlayer(UICallMethodEventMessage evnt)
        {
            int kickPlayerId = evnt.int_para;
            if (kickPlayerId == PhotonNetwork.player.ID)
            {
                StartCoroutine(BeKickBackToMenuTimer());
            }
        }
        /// <summary>
        /// Leaves the room and the platform lobby at once, then shows two tips, 1 s each. It waits
        /// until out of the room and rejoins the Photon lobby, falling back to the disconnect path
        /// if that takes more than 10 s of frame time.
        /// </summary>
        IEnumerator BeKickBackToMenuTimer()
        {
            ShowTips(UITextCtrl.Instance.you_have_been_kick_str[GameSettingMgr.singleton.language], Color.red);
            PunGameLobbyCtrl.LeaveRoom();
            NetworkMgr.gameLobbyCtrl.LeaveLobby();
            yield return new WaitForSeconds(1);
            ShowTips(UITextCtrl.Instance.leaving_room_str[GameSettingMgr.singleton.language], Color.white);
            yield return new WaitForSeconds(1);
            while (PhotonNetwork.inRoom)
            {
                yield return new WaitForEndOfFrame();
            }
            if (PhotonNetwork.insideLobby == false)
            {
                PhotonNetwork.JoinLobby();
            }
            float timer = 10;
            while (PhotonNetwork.insideLobby == false)
            {
                timer -= Time.deltaTime;
                if (timer < 0)
                {
                    DisconnectedFromPhoton();
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
            Hide();
        }
        /// <summary>
        /// Only ButtomWasPressed is handled. Its payload must be an InputListeningData, whose key
        /// is passed to HandleInput.
        /// </summary>
        public void onNotify(ObEvent obEvent)
        {
            ObEventType notifyType = obEvent.type;
            switch (notifyType)
            {
                case ObEventType.ButtomWasPressed:
                    InputListeningData data = (InputListeningData)obEvent.obj;
                    HandleInput(data.input_key);
                    break;
            }
        }
        /// <summary>
        /// Removes this screen from the input subject so it is no longer notified after
        /// destruction.
        /// </summary>
        void OnDestroy()
        {
            ClearSelfFromSub();
        }
        public void ClearSelfFromSub()
        {
            InputListeningSub.GetInstance().removeObserver(this);
        }
    }
}
