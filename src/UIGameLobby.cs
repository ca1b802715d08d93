/*
 * Runs the online lobby menu. It measures latency to Photon cloud regions, picks a region and
 * connects to it, fills a server dropdown with colored ping entries, and turns create, join,
 * quick-join and refresh requests into Photon calls. Menu input arrives through onNotify and goes
 * either to the main entry list or, while isSubMenuInput is set, to the server list, create-room
 * panel, room list, join panel or recent-player panel chosen by current_index. Photon results come
 * back through delegates on PunGameLobbyCtrl, which Show and ShowInOfflineUI install and Hide
 * clears. Coroutines poll connection flags each frame and share isCanInput, isPinging and
 * pingServerError as their common state, and Start must run before CheckServerPing because it
 * builds the region lists the ping flow reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using Hunter.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Dropdown = Hunter.UI.Dropdown;
using Toggle = Hunter.UI.Toggle;
using MiniJSON;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    /// <summary>
    /// Implements Observer so InputListeningSub can deliver button events to onNotify; Show
    /// subscribes it, and Hide, ClearSelfFromSub and OnDestroy remove it.
    /// </summary>
    public class UIGameLobby : MonoBehaviour, Observer
    {
        /// <summary>
        /// Hide parks the panel at this off-screen local position instead of deactivating it, so
        /// the GameObject stays active and Unity does not stop the coroutines running on this
        /// component.
        /// </summary>
        private Vector3 far_pos = new Vector3(-10000f, 0, 0);
        private Vector3 tar_pos = Vector3.zero;

        public List<GameObject> menu_list;
        public Dropdown server_dropdown;
        public RectTransform grid;
        /// <summary>
        /// Character width that AddRegionData pads each dropdown row toward before it appends the
        /// ping text.
        /// </summary>
        public int dropdown_text_num = 20;
        private TextMeshProUGUI tips_text;
        public GameObject tips_obj;
        private TextMeshProUGUI room_list_text;

        /// <summary>
        /// Master input gate checked by HandleInput, HandleInputIsPressed, OnServerChange,
        /// OnOverMenu and OnClickMenu. Showing a tip or starting a connection clears it, and
        /// HideTips, ShowTipsTimer and the end of the ping flow set it again.
        /// </summary>
        private bool isCanInput = true;

        /// <summary>
        /// Index into menu_list. Confirm gives each value a fixed meaning: 0 server list, 1 and 2
        /// the two quick joins, 3 create room, 4 join room or room list, 5 refresh, 6 recent
        /// players, and any other value goes back to the main menu.
        /// </summary>
        private int current_index;
        private int menu_count;
        private DDSystem ddSystem;

        /// <summary>
        /// Region that the next connect targets. It is none until ReadLocalPingData loads a saved
        /// value or the ping flow picks one, and it is overwritten from the dropdown before every
        /// create or join.
        /// </summary>
        private CloudRegionCode bestRegion = CloudRegionCode.none;

        /// <summary>
        /// Localized names kept in the same index order as avliable_region_list; AddRegionData
        /// reads the name for a region from the matching index.
        /// </summary>
        private List<string> region_name_list;

        private bool isServer = false;

        /// <summary>
        /// The eight regions the dropdown offers. Their order fixes the dropdown row order, and
        /// GetChoiceRegion maps a dropdown value back through this list. Codes missing from it,
        /// such as cae, kr or in, are dropped by AddRegionData.
        /// </summary>
        private List<CloudRegionCode> avliable_region_list;

        /// <summary>
        /// When set by ConnectedToServer, reaching the master server makes
        /// OnPhoton_ConnectedToMaster go on to create or join a room.
        /// </summary>
        private bool isJoinRoom = false;
        /// <summary>
        /// True while a sub panel or the open server list owns input; HandleInput then routes keys
        /// by current_index instead of moving through the main list.
        /// </summary>
        private bool isSubMenuInput = false;

        private UILobbyRoomList lobbyRoomList;
        private UICreateRoom uiCreateRoom;
        private UIJoinRoom uiJoinRoom;
        private UIRecentPlayer uiRecentPlayer;

        /// <summary>
        /// Set by ShowInOfflineUI; connection, create and join failures then go to the three
        /// offline actions below instead of showing lobby tips.
        /// </summary>
        private bool isShowInOfflineUI = false;
        public Action<string> offlineUIJoinError;
        public Action offlineUIConnectedError;
        public Action offlineUICreateError;

        /// <summary>
        /// While isPinging is true, OnPhoton_ConnectionFail only sets pingServerError, and the wait
        /// loops in the ping and region-switch coroutines break on that flag instead of leaving the
        /// lobby.
        /// </summary>
        private bool isPinging = false;
        private bool pingServerError = false;

        /// <summary>
        /// Kept so the 60 second watchdog can be stopped once the ping flow succeeds or an error
        /// already returns to the main menu.
        /// </summary>
        private IEnumerator CheckPingTimer_IE;

        /// <summary>
        /// Both a guard against starting two room-list fetches and the flag that other coroutines
        /// poll until GetRoomListTimer finishes.
        /// </summary>
        private bool isGetRoomList = false;
        /// <summary>
        /// Inside entry 4, decides whether input goes to the join-room panel (true) or to the room
        /// list (false).
        /// </summary>
        private bool isJoinRoomUIInput = false;

        private string room_name = string.Empty;

        /// <summary>
        /// Number of rows the scroll math treats as one visible window; the top and bottom indices
        /// below track that window as the selection moves.
        /// </summary>
        private int server_select_row_num = 3;

        private int cur_server_selecting_index = 0;
        private int server_select_top_index;
        private int server_select_bottom_index;
        private int total_server_num;

        /// <summary>
        /// Last confirmed dropdown row. OnServerChange puts the dropdown back to this row whenever
        /// a change arrives while the server list is not open.
        /// </summary>
        private int cur_server_selected_index = 0;

        private Toggle[] serverItemList;
        private Scrollbar server_list_scroll_bar;

        private bool isPrivate;
        private int mode_index;

        private bool isCreatingRoom = false;
        private bool m_isJoiningRoom = false;

        /// <summary>
        /// Tells OnPhoton_ConnectedToMaster whether a pending join is a random quick join or a join
        /// by room name.
        /// </summary>
        private bool isQuickJoin = false;

        /// <summary>
        /// Makes ErrorBackToMainMenu act once, so a timeout and a connection failure together start
        /// only one return to the menu.
        /// </summary>
        private bool isHadBackToMainMenu = false;

        public bool IsCanInput { get { return isCanInput; } set { isCanInput = value; } }
        /// <summary>
        /// Time held since the last auto-repeat; onNotify compares it with pressed_time, which
        /// starts at 0.2 s.
        /// </summary>
        private float pressed_timer = 0f;

        private bool isServerFulled = false;

        private float pressed_time = 0.2f;

        /// <summary>
        /// Looks up child panels by fixed child paths and a scene object named "system", hooks the
        /// dropdown events, and builds the parallel region and name lists. The saved pings are then
        /// shown before any new measurement is made.
        /// </summary>
        void Start()
        {
            lobbyRoomList = transform.Find("room_list").GetComponent<UILobbyRoomList>();
            uiCreateRoom = transform.Find("create_room_tips").GetComponent<UICreateRoom>();
            uiJoinRoom = transform.Find("join_room_tips").GetComponent<UIJoinRoom>();
            room_list_text = transform.Find("room_list/room_list_text").GetComponent<TextMeshProUGUI>();
            tips_text = transform.Find("tips/tips_text").GetComponent<TextMeshProUGUI>();
            uiRecentPlayer = transform.Find("RecentPlayer").GetComponent<UIRecentPlayer>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.menuInputCtrl.SetMenuButtom();

            menu_count = menu_list.Count;
            server_dropdown.onHide.AddListener(OnServerDropdownHide);
            server_dropdown.OnSelectingIndexChanged.AddListener(OnSelectingServerItemChange);
            server_dropdown.onValueChanged.AddListener(OnServerChange);
            server_dropdown.onClick.AddListener(OnServerDownListClick);
            current_index = 0;

            // Input stays off until Show, or the end of the ping flow, turns it on.
            isCanInput = false;

            // The order added here must match the name order below, because AddRegionData and
            // GetChoiceRegion share one index across both lists.
            avliable_region_list = new List<CloudRegionCode>();
            avliable_region_list.Add(CloudRegionCode.eu);
            avliable_region_list.Add(CloudRegionCode.us);
            avliable_region_list.Add(CloudRegionCode.asia);
            avliable_region_list.Add(CloudRegionCode.usw);
            avliable_region_list.Add(CloudRegionCode.sa);
            avliable_region_list.Add(CloudRegionCode.cn);
            avliable_region_list.Add(CloudRegionCode.jp);
            avliable_region_list.Add(CloudRegionCode.au);

            region_name_list = new List<string>();

            region_name_list.Add(UITextCtrl.Instance.region_eu_str[GameSettingMgr.singleton.language]);
            region_name_list.Add(UITextCtrl.Instance.region_use_str[GameSettingMgr.singleton.language]);
            region_name_list.Add(UITextCtrl.Instance.region_asia_str[GameSettingMgr.singleton.language]);
            region_name_list.Add(UITextCtrl.Instance.region_usw_str[GameSettingMgr.singleton.language]);
            region_name_list.Add(UITextCtrl.Instance.region_sa_str[GameSettingMgr.singleton.language]);
            region_name_list.Add(UITextCtrl.Instance.region_cn_str[GameSettingMgr.singleton.language]);
            region_name_list.Add(UITextCtrl.Instance.region_jp_str[GameSettingMgr.singleton.language]);
            region_name_list.Add(UITextCtrl.Instance.region_au_str[GameSettingMgr.singleton.language]);

            PunGameLobbyCtrl.isForPing = true;

            // Fills the dropdown from pings stored by an earlier session, so the list has entries
            // before CheckServerPing measures new ones.
            ReadLocalPingData();

            ChangeLanguage();
        }

        /// <summary>
        /// Each menu label is the TextMeshPro text found under the entry's parent, so menu_list
        /// needs at least eight entries here.
        /// </summary>
        void ChangeLanguage()
        {
            menu_list[0].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.server_list_str[GameSettingMgr.singleton.language];
            menu_list[1].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.quick_join_coop_str[GameSettingMgr.singleton.language];
            menu_list[2].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.quick_join_arena_str[GameSettingMgr.singleton.language];
            menu_list[3].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.create_room_str[GameSettingMgr.singleton.language];
            menu_list[4].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.join_room_str[GameSettingMgr.singleton.language];
            menu_list[5].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.refresh_str[GameSettingMgr.singleton.language];
            menu_list[6].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.recent_player_str[GameSettingMgr.singleton.language];
            menu_list[7].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.back_str[GameSettingMgr.singleton.language];
            room_list_text.text = UITextCtrl.Instance.room_list_str[GameSettingMgr.singleton.language];
        }

        /// <summary>
        /// Puts the panel on screen, hands input to the main entry list, and becomes the receiver
        /// of both input events and Photon callbacks.
        /// </summary>
        public void Show()
        {
            isShowInOfflineUI = false;
            transform.localPosition = tar_pos;
            isSubMenuInput = false;
            isCanInput = true;
            InputListeningSub.GetInstance().addObserver(this);
            RegisterPhotonCallBack();
            ShowSelected();
            DiscordController.Instance.UpdateDetails("Online Multi Player", "In Lobby");
        }

        /// <summary>
        /// Moves the panel off screen, stops receiving input and Photon callbacks, and clears every
        /// pending create, join, ping or fetch flag.
        /// </summary>
        public void Hide()
        {
            transform.localPosition = far_pos;
            HideTips();
            InputListeningSub.GetInstance().removeObserver(this);
            UnRegisterPhotonCallBack();
            GameObject target_obj = menu_list[current_index];
            if (target_obj != null)
            {
                TextColorTransition textColorTransition = target_obj.GetComponentInParent<TextColorTransition>();
                if (textColorTransition != null)
                {
                    textColorTransition.HideSelected();
                }
            }
            // Must come after HideTips, which sets isCanInput back to true.
            isCanInput = false;
            isQuickJoin = false;
            isJoinRoom = false;
            isServer = false;
            isCreatingRoom = false;
            isGetRoomList = false;
            isPinging = false;
            m_isJoiningRoom = false;

        }

        /// <summary>
        /// 联机错误情况下的显示方式
        /// </summary>
        public void ShowInOfflineUI()
        {
            // Error-state mode: Photon callbacks are installed so failures reach the offline
            // actions, but input stays off and no input observer is added.
            isSubMenuInput = false;
            isCanInput = false;
            isShowInOfflineUI = true;
            RegisterPhotonCallBack();
            ShowSelected();
            isJoinRoom = false;
            isQuickJoin = false;

        }

        public bool IsPinging { get { return isPinging; } }

        //检查服务器
        public void CheckServerPing()
        {
            // Raises Photon's disconnect timeout to 10000 ms, then starts the region selection and
            // a 60 second watchdog that returns to the main menu if the selection has not
            // finished.
            PhotonNetwork.networkingPeer.DisconnectTimeout = 10000;
            StartCoroutine(CheckTheBestRegion());
            isCanInput = false;
            isPinging = true;
            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.connecting_server_str[GameSettingMgr.singleton.language], Color.yellow);
            CheckPingTimer_IE = CheckPingTimer();
            StartCoroutine(CheckPingTimer_IE);
        }

        IEnumerator CheckPingTimer()
        {
            // Reached only if nothing stops this coroutine first; the end of CheckTheBestRegion
            // and ErrorBackToMainMenu both stop it.
            yield return new WaitForSeconds(60f);
            ErrorBackToMainMenu(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language]);
        }

        IEnumerator CheckTheBestRegion()
        {
            // Pings the China server group and the other group one after the other, disconnecting
            // in between. The group that holds the current bestRegion is pinged last, so if the
            // choice stays in that group the final disconnect is skipped. It then picks a region,
            // connects to its master server, shows the measured rows, saves them, and fetches the
            // room list before it enables input.
            yield return new WaitForEndOfFrame();
            server_dropdown.ClearOptions();

            Debug.LogWarning("CheckTheBestRegion ,bestRegion : " + bestRegion + " , data region : " + GameDataPersistance.GetBestRegion());

            // One empty slot per selectable region, so AddRegionData can write each row by index
            // no matter the order regions are reported in.
            List<string> data_list = new List<string>();
            for (int i = 0; i < avliable_region_list.Count; ++i)
            {
                data_list.Add(string.Empty);
            }

            // Region code string to ping; saved as JSON at the end and read back by
            // ReadLocalPingData on the next start.
            Dictionary<string, int> ping_data = new Dictionary<string, int>();
            // 4000 is the value this code treats as unreachable. Each group keeps it when its
            // measurement fails, and the checks below compare against it.
            int china_ping = 4000;
            int other_ping = 4000;

            CloudRegionCode other_best_region = CloudRegionCode.usw;
            CloudRegionCode china_best_region = CloudRegionCode.cn;


            if (!PunGameLobbyCtrl.IsChinaRegion(bestRegion))
            {
                //先ping 国内服务器,再ping国外服务器
                Debug.LogWarning("Start Ping China Server");
                PunGameLobbyCtrl.ConnectToPhotonForPing(true);
                // Waits until Photon reports the pings are done, or breaks early once a connection
                // failure has set pingServerError.
                while (!PhotonNetwork.photonMono.isPingOver)
                {
                    if (pingServerError)
                    {
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
                // Read even when the wait broke on an error; in that case GetChinaPing ignores the
                // measurement and reports 4000.
                china_best_region = PhotonHandler.BestRegionCodeCurrently;
                china_ping = GetChinaPing(data_list, ping_data);
                Debug.LogWarning("china_ping : " + china_ping + " china_best_region :  " + china_best_region);
                // A full disconnect must finish before the other server group can be contacted, so
                // the loop waits for the controller's disconnected flag.
                PunGameLobbyCtrl.DisconnectFromNameServer();
                while (!PunGameLobbyCtrl.isDisConnectFromPhoton)
                {
                    yield return new WaitForEndOfFrame();
                }
                Debug.LogWarning("Start Ping foreign Server");
                // Cleared so a failure in the first group does not end the second group's wait at
                // once.
                pingServerError = false;
                PunGameLobbyCtrl.ConnectToPhotonForPing(false);
                while (!PhotonNetwork.photonMono.isPingOver)
                {
                    if (pingServerError)
                    {
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
                other_best_region = PhotonHandler.BestRegionCodeCurrently;
                other_ping = GetForeignPing(data_list, ping_data);
                Debug.LogWarning("other ping : " + other_ping + " other_best_region :  " + other_best_region);
            }
            else
            {
                //先ping 国外服务器,再ping国内服务器
                Debug.LogWarning("Start Ping foreign Server");
                PunGameLobbyCtrl.ConnectToPhotonForPing(false);
                while (!PhotonNetwork.photonMono.isPingOver)
                {
                    if (pingServerError)
                    {
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
                other_best_region = PhotonHandler.BestRegionCodeCurrently;
                other_ping = GetForeignPing(data_list, ping_data);
                PunGameLobbyCtrl.DisconnectFromNameServer();
                while (!PunGameLobbyCtrl.isDisConnectFromPhoton)
                {
                    yield return new WaitForEndOfFrame();
                }
                Debug.LogWarning("other ping : " + other_ping + " other_best_region :  " + other_best_region);
                pingServerError = false;
                Debug.LogWarning("Start Ping China Server");
                PunGameLobbyCtrl.ConnectToPhotonForPing(true);
                while (!PhotonNetwork.photonMono.isPingOver)
                {
                    if (pingServerError)
                    {
                        //国内服务器连接有问题
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
                china_best_region = PhotonHandler.BestRegionCodeCurrently;
                china_ping = GetChinaPing(data_list, ping_data);
                Debug.LogWarning("china_ping : " + china_ping + " china_best_region :  " + china_best_region);
            }

            Debug.LogWarning("China ping : " + china_ping + " , other_ping : " + other_ping);

            // Lower group ping wins, and a tie goes to the other group. For example, china_ping
            // 180 against other_ping 90 picks other_best_region.
            if (china_ping < other_ping)
            {
                bestRegion = china_best_region;
            }
            else
            {
                bestRegion = other_best_region;
            }

            //把上一次的ping过的服务器重新设置下
            if (GameDataPersistance.GetBestRegion() != "none")
            {
                // A region saved earlier replaces the measured pick when it is one of the dropdown
                // regions, so the player's last choice is kept across sessions.
                CloudRegionCode loadRegion = Region.Parse(GameDataPersistance.GetBestRegion());
                if (avliable_region_list.Contains(loadRegion))
                {
                    bestRegion = loadRegion;
                }
            }


            // Fallback when neither measurement nor save produced a region.
            if (bestRegion == CloudRegionCode.none)
            {
                bestRegion = CloudRegionCode.cn;
            }

            //国内国外都连不上
            if (china_ping == 4000 && other_ping == 4000)
            {
                // Both groups failed to answer, so the lobby gives up and returns to the main
                // menu.
                ErrorBackToMainMenu(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language]);
                yield break;
            }
            else if (PunGameLobbyCtrl.IsChinaRegion(bestRegion) && china_ping == 4000)
            {
                // The chosen region lies in a group that could not be reached, so the best region
                // of the reachable group is used. The branch below does the same the other way
                // round.
                bestRegion = other_best_region;
            }
            else if (!PunGameLobbyCtrl.IsChinaRegion(bestRegion) && other_ping == 4000)
            {
                bestRegion = china_best_region;
            }
            else
            {
                //可能存在以前的服务器不可用的情况
                if (!ping_data.ContainsKey(bestRegion.ToString()) || ping_data[bestRegion.ToString()] == 4000)
                {
                    // The saved region was not measured or measured 4000, so it is replaced by the
                    // best region of its own group. For example, a saved region whose ping_data
                    // entry is 4000 while its group answered becomes that group's best region.
                    if (PunGameLobbyCtrl.IsChinaRegion(bestRegion))
                    {
                        if (bestRegion != china_best_region)
                        {
                            bestRegion = china_best_region;
                        }
                    }
                    else if (bestRegion != other_best_region)
                    {
                        bestRegion = other_best_region;
                    }
                }
            }

            // Final fallback in case the replacements above produced none.
            if (bestRegion == CloudRegionCode.none)
            {
                //兜底,没选中的话,就选下other
                bestRegion = other_best_region;
            }

            Debug.LogWarning("Choice bestRegion " + bestRegion);
            pingServerError = false;

            // Disconnects only when the chosen region belongs to a different server group than the
            // current connection; within the same group the controller can connect to the region
            // directly.
            if ((!PunGameLobbyCtrl.IsChinaRegion(bestRegion) && PunGameLobbyCtrl.IsUsingChinaServer()) || (PunGameLobbyCtrl.IsChinaRegion(bestRegion) && !PunGameLobbyCtrl.IsUsingChinaServer()))
            {
                PunGameLobbyCtrl.DisconnectFromNameServer();
                while (!PunGameLobbyCtrl.isDisConnectFromPhoton)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            // Connects to the chosen region and waits for the master server; a failure reported
            // while pinging sets pingServerError and leads to the main menu.
            PunGameLobbyCtrl.ConnectToRegionInNameServer(bestRegion);
            while (PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster)
            {
                if (pingServerError)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            if (pingServerError)
            {
                ErrorBackToMainMenu(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language]);
                yield break;
            }
            // The dropdown is filled only after a successful connection, and SetBestRegion then
            // selects the row of the region in use.
            server_dropdown.AddOptions(data_list);
            SetBestRegion(bestRegion);
            // Saves the measured pings and the chosen region for ReadLocalPingData and the
            // saved-region override on the next run.
            string ping_data_str = Json.Serialize(ping_data);
            GameDataPersistance.SetRegionPingStr(ping_data_str);
            GameDataPersistance.SaveBestRegion(bestRegion.ToString());

            //连接获取房间列表
            JoinLobbyAndGetRoomList();
            // Waits until GetRoomListTimer has joined the lobby and refreshed the list.
            while (isGetRoomList)
            {
                yield return new WaitForEndOfFrame();
            }
            KeyTipsUI keyTipsUI = UIMgr.Instance.forwardCanvas.GetComponentInChildren<KeyTipsUI>();
            keyTipsUI.transform.localPosition = new Vector3(10000f, 10000f, 0);
            // Success: the watchdog is stopped and isPinging is cleared, so later connection
            // failures take the normal error paths. Input returns one second later.
            if (CheckPingTimer_IE != null)
            {
                StopCoroutine(CheckPingTimer_IE);
            }
            isPinging = false;
            yield return new WaitForSeconds(1f);
            isCanInput = true;
        }

        /// <summary>
        /// On success returns the best region ping from a new PhotonPingManager and copies every
        /// available region's ping into the rows and into ping_data, overwriting repeated codes. On
        /// failure it records only cn, at 4000.
        /// </summary>
        int GetChinaPing(List<string> data_list, Dictionary<string, int> ping_data)
        {
            var currentPing = new PhotonPingManager();

            int china_ping = 4000;
            if (!pingServerError)
            {
                china_ping = currentPing.BestRegion.Ping;
                foreach (var region in PhotonNetwork.networkingPeer.AvailableRegions)
                {
                    AddRegionData(data_list, region.Code, region.Ping);
                    if (!ping_data.ContainsKey(region.Code.ToString()))
                    {
                        ping_data.Add(region.Code.ToString(), region.Ping);
                    }
                    else
                    {
                        ping_data[region.Code.ToString()] = region.Ping;
                    }
                }
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.cn, china_ping);
                ping_data.Add(CloudRegionCode.cn.ToString(), 4000);
            }

            return china_ping;
        }

        /// <summary>
        /// Same as GetChinaPing for the other server group. On failure ten region codes get 4000 in
        /// ping_data, while AddRegionData writes rows only for those in avliable_region_list.
        /// </summary>
        int GetForeignPing(List<string> data_list, Dictionary<string, int> ping_data)
        {
            var currentPing = new PhotonPingManager();

            int foreign_ping = 4000;
            if (!pingServerError)
            {
                foreign_ping = currentPing.BestRegion.Ping;
                foreach (var region in PhotonNetwork.networkingPeer.AvailableRegions)
                {
                    AddRegionData(data_list, region.Code, region.Ping);
                    if (!ping_data.ContainsKey(region.Code.ToString()))
                    {
                        ping_data.Add(region.Code.ToString(), region.Ping);
                    }
                    else
                    {
                        ping_data[region.Code.ToString()] = region.Ping;
                    }
                }
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.eu, foreign_ping);
                AddRegionData(data_list, CloudRegionCode.us, foreign_ping);
                AddRegionData(data_list, CloudRegionCode.asia, foreign_ping);
                AddRegionData(data_list, CloudRegionCode.jp, foreign_ping);
                AddRegionData(data_list, CloudRegionCode.au, foreign_ping);
                AddRegionData(data_list, CloudRegionCode.usw, foreign_ping);
                AddRegionData(data_list, CloudRegionCode.sa, foreign_ping);
                AddRegionData(data_list, CloudRegionCode.cae, foreign_ping);
                AddRegionData(data_list, CloudRegionCode.kr, foreign_ping);
                AddRegionData(data_list, CloudRegionCode.@in, foreign_ping);

                ping_data.Add(CloudRegionCode.eu.ToString(), 4000);
                ping_data.Add(CloudRegionCode.us.ToString(), 4000);
                ping_data.Add(CloudRegionCode.asia.ToString(), 4000);
                ping_data.Add(CloudRegionCode.jp.ToString(), 4000);
                ping_data.Add(CloudRegionCode.au.ToString(), 4000);
                ping_data.Add(CloudRegionCode.usw.ToString(), 4000);
                ping_data.Add(CloudRegionCode.sa.ToString(), 4000);
                ping_data.Add(CloudRegionCode.cae.ToString(), 4000);
                ping_data.Add(CloudRegionCode.kr.ToString(), 4000);
                ping_data.Add(CloudRegionCode.@in.ToString(), 4000);
            }

            return foreign_ping;
        }

        /// <summary>
        /// Rebuilds the dropdown from the saved JSON. Each of eleven region codes uses its saved
        /// ping or 4000 when absent, and rows land by avliable_region_list order, not by call
        /// order.
        /// </summary>
        void ReadLocalPingData()
        {
            server_dropdown.ClearOptions();
            List<string> data_list = new List<string>();
            for (int i = 0; i < avliable_region_list.Count; ++i)
            {
                data_list.Add(string.Empty);
            }


            string json = GameDataPersistance.GetRegionPingStr();
            // The JSON parser returns numbers as boxed objects, which is why each value below goes
            // through Convert.ToInt32.
            var dataObj = Json.Deserialize(json) as Dictionary<string, object>;
            if (dataObj.ContainsKey(CloudRegionCode.eu.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.eu, System.Convert.ToInt32(dataObj[CloudRegionCode.eu.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.eu, 4000);
            }

            if (dataObj.ContainsKey(CloudRegionCode.us.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.us, System.Convert.ToInt32(dataObj[CloudRegionCode.us.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.us, 4000);
            }
            if (dataObj.ContainsKey(CloudRegionCode.asia.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.asia, System.Convert.ToInt32(dataObj[CloudRegionCode.asia.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.asia, 4000);
            }
            if (dataObj.ContainsKey(CloudRegionCode.jp.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.jp, System.Convert.ToInt32(dataObj[CloudRegionCode.jp.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.jp, 4000);
            }
            if (dataObj.ContainsKey(CloudRegionCode.au.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.au, System.Convert.ToInt32(dataObj[CloudRegionCode.au.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.au, 4000);
            }
            if (dataObj.ContainsKey(CloudRegionCode.usw.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.usw, System.Convert.ToInt32(dataObj[CloudRegionCode.usw.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.usw, 4000);
            }
            if (dataObj.ContainsKey(CloudRegionCode.sa.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.sa, System.Convert.ToInt32(dataObj[CloudRegionCode.sa.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.sa, 4000);
            }
            if (dataObj.ContainsKey(CloudRegionCode.cae.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.cae, System.Convert.ToInt32(dataObj[CloudRegionCode.cae.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.cae, 4000);
            }
            if (dataObj.ContainsKey(CloudRegionCode.kr.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.kr, System.Convert.ToInt32(dataObj[CloudRegionCode.kr.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.kr, 4000);
            }
            if (dataObj.ContainsKey(CloudRegionCode.@in.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.@in, System.Convert.ToInt32(dataObj[CloudRegionCode.@in.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.@in, 4000);
            }
            if (dataObj.ContainsKey(CloudRegionCode.cn.ToString()))
            {
                AddRegionData(data_list, CloudRegionCode.cn, System.Convert.ToInt32(dataObj[CloudRegionCode.cn.ToString()]));
            }
            else
            {
                AddRegionData(data_list, CloudRegionCode.cn, 4000);
            }

            server_dropdown.AddOptions(data_list);
            // Row count that bounds keyboard navigation and feeds the scroll math in
            // ShowSelectedServer.
            total_server_num = server_dropdown.options.Count;

            // Without a saved region bestRegion stays none, and SetBestRegion then matches no row
            // and leaves the dropdown value as it is.
            if (GameDataPersistance.GetBestRegion() != "none")
            {
                bestRegion = Region.Parse(GameDataPersistance.GetBestRegion());
            }
            else
            {
                //不用选了,因为ping的时候已经选了
            }
            SetBestRegion(bestRegion);

            // Refreshes the room list panel after a 0.05 s delay instead of at once.
            StartCoroutine(DelayUpdateRoomList(0.05f));
        }

        IEnumerator DelayUpdateRoomList(float time)
        {
            yield return new WaitForSeconds(time);
            lobbyRoomList.UpdateRoomList();
        }

        /// <summary>
        /// Joins the lobby, connecting to bestRegion first if Photon is not connected, and waits up
        /// to 5 s to be inside it. The room list is refreshed whether or not the wait timed out,
        /// and isGetRoomList is cleared 0.1 s later so waiting coroutines continue.
        /// </summary>
        IEnumerator GetRoomListTimer()
        {
            yield return new WaitForEndOfFrame();
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.JoinLobby();
                float timer = 5f;
                while (!PhotonNetwork.insideLobby)
                {
                    timer -= Time.deltaTime;
                    if (timer <= 0)
                    {
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                PunGameLobbyCtrl.ConnectToRegion(bestRegion);
                while (PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster)
                {
                    if (pingServerError)
                    {
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
                PhotonNetwork.JoinLobby();
                float timer = 5f;
                while (!PhotonNetwork.insideLobby)
                {
                    timer -= Time.deltaTime;
                    if (timer <= 0)
                    {
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
            }

            lobbyRoomList.UpdateRoomList();
            yield return new WaitForSeconds(0.1f);
            isGetRoomList = false;
        }

        /// <summary>
        /// Ignores a call while a fetch is already running.
        /// </summary>
        public void JoinLobbyAndGetRoomList()
        {
            if (!isGetRoomList)
            {
                isGetRoomList = true;
                StartCoroutine(GetRoomListTimer());
            }

        }

        void AddRegionData(List<string> data_list, CloudRegionCode region_code, int ping)
        {
            // Regions outside the dropdown list give -1 and write nothing.
            int index = avliable_region_list.IndexOf(region_code);
            if (index != -1)
            {
                string region_name = region_name_list[index];
                // Padding is the row width minus the name minus 6 more characters. With
                // dropdown_text_num 20 and a 6 character name, left_count is 8, so 8 spaces follow
                // the name, and a zero or negative count adds none.
                int left_count = dropdown_text_num - region_name.Length - 6;
                string tmp_str = string.Empty;
                if (left_count > 0)
                {
                    tmp_str = new string(' ', left_count);
                }
                string ping_str = ping.ToString();
                // Rich-text color by ping: below 100 green, below 250 orange, otherwise red, which
                // includes the 4000 unreachable value. A ping of 85 yields the name, spaces, a
                // green 85 and " ms".
                if (ping < 100)
                {
                    ping_str = "<color=green>" + ping + "</color>";
                }
                else if (ping < 250)
                {
                    ping_str = "<color=orange>" + ping + "</color>";
                }
                else
                {
                    ping_str = "<color=red>" + ping + "</color>";
                }
                data_list[index] = region_name + tmp_str + ping_str + " ms";
            }
        }

        /// <summary>
        /// Held-key repeats reach only the room list, and only while the join panel is closed.
        /// </summary>
        void HandleInputIsPressed(InputController.KeyType input)
        {
            if (!isCanInput) { return; }

            if (isSubMenuInput)
            {
                if (current_index == 4)
                {
                    if (!isJoinRoomUIInput)
                    {
                        lobbyRoomList.HandleInput(input);
                    }
                }
            }
        }

        void HandleInput(InputController.KeyType input)
        {
            // Sub-panel input is routed by current_index and always returns before the main list
            // handling below.
            if (!isCanInput) { return; }

            if (isSubMenuInput)
            {
                if (current_index == 0)
                {
                    switch (input)
                    {
                        case InputController.KeyType.Up:
                            {
                                ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.change_button.ToString());
                                HideSelectedServer();
                                // Server list navigation is clamped to rows 0 through
                                // total_server_num - 1 and does not wrap, unlike the main list.
                                if (cur_server_selecting_index > 0)
                                {
                                    --cur_server_selecting_index;
                                }
                                ShowSelectedServer();
                                break;
                            }
                        case InputController.KeyType.Down:
                            {
                                ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.change_button.ToString());
                                HideSelectedServer();
                                if (cur_server_selecting_index < total_server_num - 1)
                                {
                                    ++cur_server_selecting_index;
                                }
                                ShowSelectedServer();
                                break;
                            }
                        case InputController.KeyType.PickUp:
                            {
                                ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.click_button.ToString());
                                ConfirmSelectedServer();
                                break;
                            }
                        case InputController.KeyType.EXIT:
                            ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.click_button.ToString());
                            server_dropdown.Hide();
                            break;
                    }
                }
                else if (current_index == 3)
                {
                    uiCreateRoom.HandleInput(input);
                }
                else if (current_index == 4)
                {
                    if (isJoinRoomUIInput)
                    {
                        uiJoinRoom.HandleInput(input);
                        return;
                    }
                    else
                    {
                        lobbyRoomList.HandleInput(input);
                    }
                }
                else if (current_index == 6)
                {
                    uiRecentPlayer.HandleInput(input);
                }
                return;
            }

            switch (input)
            {
                case InputController.KeyType.Up:
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.change_button.ToString());
                    // Main list wraps both ways. With eight entries, Up from 0 goes to 7, and Down
                    // from 7 gives (7 + 1) % 8 = 0.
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
                case InputController.KeyType.Down:
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.change_button.ToString());
                    current_index = (current_index + 1) % menu_count;
                    ShowSelected();
                    break;
                case InputController.KeyType.Right:
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.change_button.ToString());
                    // Right hands input straight to the room list, entry 4.
                    SetToOtherControl(4);
                    break;
                case InputController.KeyType.PickUp:
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.click_button.ToString());
                    Confirm();
                    break;
            }
        }

        /// <summary>
        /// Marks the current entry as chosen and dispatches by index; entry 7, and any index not
        /// listed, returns to the main menu.
        /// </summary>
        void Confirm()
        {
            menu_list[current_index].GetComponentInParent<TextColorTransition>().BeSelected();
            if (current_index == 0)
            {
                StartSelecteServer();
            }
            else if (current_index == 3)
            {
                isSubMenuInput = true;
                uiCreateRoom.Show();
            }
            else if (current_index == 4)
            {
                isSubMenuInput = true;
                isJoinRoomUIInput = true;
                uiJoinRoom.Show(lobbyRoomList.GetSelecteRoomName());
            }
            else if (current_index == 5)
            {
                RefreshRoomList();
            }
            else if (current_index == 6)
            {
                isSubMenuInput = true;
                uiRecentPlayer.Show();
            }
            else if (current_index == 1)
            {
                QuickJoinAdventure();
            }
            else if (current_index == 2)
            {
                QuickJoinParty();
            }
            else
            {
                BackToMainMenu();
            }
        }

        void StartSelecteServer()
        {
            // Opens the server list. If it opened, the first row is selected, the scroll window is
            // reset to rows 0 through server_select_row_num, and sub input is enabled a few frames
            // later by DelayStartSelectedServer.
            bool is_show = server_dropdown.Show();
            if (is_show)
            {
                cur_server_selecting_index = 0;
                // Row toggles and the scrollbar are collected after the list is opened, and the
                // keyboard navigation below works on them.
                serverItemList = server_dropdown.GetComponentsInChildren<Toggle>();
                if (serverItemList != null)
                {
                    if (serverItemList.Length > cur_server_selecting_index)
                    {
                        if (serverItemList[cur_server_selecting_index] != null)
                        {
                            serverItemList[cur_server_selecting_index].Select();
                        }
                    }
                }
                server_list_scroll_bar = server_dropdown.GetComponentInChildren<Scrollbar>();
                server_select_top_index = 0;
                server_select_bottom_index = server_select_row_num;
                StartCoroutine(DelayStartSelectedServer());
            }
            else
            {
                server_dropdown.interactable = true;
            }
        }

        /// <summary>
        /// Pointer click on the dropdown. It runs the same Confirm path as the keyboard, then
        /// resets the row selection and enables sub input at once.
        /// </summary>
        void OnServerDownListClick()
        {
            ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.click_button.ToString());
            current_index = 0;
            ShowSelected();
            Confirm();
            cur_server_selecting_index = 0;
            serverItemList = server_dropdown.GetComponentsInChildren<Toggle>();
            if (serverItemList != null)
            {
                if (serverItemList.Length > cur_server_selecting_index)
                {
                    if (serverItemList[cur_server_selecting_index] != null)
                    {
                        serverItemList[cur_server_selecting_index].Select();
                    }
                }
            }
            server_list_scroll_bar = server_dropdown.GetComponentInChildren<Scrollbar>();
            server_select_top_index = 0;
            server_select_bottom_index = server_select_row_num;
            isSubMenuInput = true;
        }

        IEnumerator DelayStartSelectedServer()
        {
            // For the frames between opening and enabling, neither the dropdown nor its rows
            // accept interaction, and isSubMenuInput becomes true only at the end, so server-list
            // keys start acting a few frames after the list opens.
            yield return null;
            yield return null;
            server_dropdown.interactable = false;
            foreach (Toggle itemList in serverItemList)
            {
                itemList.interactable = false;
            }
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            isSubMenuInput = true;
            server_dropdown.interactable = true;
            foreach (Toggle itemList in serverItemList)
            {
                itemList.interactable = true;
            }
        }

        void HideSelectedServer()
        {
            if (serverItemList != null)
            {
                if (serverItemList.Length > cur_server_selecting_index)
                {
                    if (serverItemList[cur_server_selecting_index] != null)
                    {
                        // Sends a pointer exit to the row being left so its hover highlight clears
                        // before the next row is selected.
                        serverItemList[cur_server_selecting_index].OnPointerExit(null);
                    }
                }
            }
        }

        void ConfirmSelectedServer()
        {
            // Toggling the row changes the dropdown value, which reaches OnServerChange through
            // the onValueChanged listener.
            if (cur_server_selecting_index < serverItemList.Length)
            {
                if (serverItemList[cur_server_selecting_index] != null)
                {
                    serverItemList[cur_server_selecting_index].InternalToggle();
                }
            }
        }

        void ShowSelectedServer()
        {
            if (serverItemList != null)
            {
                if (serverItemList.Length > cur_server_selecting_index)
                {
                    if (serverItemList[cur_server_selecting_index] != null)
                    {
                        serverItemList[cur_server_selecting_index].Select();
                        // Moves the visible window by one row when the selection steps past its
                        // top or bottom; navigation moves one row at a time, so one step is
                        // enough.
                        if (cur_server_selecting_index < server_select_top_index || cur_server_selecting_index > server_select_bottom_index)
                        {
                            if (cur_server_selecting_index < server_select_top_index)
                            {
                                server_select_top_index -= 1;
                                server_select_bottom_index -= 1;
                            }
                            else
                            {
                                server_select_top_index += 1;
                                server_select_bottom_index += 1;
                            }
                        }
                        // Maps the window's bottom row to the scrollbar. With 8 rows and a row
                        // number of 3, bottom 3 gives 1 - 0/4 = 1, bottom 4 gives 0.75, and bottom
                        // 7 gives 0.
                        server_list_scroll_bar.value = 1f - (float)(server_select_bottom_index - server_select_row_num) / (float)(total_server_num - 1 - server_select_row_num);
                    }
                }
            }
        }

        void OnServerDropdownHide()
        {
            // Closing the list while on entry 0 returns input to the main entries and removes the
            // entry's chosen highlight.
            if (current_index == 0)
            {
                isSubMenuInput = false;
                menu_list[current_index].GetComponentInParent<TextColorTransition>().HideSelected();
            }
        }

        void OnSelectingServerItemChange(int index)
        {
            // Keeps the keyboard row index in step with the row the dropdown itself reports as
            // being selected.
            cur_server_selecting_index = index;
        }

        /// <summary>
        /// Changes made outside the open server list are reverted to the last confirmed index
        /// instead of switching servers; SetBestRegion confirms its index before it sets the value.
        /// </summary>
        public void OnServerChange(int index)
        {
            if (!isCanInput)
            {
                return;
            }
            if (!isSubMenuInput || current_index != 0)
            {
                server_dropdown.value = cur_server_selected_index;
                return;
            }

            // The region comes from the new dropdown value. A reconnect starts only when it
            // differs from the peer's current cloud region, and only then is this row stored as
            // the confirmed one.
            CloudRegionCode select_region = GetChoiceRegion();
            if (PhotonNetwork.networkingPeer.CloudRegion != select_region)
            {
                cur_server_selected_index = index;
                StartCoroutine(ResetServerTimer(select_region));
            }
        }

        IEnumerator ResetServerTimer(CloudRegionCode select_region)
        {
            // Stops Photon, waits up to 10 s for the disconnect, then connects to the chosen
            // region. Failure restores the dropdown row of the previous bestRegion, and success
            // makes the new region current and reloads the room list.
            isCanInput = false;
            isPinging = true;
            isServerFulled = false;
            Debug.LogWarning("ResetServerTimer");
            ShowTips(UITextCtrl.Instance.loading_room_list_str[GameSettingMgr.singleton.language], Color.yellow);
            yield return new WaitForEndOfFrame();
            PunGameLobbyCtrl.StopPhoton();
            float timer = 10f;
            while (!PunGameLobbyCtrl.isDisConnectFromPhoton)
            {
                timer -= Time.deltaTime;
                if (timer <= 0f)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            // Disconnect timed out: an error tip is shown and the switch is abandoned.
            if (timer <= 0f)
            {
                ShowTipsAndHide(UITextCtrl.Instance.load_room_list_error_str[GameSettingMgr.singleton.language], Color.red);
                yield break;
            }
            pingServerError = false;
            PunGameLobbyCtrl.ConnectToRegion(select_region);
            while (PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster)
            {
                if (pingServerError)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            if (pingServerError)
            {
                // Setting the dropdown value here calls OnServerChange again, which returns at
                // once because ShowTips has set isCanInput to false.
                for (int i = 0; i < avliable_region_list.Count; ++i)
                {
                    if (avliable_region_list[i] == bestRegion)
                    {
                        server_dropdown.value = i;
                    }
                }
                // OnPhoton_MaxCCUReach sets this flag, so a refused connection can report a full
                // server instead of a general failure.
                if (isServerFulled)
                {
                    ShowTipsAndHide(UITextCtrl.Instance.server_fulled_str[GameSettingMgr.singleton.language], Color.red);
                }
                else
                {
                    ShowTipsAndHide(UITextCtrl.Instance.connect_server_failed_str[GameSettingMgr.singleton.language], Color.red);
                }
            }
            else
            {
                bestRegion = select_region;
                JoinLobbyAndGetRoomList();
                while (isGetRoomList)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            // On failure this saves the unchanged region, and on success the new one.
            GameDataPersistance.SaveBestRegion(bestRegion.ToString());
            isPinging = false;
            HideTips();
        }

        void ShowCreateRoomUI()
        {
            uiCreateRoom.Show();
            isSubMenuInput = true;
        }

        public void CreateRoom(string room_name, bool isPrivate, int mode_index)
        {
            // Stores the name, privacy and mode for StartCreateRoom, which may run later from
            // OnPhoton_ConnectedToMaster.
            isServer = true;
            this.room_name = room_name;
            this.isPrivate = isPrivate;
            this.mode_index = mode_index;
            //是否需要重新连接服务器
            isCreatingRoom = true;
            bestRegion = GetChoiceRegion();
            ShowTips(UITextCtrl.Instance.creating_room_str[GameSettingMgr.singleton.language], Color.yellow);
            Debug.LogWarning("CreateRoom");
            // Creates at once when the selected region and the current server group match. If they
            // differ it reconnects, and if not connected it connects, and isServer then makes the
            // master callback create the room.
            if (PhotonNetwork.connected)
            {
                //在中国服务器,且是中国的节点
                if (PunGameLobbyCtrl.IsChinaRegion(bestRegion) && PunGameLobbyCtrl.IsUsingChinaServer())
                {
                    StartCreateRoom();
                }
                //在国外服务器,且是国外节点
                else if (!PunGameLobbyCtrl.IsChinaRegion(bestRegion) && !PunGameLobbyCtrl.IsUsingChinaServer())
                {
                    StartCreateRoom();
                }
                else
                {
                    Debug.LogWarning("DisconnectAndReconnectTimer");
                    StartCoroutine(DisconnectAndReconnectTimer());
                }
            }
            else
            {
                Debug.LogWarning("ConnectedToServer");
                ConnectedToServer(true);
            }
        }

        private void StartCreateRoom()
        {
            Debug.LogWarning("StartCreateRoom");
            // Mode 0 is PVE and any other index is PVP_Butcher.
            if (mode_index == 0)
            {
                GameSettingMgr.singleton.gameMode = GameMode.PVE;
            }
            else
            {
                GameSettingMgr.singleton.gameMode = GameMode.PVP_Butcher;
            }
            RoomOptions roomOptions = new RoomOptions();
            Hashtable props = new Hashtable();
            roomOptions.MaxPlayers = GameSettingMgr.singleton.MaxPlayerNum;
            // Private rooms are created not visible, so they stay out of the lobby room list.
            roomOptions.IsVisible = !isPrivate;
            props.Add("s_p", PhotonNetwork.GetPing());
            props.Add("m", mode_index);
            props.Add("rc_id", NetworkMgr.gameLobbyCtrl.UniqueId);
            // Host ping, mode and id are listed as lobby properties so lobby clients can read
            // them. StartQuickJoin filters random matches on "m".
            roomOptions.CustomRoomPropertiesForLobby = new string[] { "s_p", "m", "rc_id" };
            roomOptions.CustomRoomProperties = props;

            PhotonNetwork.CreateRoom(room_name, roomOptions, TypedLobby.Default);
        }


        public bool IsCanRoomListInput()
        {
            return isSubMenuInput && current_index == 4;
        }

        public void JoinRoom(string room_name, string region_name)
        {
            // Selects the room's region row first, so GetChoiceRegion in the overload below
            // returns that region.
            SetBestRegion(Region.Parse(region_name));
            JoinRoom(true, room_name);
        }

        public void JoinRoom(bool isConfirm, string room_name)
        {
            isSubMenuInput = false;
            isJoinRoomUIInput = false;
            Debug.LogWarning("JoinRoom " + room_name);
            // With isConfirm false the call only closes the join input and returns control to the
            // main list.
            if (isConfirm)
            {
                this.room_name = room_name;
                isServer = false;
                m_isJoiningRoom = true;
                //要先选完加入的房间才能连服务器

                bestRegion = GetChoiceRegion();
                ShowTips(UITextCtrl.Instance.joining_room_str[GameSettingMgr.singleton.language], Color.yellow);
                if (PhotonNetwork.connected)
                {
                    Debug.LogWarning(bestRegion + " " + PunGameLobbyCtrl.IsUsingChinaServer());
                    if (PunGameLobbyCtrl.IsChinaRegion(bestRegion) && PunGameLobbyCtrl.IsUsingChinaServer())
                    {
                        StartJoinRoom();
                    }
                    else if (!PunGameLobbyCtrl.IsChinaRegion(bestRegion) && !PunGameLobbyCtrl.IsUsingChinaServer())
                    {
                        StartJoinRoom();
                    }
                    else
                    {
                        StartCoroutine(DisconnectAndReconnectTimer());
                    }
                }
                else
                {
                    ConnectedToServer(true);
                }
            }
        }

        IEnumerator DisconnectAndReconnectTimer()
        {
            // Leaves the lobby, stops Photon and waits for each step without a time limit, then
            // reconnects to bestRegion with isJoinRoom set so the master callback finishes the
            // pending create or join.
            PhotonNetwork.LeaveLobby();
            while (PhotonNetwork.insideLobby)
            {
                yield return new WaitForEndOfFrame();
            }
            PunGameLobbyCtrl.StopPhoton();
            while (!PunGameLobbyCtrl.isDisConnectFromPhoton)
            {
                yield return new WaitForEndOfFrame();
            }
            ConnectedToServer(true);
        }

        void StartJoinRoom()
        {
            Debug.LogWarning("StartJoinRoom");
            PhotonNetwork.JoinRoom(room_name);
        }

        void RefreshRoomList()
        {
            // Input comes back when the 3 s tip timer ends.
            isCanInput = false;
            ShowTipsAndHide(UITextCtrl.Instance.loading_room_list_str[GameSettingMgr.singleton.language], Color.yellow);
            UpdateRoomList();
        }

        public void UpdateRoomList()
        {
            // Inside the lobby only the list panel refreshes; otherwise the lobby is joined first.
            if (PhotonNetwork.insideLobby)
            {
                lobbyRoomList.UpdateRoomList();
            }
            else
            {
                JoinLobbyAndGetRoomList();
            }
        }

        void RoomListUpdate()
        {

        }

        void StartQuickJoin()
        {
            // Random join limited to rooms whose "m" property equals mode_index and with the
            // configured player count; a failure reaches OnPhoton_JoinRoomFailed through
            // RandomJoinRoomFailed.
            var join_result = PhotonNetwork.JoinRandomRoom(new Hashtable() { { "m", mode_index } }, GameSettingMgr.singleton.MaxPlayerNum);
        }

        void QuickJoinAdventure()
        {
            // Quick join for mode 0 (PVE). It uses the same region-group check as CreateRoom to
            // decide between joining now, reconnecting, or connecting first.
            isSubMenuInput = false;
            isJoinRoomUIInput = false;
            isServer = false;
            m_isJoiningRoom = true;
            bestRegion = GetChoiceRegion();
            ShowTips(UITextCtrl.Instance.joining_room_str[GameSettingMgr.singleton.language], Color.yellow);
            isQuickJoin = true;
            mode_index = 0;
            GameSettingMgr.singleton.gameMode = GameMode.PVE;
            if (PhotonNetwork.connected)
            {
                if (PunGameLobbyCtrl.IsChinaRegion(bestRegion) && PunGameLobbyCtrl.IsUsingChinaServer())
                {
                    //国内服务器,国内线路
                    StartQuickJoin();
                }
                else if (!PunGameLobbyCtrl.IsChinaRegion(bestRegion) && !PunGameLobbyCtrl.IsUsingChinaServer())
                {
                    //国外服务器,国外线路
                    StartQuickJoin();
                }
                else
                {
                    StartCoroutine(DisconnectAndReconnectTimer());
                }
            }
            else
            {
                ConnectedToServer(true);
            }
        }

        void QuickJoinParty()
        {
            // Quick join for mode 1 (PVP_Butcher), otherwise the same as QuickJoinAdventure.
            isSubMenuInput = false;
            isJoinRoomUIInput = false;
            isServer = false;
            m_isJoiningRoom = true;
            bestRegion = GetChoiceRegion();
            ShowTips(UITextCtrl.Instance.joining_room_str[GameSettingMgr.singleton.language], Color.yellow);
            isQuickJoin = true;
            mode_index = 1;
            GameSettingMgr.singleton.gameMode = GameMode.PVP_Butcher;
            if (PhotonNetwork.connected)
            {
                if (PunGameLobbyCtrl.IsChinaRegion(bestRegion) && PunGameLobbyCtrl.IsUsingChinaServer())
                {
                    //国内服务器,国内线路
                    StartQuickJoin();
                }
                else if (!PunGameLobbyCtrl.IsChinaRegion(bestRegion) && !PunGameLobbyCtrl.IsUsingChinaServer())
                {
                    //国外服务器,国外线路
                    StartQuickJoin();
                }
                else
                {
                    StartCoroutine(DisconnectAndReconnectTimer());
                }
            }
            else
            {
                ConnectedToServer(true);
            }
        }

        void BackToMainMenu()
        {
            isCanInput = false;
            // Input is ignored before the scene cover starts, so no menu key is handled during the
            // transition.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }

        public void SetControl()
        {
            // Called when the room list gives input back; the main list takes over and entry 4
            // loses its chosen highlight.
            isSubMenuInput = false;
            lobbyRoomList.ReturnControl();
            menu_list[current_index].GetComponentInParent<TextColorTransition>().HideSelected();
        }

        /// <summary>
        /// Menu entries another control can hand the input to: the room list is entry 4.
        /// </summary>
        public enum ListMode
        {
            ROOM_LIST = 4,
        }

        public void SetToOtherControl(int index)
        {
            if (index == 4)
            {
                // The room list may refuse control; then nothing here changes.
                if (lobbyRoomList.SetControl())
                {
                    isSubMenuInput = true;
                    current_index = index;
                    ShowSelected();
                    menu_list[current_index].GetComponentInParent<TextColorTransition>().BeSelected();
                    isJoinRoomUIInput = false;
                }
            }
            else
            {
                isSubMenuInput = true;
                current_index = index;
                ShowSelected();
                menu_list[current_index].GetComponentInParent<TextColorTransition>().BeSelected();
                isJoinRoomUIInput = false;
            }
        }

        CloudRegionCode GetChoiceRegion()
        {
            Debug.LogWarning("GetChoiceRegion " + server_dropdown.value);
            // The dropdown row is used as an index into avliable_region_list, so row 2 gives asia.
            int index = server_dropdown.value;
            return avliable_region_list[index];
        }

        void SetBestRegion(CloudRegionCode region_code)
        {
            // Both row indices are stored before the value is set, so OnServerChange, if it
            // reverts, uses the new row. A region not in the list changes only bestRegion.
            bestRegion = region_code;
            for (int i = 0; i < avliable_region_list.Count; ++i)
            {
                CloudRegionCode item_region = avliable_region_list[i];
                if (item_region == region_code)
                {
                    cur_server_selected_index = i;
                    cur_server_selecting_index = i;
                    server_dropdown.value = i;
                    break;
                }
            }
            Debug.LogWarning("SetBestRegion : " + bestRegion + " " + server_dropdown.value);
        }

        public void ExitOnlineGame()
        {
            PunGameLobbyCtrl.StopPhoton();
        }


        private void ShowSelected()
        {
            // Only the current entry's object is active; every other entry is switched off and
            // loses its chosen highlight.
            for (int i = 0; i < menu_count; ++i)
            {
                if (i == current_index)
                {
                    menu_list[i].gameObject.SetActive(true);
                }
                else
                {
                    menu_list[i].gameObject.SetActive(false);
                    TextColorTransition textColorTransition = menu_list[i].GetComponentInParent<TextColorTransition>();
                    if (textColorTransition != null)
                    {
                        textColorTransition.HideSelected();
                    }
                }
            }
        }

        private void CreateLobbyEnd()
        {
            // Clearing isCreatingRoom stops a later disconnect from showing the create-failed tip.
            // PUN also reports a join for the room it creates, so JoinLobbyEnd handles the switch
            // to the room screen for creators too.
            PunGameLobbyCtrl.SetRoomInfo_Ping();
            isCreatingRoom = false;
        }

        private void JoinLobbyEnd()
        {
            Debug.LogWarning("JoinLobbyEnd " + Time.frameCount);
            isCanInput = true;
            isJoinRoom = false;
            isQuickJoin = false;
            isServer = false;
            m_isJoiningRoom = false;
            // Hide also removes the input observer and Photon callbacks, and it sets isCanInput
            // false after the assignment above.
            Hide();
            UIMgr.Instance.gameRoomUI.Show();
            //房间排序所需变量先更改下
            PunGameLobbyCtrl.SetPlayerInfo_Level(((GameRecordData)PhotonNetwork.player.TagObject).record_level);
            // The player's TagObject must hold a GameRecordData, since its level and round count
            // are read through this cast.
            PunGameLobbyCtrl.SetPlayerInfo_GameRound(((GameRecordData)PhotonNetwork.player.TagObject).gameRound);
            PunGameLobbyCtrl.SetPlayerInfo_FPS(FPSChecker.Instance.AverageFPS);
        }

        void ConnectedToServer(bool isJoinRoom)
        {
            // Records that reaching the master server should continue into the pending create or
            // join.
            this.isJoinRoom = isJoinRoom;
            PunGameLobbyCtrl.ConnectToRegion(bestRegion);
        }

        [DoNotRename]
        void ShowTips(string tips_str, Color color)
        {
            // Persistent tip that stays until HideTips; input is blocked while it is shown.
            isCanInput = false;
            tips_obj.gameObject.SetActive(true);
            tips_text.text = tips_str;
            tips_text.color = color;
        }

        public void ShowTipsAndHide(string tips_str, Color color)
        {
            // Tip that ShowTipsTimer hides after 3 s, re-enabling input at the same time.
            isCanInput = false;
            tips_obj.gameObject.SetActive(true);
            tips_text.color = color;
            tips_text.text = tips_str;
            StartCoroutine(ShowTipsTimer(tips_str));
        }

        void HideTips()
        {
            tips_obj.gameObject.SetActive(false);
            isCanInput = true;
        }

        IEnumerator ShowTipsTimer(string tips_str)
        {
            tips_text.text = tips_str;
            yield return new WaitForSeconds(3f);
            tips_obj.gameObject.SetActive(false);
            isCanInput = true;
        }

        void ErrorBackToMainMenu(string tips_str)
        {
            // One-shot: stops the watchdog, shows the error for 0.5 s with a sound, then stops
            // Photon and covers back to the main menu.
            if (isHadBackToMainMenu) { return; }
            isHadBackToMainMenu = true;
            if (CheckPingTimer_IE != null)
            {
                StopCoroutine(CheckPingTimer_IE);
            }
            StartCoroutine(ErrorBackToMenuTimer(tips_str));

        }

        IEnumerator ErrorBackToMenuTimer(string tips_str)
        {
            UIMgr.Instance.sceneChange.SetTipsStr(tips_str, Color.red);
            ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.error_button.ToString());
            yield return new WaitForSeconds(0.5f);
            ExitOnlineGame();
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }

        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.ButtomWasPressed:
                    {
                        // A single press goes straight to HandleInput.
                        InputListeningData tmpInputData = (InputListeningData)obEvent.obj;
                        HandleInput(tmpInputData.input_key);
                        break;
                    }
                case ObEventType.ButtomIsPressed:
                    {
                        InputListeningData tmpInputData = (InputListeningData)obEvent.obj;
                        InputController.KeyType key = tmpInputData.input_key;
                        // Unscaled time, so held-key repeats do not depend on the time scale.
                        pressed_timer += Time.unscaledDeltaTime;
                        if (pressed_timer > pressed_time)
                        {
                            pressed_timer = 0f;
                            // Each repeat waits 10 percent less: 0.2 s, 0.18 s, 0.162 s and so on,
                            // hitting the 0.05 s floor on the 14th repeat.
                            pressed_time *= 0.9f;
                            if (pressed_time < 0.05f)
                            {
                                pressed_time = 0.05f;
                            }
                            HandleInputIsPressed(key);
                        }
                        break;
                    }
            }
        }

        void OnDestroy()
        {
            ClearSelfFromSub();
            // Removes the dropdown listeners and the room-list delegate that Start and Show
            // installed.
            server_dropdown.onValueChanged.RemoveAllListeners();
            server_dropdown.OnSelectingIndexChanged.RemoveAllListeners();
            PunGameLobbyCtrl.PhotonRoomListUpdate = null;
        }

        public void ClearSelfFromSub()
        {
            InputListeningSub.GetInstance().removeObserver(this);
        }

        void RegisterPhotonCallBack()
        {
            // Plain assignment replaces any handler already on these shared static delegates, so
            // only the last registered panel receives Photon events.
            PunGameLobbyCtrl.ConnectedMaster = OnPhoton_ConnectedToMaster;
            PunGameLobbyCtrl.ConnectedPhoton = OnPhoton_ConnectedToPhoton;
            PunGameLobbyCtrl.ConnectedMasterFailed = OnPhoton_ConnectionFail;
            PunGameLobbyCtrl.RoomCreatedFailed = OnPhoton_CreateRoomFailed;
            PunGameLobbyCtrl.RoomCreated = OnPhoton_CreatedRoom;
            PunGameLobbyCtrl.RoomJoined = OnPhoton_JoinedRoom;
            PunGameLobbyCtrl.RoomJoinedFailed = OnPhoton_JoinRoomFailed;
            PunGameLobbyCtrl.PhotonRoomListUpdate = OnPhoton_RoomListUpdate;
            PunGameLobbyCtrl.DisconnectedFromPhoton = OnPhoton_DisconnectFromPhoton;
            // Random-join failures share the named-join handler, which decides by error code.
            PunGameLobbyCtrl.RandomJoinRoomFailed = OnPhoton_JoinRoomFailed;
            PunGameLobbyCtrl.MaxCCUReached = OnPhoton_MaxCCUReach;
        }

        void UnRegisterPhotonCallBack()
        {
            // Clearing the delegates stops Photon events from reaching this panel while it is
            // hidden.
            PunGameLobbyCtrl.ConnectedMaster = null;
            PunGameLobbyCtrl.ConnectedPhoton = null;
            PunGameLobbyCtrl.ConnectedMasterFailed = null;
            PunGameLobbyCtrl.RoomCreatedFailed = null;
            PunGameLobbyCtrl.RoomCreated = null;
            PunGameLobbyCtrl.RoomJoined = null;
            PunGameLobbyCtrl.RoomJoinedFailed = null;
            PunGameLobbyCtrl.PhotonRoomListUpdate = null;
            PunGameLobbyCtrl.DisconnectedFromPhoton = null;
            PunGameLobbyCtrl.RandomJoinRoomFailed = null;
            PunGameLobbyCtrl.MaxCCUReached = null;
        }

        void OnPhoton_ConnectedToPhoton()
        {

        }

        void OnPhoton_RoomListUpdate()
        {
            RoomListUpdate();
        }

        void OnPhoton_ConnectedToMaster()
        {
            Debug.LogWarning("OnPhotonConnectedToMaster " + isJoinRoom);
            // Nothing happens unless a create or join is pending.
            if (isJoinRoom)
            {
                if (isServer)
                {
                    // Already in a room as creator: the creation is treated as done.
                    if (PhotonNetwork.inRoom)
                    {
                        OnPhoton_CreatedRoom();
                        isCanInput = false;
                    }
                    else
                    {
                        StartCreateRoom();
                    }
                }
                else
                {
                    if (PhotonNetwork.inRoom)
                    {
                        // A joiner still in a room leaves it first and then starts the pending
                        // quick or named join.
                        PunGameLobbyCtrl.LeaveRoom();
                        if (isQuickJoin)
                        {
                            StartQuickJoin();
                        }
                        else
                        {
                            StartJoinRoom();
                        }
                        isCanInput = false;
                    }
                    else
                    {
                        if (isQuickJoin)
                        {
                            StartQuickJoin();
                        }
                        else
                        {
                            StartJoinRoom();
                        }
                    }
                }
            }
        }

        void OnPhoton_ConnectionFail(DisconnectCause cause)
        {
            Debug.LogWarning("OnPhotonConnectionFail isPinging : " + isPinging);
            // During pinging only the flag is set and the waiting coroutine decides. In offline
            // mode the offline action runs, and otherwise the lobby returns to the main menu.
            if (isPinging)
            {
                pingServerError = true;
            }
            else if (isShowInOfflineUI)
            {
                if (offlineUIConnectedError != null)
                {
                    offlineUIConnectedError();
                }
            }
            else
            {
                ErrorBackToMainMenu(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language]);
            }
        }

        void OnPhoton_MaxCCUReach()
        {
            // Read by ResetServerTimer to choose the server-full message.
            isServerFulled = true;
        }

        void OnPhoton_CreatedRoom()
        {
            CreateLobbyEnd();
        }

        void OnPhoton_CreateRoomFailed(object[] codeAndMsg)
        {
            Debug.LogWarning("OnPhotonCreateRoomFailed");
            // Sub input is dropped so the main list takes input again after the error tip.
            isSubMenuInput = false;
            if (isShowInOfflineUI)
            {
                if (offlineUICreateError != null)
                {
                    offlineUICreateError();
                }
            }
            else
            {
                //Photon Error code = 32766
                if (codeAndMsg.Length > 0 && Convert.ToInt32(codeAndMsg[0]) == 32766)
                {
                    // For this error code the same-name message is formatted with the room name
                    // the player entered.
                    string tips_tmp_str = string.Format(UITextCtrl.Instance.same_room_name_str[GameSettingMgr.singleton.language], room_name);
                    ShowTipsAndHide(tips_tmp_str, Color.red);
                }
                else
                {
                    ShowTipsAndHide(UITextCtrl.Instance.creating_room_failed_str[GameSettingMgr.singleton.language], Color.red);
                }
            }
        }

        void OnPhoton_JoinedRoom()
        {
            JoinLobbyEnd();
        }

        void OnPhoton_JoinRoomFailed(object[] codeAndMsg)
        {
            isSubMenuInput = false;
            string return_str = UITextCtrl.Instance.join_room_failed_str[GameSettingMgr.singleton.language];
            if (codeAndMsg.Length > 0)
            {
                // Each listed code picks its own message: 32758 uses the room-name message, and
                // 32765 the room-full message.
                if (Convert.ToInt32(codeAndMsg[0]) == 32758)
                {
                    return_str = string.Format(UITextCtrl.Instance.without_room_str[GameSettingMgr.singleton.language], room_name);
                }
                else if (Convert.ToInt32(codeAndMsg[0]) == 32765)
                {
                    return_str = UITextCtrl.Instance.room_member_full_str[GameSettingMgr.singleton.language];
                }
                else if (Convert.ToInt32(codeAndMsg[0]) == 32760)
                {
                    // For 32760 the player hosts a public room named after their nickname instead.
                    // mode_index is unchanged, so the new room's "m" matches the quick-join mode.
                    room_name = NetworkMgr.gameLobbyCtrl.NickName + "'s Room ";
                    isPrivate = false;
                    isQuickJoin = false;
                    isServer = true;
                    isCreatingRoom = true;
                    StartCreateRoom();
                    return;
                }
            }
            // Offline mode sends the text to offlineUIJoinError; otherwise it appears as a 3 s red
            // tip.
            if (isShowInOfflineUI)
            {
                if (offlineUIJoinError != null)
                {
                    offlineUIJoinError(return_str);
                }
            }
            else
            {
                ShowTipsAndHide(return_str, Color.red);
            }
        }

        void OnPhoton_DisconnectFromPhoton()
        {
            // The message depends on whether a join or a create was pending; a disconnect with
            // neither pending shows nothing.
            if (m_isJoiningRoom)
            {
                ShowTipsAndHide(UITextCtrl.Instance.join_room_failed_str[GameSettingMgr.singleton.language], Color.red);
            }
            else if (isCreatingRoom)
            {
                ShowTipsAndHide(UITextCtrl.Instance.creating_room_failed_str[GameSettingMgr.singleton.language], Color.red);
            }
        }

        public void OnOverMenu(int index)
        {
            // Pointer hover moves the highlight only on the main list; it is ignored while a sub
            // panel owns input.
            if (!isCanInput) { return; }
            if (isSubMenuInput) { return; }
            ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.change_button.ToString());
            isSubMenuInput = false;
            current_index = index;
            ShowSelected();
        }

        public void OnClickMenu(int index)
        {
            if (!isCanInput) { return; }
            // Clicks are allowed from the room list while the join panel is closed, so a menu
            // click can take input back from the list; other sub panels block clicks.
            if (isSubMenuInput && current_index != 4) { return; }
            if (isSubMenuInput && current_index == 4 && isJoinRoomUIInput) { return; }
            isSubMenuInput = false;
            ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.click_button.ToString());
            current_index = index;
            ShowSelected();
            Confirm();
        }
    }
}
