/*
 * Runs the title-screen menu: it waits for a first key press, then lets the player move a single
 * highlight over six entries and confirm one. Start resolves DDSystem and builds the localized
 * names. The first Update calls Init, which handles a lobby id from the command line, reads the
 * stored profile and preselects Continue (index 0) when it can be loaded or Single Player (index
 * 1) otherwise. Confirming maps indexes 0 to 5 onto continue, single player, the starGameUI
 * sub-menu, manual, settings and quit. While that sub-menu is open, isOtherInput makes HandleInput
 * forward keys to starGameUI until ShowMenu runs again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using Steamworks;

namespace Solvenex
{
    public class MainMenu : MonoBehaviour
    {
        /// <summary>
        /// Static, so the command-line lobby check in Init runs once per process, not once for each
        /// new MainMenu instance.
        /// </summary>
        private static bool isReadCommand = false;

        /// <summary>
        /// ComfirmItem handles indexes 0 to 5 and InitTextStr builds six names that ChangeLanguage
        /// reads by the same index, so the list must not hold more than six entries.
        /// </summary>
        public List<GameObject> menuList;
        private int m_index;
        private int menu_count;

        /// <summary>
        /// When false, Continue's label is hidden and the Up and Down branches step over index 0.
        /// </summary>
        private bool isCanLoadProfile = true;
        private bool isWaitToStart = true;
        /// <summary>
        /// Counts down in Update: no start key is taken in Update for the first 1.5 seconds. After
        /// the start press it is set to 0.05, and HandleInput drops keys while it is still above
        /// zero.
        /// </summary>
        private float isCanInputStartTimer = 1.5f;

        private DDSystem ddSystem;

        private Vector3 tarPos = new Vector3(0, 0, 0);
        /// <summary>
        /// Moving move_transform 800 units down takes the menu off screen.
        /// </summary>
        private Vector3 farPos = new Vector3(0, -800, 0);
        private List<DictionaryOfGameLanguageAndString> menu_name_list;
        public Transform move_transform;
        public VersionData versionData;

        /// <summary>
        /// False makes the first Update call Init; ReInit sets it to true, so Init is skipped.
        /// </summary>
        private bool isInit = false;
        private void Awake()
        {
            GameSettingMgr.singleton.isTest = false;
        }
        // Start is called before the first frame update
        private void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            menu_count = menuList.Count;
            // Fills menu_name_list and pressedStartTips, which ChangeLanguage and ShowPressedTips
            // read later.
            InitTextStr();

            ddSystem.stageCtrl.ResetEveryClientsLoadSceneOverTag();

            DiscordController.Instance.UpdateDetails("In Menu", string.Empty);

            // Every menu load sets global volume back to full and time back to normal speed.
            AudioListener.volume = 1;
            Time.timeScale = 1;

            //游戏数据初始化。
            GameSettingMgr.singleton.ResetSeed();
        }

        private void Init()
        {
            isInit = true;
            if (!isReadCommand)
            {
                isReadCommand = true;
                // Scans for "+connect_lobby" followed by a value. If the flag appears more than
                // once, the last one wins; if it is the final argument, it is ignored.
                string[] CommandArray = System.Environment.GetCommandLineArgs();
                string lobby_id_str = string.Empty;
                for (int i = 0; i < CommandArray.Length; i++)
                {
                    Debug.Log($"Command : {CommandArray[i]}");

                    if (CommandArray[i].Equals("+connect_lobby") && i + 1 < CommandArray.Length)
                    {
                        lobby_id_str = CommandArray[i + 1];
                    }
                }

                if (lobby_id_str != string.Empty)
                {
                    // Convert.ToUInt64 throws on text that is not a number. A lobby is joined only
                    // when the id is neither Nil nor invalid.
                    ulong lobby_id = Convert.ToUInt64(lobby_id_str);
                    CSteamID steamIDLobby = new CSteamID(lobby_id);

                    if (steamIDLobby != CSteamID.Nil && steamIDLobby.IsValid())
                    {
                        // The cast requires gameLobbyCtrl to be a SteamGameLobbyCtrl at this
                        // point.
                        SteamGameLobbyCtrl gameLobby = (SteamGameLobbyCtrl)NetworkMgr.gameLobbyCtrl;
                        gameLobby.OnJoinRequestedLobby(steamIDLobby);
                    }
                }
            }

            TextMeshProUGUI versionText = transform.Find("versionText").GetComponent<TextMeshProUGUI>();
            versionText.text = versionData.version;

            string cur_pun_version = versionData.pun_version;

            // Clears per-session state before the profile is checked: the load flag, the offline
            // data and the scene-change cover.
            GameSettingMgr.singleton.isLoadProfile = false;
            OffLineDataMgr.singleton.clearData();
            UIMgr.Instance.sceneChange.Empty();
            ddSystem.menuInputCtrl.SetMenuButtom();

            //读取存档。
            string str_profile = GameDataPersistance.GetProfile();
            // Continue is allowed only if the text parses and "profile" holds isCanLoadProfile
            // true, with curStage non-empty when present, no "version" key, and a matching profile
            // version. For example {"profile":{"isCanLoadProfile":true,"curStage":""}} turns
            // Continue off.
            if (!str_profile.Equals(string.Empty))
            {
                object objectOfprofile = MiniJSON.Json.Deserialize(str_profile);

                if (objectOfprofile == null)
                {
                    isCanLoadProfile = false;
                }
                else
                {
                    Dictionary<string, object> profile = objectOfprofile as Dictionary<string, object>;

                    //标志存档是否可读。
                    Dictionary<string, object> data = profile["profile"] as Dictionary<string, object>;
                    if (data.ContainsKey("isCanLoadProfile"))
                    {
                        bool isCan = Convert.ToBoolean(data["isCanLoadProfile"]);
                        isCanLoadProfile = isCan;

                        if (data.ContainsKey("curStage"))
                        {
                            string cur_stage = Convert.ToString(data["curStage"]);
                            //如果当前关卡名称不存在，则设定为无存档。
                            if (cur_stage == string.Empty || cur_stage == null)
                            {
                                isCanLoadProfile = false;
                            }
                        }
                    }
                    else
                    {
                        isCanLoadProfile = false;
                    }

                    // The mere presence of a "version" key turns loading off, whatever its value.
                    if (data.ContainsKey("version"))
                    {
                        isCanLoadProfile = false;
                    }
                }
            }
            else
            {
                isCanLoadProfile = false;
            }

            string profile_version_info = GameDataPersistance.GetProfileVersionInfo();
            // With no stored version info, the current profile version is adopted and saved, so a
            // first run passes the check below.
            if (profile_version_info.Equals(string.Empty))
            {
                profile_version_info = versionData.profile_version;
                GameDataPersistance.SaveProfileVersionInfo(versionData.profile_version);
            }

            // A mismatch turns Continue off and stores the current version, so at the next Init
            // only the profile content decides.
            if (versionData.profile_version != profile_version_info)
            {
                isCanLoadProfile = false;
                GameDataPersistance.SaveProfileVersionInfo(versionData.profile_version);
            }

            // Preselects Continue when it is usable, otherwise Single Player.
            if (isCanLoadProfile)
            {
                m_index = 0;
            }
            else
            {
                m_index = 1;
            }
            ShowSelectItem();
        }

        /// <summary>
        /// Repeats Init's setup for a menu that is returning. It leaves out the command line,
        /// offline-data clearing and the curStage and "version" checks, saves no version info, and
        /// opens the menu at once with no wait for a start key.
        /// </summary>
        public void ReInit()
        {
            isInit = true;
            isWaitToStart = false;

            menu_count = menuList.Count;
            InitTextStr();

            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            TextMeshProUGUI versionText = transform.Find("versionText").GetComponent<TextMeshProUGUI>();
            versionText.text = versionData.version;

            GameSettingMgr.singleton.isLoadProfile = false;
            UIMgr.Instance.sceneChange.Empty();

            //读取存档。
            string str_profile = GameDataPersistance.GetProfile();
            if (!str_profile.Equals(string.Empty))
            {
                object objectOfprofile = MiniJSON.Json.Deserialize(str_profile);

                if (objectOfprofile == null)
                {
                    isCanLoadProfile = false;
                }
                else
                {
                    Dictionary<string, object> profile = objectOfprofile as Dictionary<string, object>;

                    //标志存档是否可读。
                    Dictionary<string, object> data = profile["profile"] as Dictionary<string, object>;
                    if (data.ContainsKey("isCanLoadProfile"))
                    {
                        bool isCan = Convert.ToBoolean(data["isCanLoadProfile"]);
                        isCanLoadProfile = isCan;
                    }
                    else
                    {
                        isCanLoadProfile = false;
                    }
                }
            }
            else
            {
                isCanLoadProfile = false;
            }

            string profile_version_info = GameDataPersistance.GetProfileVersionInfo();
            if (profile_version_info.Equals(string.Empty))
            {
                profile_version_info = versionData.profile_version;
            }

            // Unlike Init, a mismatch here only turns Continue off; nothing is saved.
            if (versionData.profile_version != profile_version_info)
            {
                isCanLoadProfile = false;
            }

            if (isCanLoadProfile)
            {
                m_index = 0;
            }
            else
            {
                m_index = 1;
            }
            ShowSelectItem();
            ShowMenu();
            HidePressedTips();
        }

        /// <summary>
        /// Routes input to the main menu layer, shows the localized prompt and adds another
        /// UI/DMR/DMR_AD instance on each call.
        /// </summary>
        public void ShowPressedTips()
        {
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.MainMenu;

            // Looked up on first use, so it works whichever of this method or HidePressedTips runs
            // first.
            if (pressedStartText == null)
                pressedStartText = transform.Find("press_key_tips").GetComponent<TextMeshProUGUI>();
            pressedStartText.text = pressedStartTips[GameSettingMgr.singleton.language];
            pressedStartText.GetComponent<TextColorTransition>().BeSelected();
            ShowDMRAD();
        }

        private void HidePressedTips()
        {
            if (pressedStartText == null)
                pressedStartText = transform.Find("press_key_tips").GetComponent<TextMeshProUGUI>();
            pressedStartText.gameObject.SetActive(false);
        }

        private void ShowDMRAD()
        {
            GameObject dmr = Instantiate(Resources.Load("UI/DMR/DMR_AD")) as GameObject;
            dmr.transform.SetParent(transform);
            // As the first sibling it is drawn behind the menu's other UI children.
            dmr.transform.SetAsFirstSibling();
        }

        // Update is called once per frame
        private void Update()
        {
            if (!isInit)
            {
                Init();
            }

            // The timer keeps falling below zero; isWaitToStart alone stops a second start after
            // the first key.
            isCanInputStartTimer -= Time.deltaTime;
            if (isCanInputStartTimer < 0 && isWaitToStart)
            {
                // Input.anyKeyDown also counts mouse buttons.
                if (Input.anyKeyDown)
                {
                    isWaitToStart = false;
                    isCanInputStartTimer = 0.05f;
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    ShowMenu();
                    HidePressedTips();
                    return;
                }
            }
        }

        public void HandleInput(InputController.KeyType input)
        {
            // A routed key starts the menu even inside the 1.5 second window that Update waits
            // out, and it is used up rather than acted on.
            if (isWaitToStart)
            {
                isWaitToStart = false;
                isCanInputStartTimer = 0.05f;
                ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                ShowMenu();
                HidePressedTips();
                return;
            }

            if (isCanInputStartTimer > 0)
                return;

            // Set by StartGame, which is reached only from index 2, so keys go to starGameUI while
            // m_index stays 2; at any other index they are dropped.
            if (isOtherInput)
            {
                switch (m_index)
                {
                    case 2:
                        UIMgr.Instance.starGameUI.HandleInput(input);
                        break;

                    default:
                        break;
                }
                return;
            }

            switch (input)
            {
                case InputController.KeyType.Down:

                    // With six entries and no profile, Down from 5 gives (5 + 1) % 6 = 0, which is
                    // then moved to 1 to skip Continue.
                    m_index = (m_index + 1) % menu_count;

                    if (!isCanLoadProfile)
                    {
                        if (m_index == 0)
                        {
                            m_index = 1;
                        }
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    ShowSelectItem();
                    break;

                case InputController.KeyType.Up:

                    // Up from 0 wraps to the last entry. With no profile, Up from 1 would land on
                    // 0 and jumps to 5 instead.
                    if (m_index == 0)
                    {
                        m_index = menu_count - 1;
                    }
                    else
                    {
                        m_index = (m_index - 1) % menu_count;
                        if (!isCanLoadProfile)
                        {
                            if (m_index == 0)
                            {
                                m_index = menu_count - 1;
                            }
                        }
                    }

                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    ShowSelectItem();
                    break;

                case InputController.KeyType.PickUp:

                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    ComfirmItem();
                    break;

                case InputController.KeyType.EXIT:

                    ddSystem.audioMgr.playSoundEffect(AudioCategory.back_button.ToString(), false, false, true);
                    // The exit key does not quit; it only moves the highlight to the last entry,
                    // and a confirm is still needed.
                    m_index = menu_count - 1;
                    ShowSelectItem();
                    break;
            }
        }

        public void ContiunesGame()
        {
            Debug.LogWarning("ContiunesGame");

            // On success the scene-change cover is moved on screen and loads the profile.
            // Otherwise the main menu layer is restored, because ComfirmItem had switched input to
            // IGNORE.
            if (isCanLoadProfile)
            {
                GameSettingMgr.singleton.isLoadProfile = true;
                UIMgr.Instance.sceneChange.transform.localPosition = new Vector3(0, 0, 0);
                UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.LoadProfile);
            }
            else
            {
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.MainMenu;
            }
        }

        /// <summary>
        /// Sets up a one-player PVE game on Controller_1 and starts the local-data load behind the
        /// cover; the input layer stays at IGNORE as ComfirmItem left it.
        /// </summary>
        private void SinglePlayer()
        {
            Debug.LogWarning("StartGame");
            HideMenu();
            UIMgr.Instance.sceneChange.transform.localPosition = new Vector3(0, 0, 0);
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.LoadDataOnLocal);
            GameSettingMgr.singleton.player_num = 1;
            GameSettingMgr.singleton.gameMode = GameMode.PVE;
            GameSettingMgr.singleton.type_list = new List<ControllerType> { ControllerType.Controller_1 };
            GameSettingMgr.singleton.gameType = GameType.SingelPlayer;
            
            DiscordController.Instance.UpdateDetails("Single Player", "Playing");
        }
            
        private IEnumerator DelayDestroySystem()
        {
            // Waits two end-of-frame points before destroying the DDSystem object.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Destroy(ddSystem.gameObject);
        }

        private void StartGame()
        {
            // From now on HandleInput forwards keys to starGameUI; the layer goes back to MainMenu
            // so those keys still reach this component.
            isOtherInput = true;
            HideMenu();
            UIMgr.Instance.starGameUI.Show();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.MainMenu;
        }

        private void Setting()
        {
            // Records where Settings should return input before switching the layer to Setting.
            UIMgr.Instance.settingUI.lastInputLayer = InputController.InputLayer.MainMenu;
            UIMgr.Instance.settingUI.Show();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Setting;
        }

        private void ShowManualUI()
        {
            UIMgr.Instance.manualUI.lastInputLayer = InputController.InputLayer.MainMenu;
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.ManualUI;
            UIMgr.Instance.manualUI.Show();
        }

        private IEnumerator ShowManualUITimer()
        {
            yield return new WaitForSeconds(1.5f);
            UIMgr.Instance.manualUI.lastInputLayer = InputController.InputLayer.MainMenu;
            UIMgr.Instance.manualUI.Show();
        }

        private void ExitGame()
        {
            Application.Quit();
        }

        public void HideMenu()
        {
            move_transform.transform.localPosition = farPos;
        }

        public void ShowMenu()
        {
            // Ends forwarding to starGameUI and takes back main menu input before sliding the menu
            // in.
            isOtherInput = false;
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.MainMenu;
            ChangeLanguage();
            move_transform.localPosition = tarPos;
        }

        private IEnumerator DelaySetInputLayer()
        {
            yield return new WaitForSeconds(1.0f);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.MainMenu;
        }

        private void ResetMenu()
        {
            m_index = 1;
            ShowSelectItem();
        }

        private void ShowSelectItem()
        {
            for (int i = 0; i < menu_count; i++)
            {
                if (i == m_index)
                {
                    menuList[i].SetActive(true);
                }
                else
                {
                    menuList[i].SetActive(false);
                }
            }
        }

        private void ComfirmItem()
        {
            // Cancels this component's pending coroutines, such as a delayed layer reset, so they
            // cannot override the layer set below.
            StopAllCoroutines();
            // Blocks menu input while the choice runs. Cases 2, 3 and 4 and a failed Continue set
            // their own layer; a successful Continue, Single Player and quit leave it at IGNORE.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            switch (m_index)
            {
                //Continues
                case 0:

                    ContiunesGame();
                    break;

                //Start Game
                case 1:

                    SinglePlayer();
                    break;
                case 2:

                    StartGame();
                    break;
                case 3:

                    ShowManualUI();

                    break;

                case 4:

                    Setting();

                    break;
                case 5:
                    ExitGame();
                    break;
            }
        }

        public void MenuClick(int index)
        {
            if (isOtherInput) return;
            // Clicks and hovers count only while the main menu layer has input, so anything
            // clicked after a confirm switched to IGNORE is ignored.
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.MainMenu)
                return;
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.IGNORE)
            {
                m_index = index;
                ShowSelectItem();
                ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                ComfirmItem();
            }
        }

        public void MenuOver(int index)
        {
            if (isOtherInput) return;
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.MainMenu)
                return;
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.IGNORE)
            {
                // Unlike the keyboard, hover can land on index 0 when Continue is hidden, but a
                // hidden label cannot normally be hovered.
                ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                m_index = index;
                ShowSelectItem();
            }
        }

        private void ChangeLanguage()
        {
            for (int i = 0; i < menu_count; i++)
            {
                // Labels follow the same index order as the ComfirmItem cases.
                menuList[i].transform.parent.GetComponent<TextMeshProUGUI>().text = menu_name_list[i][GameSettingMgr.singleton.language];
            }

            // Continue's whole label is hidden without a loadable profile; when shown, it is
            // coloured continues_color.
            if (isCanLoadProfile)
            {
                menuList[0].transform.parent.gameObject.SetActive(true);
                menuList[0].transform.parent.GetComponent<TextMeshProUGUI>().color = continues_color;
            }
            else
            {
                menuList[0].transform.parent.gameObject.SetActive(false);
            }
        }

        private void InitTextStr()
        {
            pressedStartTips = UITextCtrl.Instance.press_start_str;

            menu_name_list = new List<DictionaryOfGameLanguageAndString>();
            menu_name_list.Add(UITextCtrl.Instance.continues_str);
            menu_name_list.Add(UITextCtrl.Instance.single_play_str);
            menu_name_list.Add(UITextCtrl.Instance.multi_play_str);
            menu_name_list.Add(UITextCtrl.Instance.manual_str);
            menu_name_list.Add(UITextCtrl.Instance.options_str);
            menu_name_list.Add(UITextCtrl.Instance.exit_game_str);
        }

        private DictionaryOfGameLanguageAndString pressedStartTips;
        private TextMeshProUGUI pressedStartText;

        /// <summary>
        /// Orange tint used only for the Continue label.
        /// </summary>
        private Color continues_color = new Color(1.0f, 0.6f, 0f);

        private bool isOtherInput = false;
    }
}
