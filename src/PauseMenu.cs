/*
 * Runs the in-game pause menu. Opening it freezes MyTime outside online multiplayer, shows a
 * highlighted list of entries, and routes key input and pointer clicks to resume, back to main
 * menu, manual, settings or quit. The isShow flag and the input layer on DDSystem's input
 * controller together decide whether input reaches the menu. Layer switches on open and close wait
 * four frame ends through coroutines. Back-to-menu and quit go through a confirmation box
 * (sameKeyTips) and, online, tell other players by a Photon RPC that names a private callback on
 * this same menu path. The component registers with BeforeStageChangeSub in Start and unregisters
 * on destroy, so a stage change force-closes an open menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class PauseMenu : MonoBehaviour, Observer
    {
        /// <summary>
        /// Highlight objects, one per entry in ComfirmItem's index order (0 resume, 1 back to main
        /// menu, 2 manual, 3 settings, 4 exit). Only the selected one is active, and each one's
        /// parent carries the entry's TextMeshPro label.
        /// </summary>
        public List<GameObject> menuList;

        private DDSystem ddSystem;
        /// <summary>
        /// Parking position used to hide the menu off-screen; tarPos is where ShowMenu places it.
        /// </summary>
        private Vector3 farPos = new Vector3(-5000.0f, -5000.0f, 0);
        private Vector3 tarPos = new Vector3(0, 58.0f, 0);

        /// <summary>
        /// Selected entry, kept within 0..menu_count-1 by the wrapping in HandleInput.
        /// </summary>
        private int m_index;

        /// <summary>
        /// Cached menuList.Count, read again in every ResetMenu.
        /// </summary>
        private int menu_count;

        /// <summary>
        /// Labels per entry, indexed like menuList and then by language; InitTextStr replaces
        /// whatever the inspector set.
        /// </summary>
        public List<DictionaryOfGameLanguageAndString> menu_name_list;
        public SameKeyTips sameKeyTips;

        /// <summary>
        /// True while the confirmation box is open. HandleInput then forwards every key to
        /// sameKeyTips, and the pointer handlers ignore the menu.
        /// </summary>
        private bool exitGameInput = false;

        public DictionaryOfGameLanguageAndString backToMainMenuTips;
        public DictionaryOfGameLanguageAndString exitGameTips;

        private const string obj_path = "UI_Root/Menu_Canvas/PauseMenu";

        /// <summary>
        /// ddSystem is also looked up lazily in RpcPauseGame and ShowMenu, because Unity runs Start
        /// only once the object is active, so pausing on an inactive menu reaches those methods
        /// first.
        /// </summary>
        void Start()
        {
            menu_count = menuList.Count;
            if (ddSystem == null)
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            BeforeStageChangeSub.getInstance().addObserver(this);
        }

        /// <summary>
        /// Dispatches one key while the menu is shown. Down and Up move the highlight with
        /// wrap-around, PickUp confirms the highlighted entry and EXIT resumes. Keys arriving while
        /// the menu is hidden are dropped.
        /// </summary>
        public void HandleInput(InputController.KeyType input)
        {
            if (isShow == false)
                return;
            if (exitGameInput)
            {
                sameKeyTips.HandleInput(input);
                return;
            }
            switch (input)
            {
                case InputController.KeyType.Down:
                    // With 5 entries, index 4 moves to (4+1)%5 = 0.
                    m_index = (m_index + 1) % menu_count;
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.change_button.ToString(),false,false,true);
                    ShowSelectItem();
                    break;
                case InputController.KeyType.Up:
                    // Going up from 0 wraps to the last entry, e.g. 4 with five entries, since
                    // C#'s modulo alone would give -1.
                    if(m_index == 0)
                    {
                        m_index = menu_count - 1;
                    }
                    else
                    {
			m_index = (m_index - 1) % menu_count;
                    }
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.change_button.ToString(),false,false,true);
                    ShowSelectItem();
                    break;
                case InputController.KeyType.PickUp:
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.click_button.ToString(),false,false,true);
                    ComfirmItem();
                    break;
                case InputController.KeyType.EXIT:
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.back_button.ToString(),false,false,true);
                    ResumeGame();
                    break;
            }

        }

        

        /// <summary>
        /// Time scale to restore on resume. It is never stored as 0, so resuming cannot leave the
        /// game frozen; ReShow takes a value of the same kind.
        /// </summary>
        private float old_time_scale = 1;
        public float OldTimeScale { get { return old_time_scale; } }
        /// <summary>
        /// Entry point for pausing; a second call while shown does nothing. The object is activated
        /// first because Unity cannot start the coroutine in RpcPauseGame on an inactive object.
        /// </summary>
        public void PauseGame()
        {
            if (isShow == true)
                return;
            this.gameObject.SetActive(true);
            RpcPauseGame();
        }

        private void RpcPauseGame()
        {
            if(ddSystem == null)
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.back_button.ToString(),false,false,true);

            ddSystem.menuInputCtrl.SetMenuButtom();
            isShow = true;
            ShowMenu();
            // Time is frozen only outside online multiplayer, and a saved scale of 0 is kept as 1.
            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                old_time_scale = MyTime.timeScale;
                if(old_time_scale == 0)
                {
                    old_time_scale = 1;
                }
                MyTime.timeScale = 0f;
            }
            ddSystem.joystickCtrl.StopShakeJoystick();
            // The input layer switches to PauseMenu only after four frame ends, and only if the
            // menu was not closed in the meantime.
            StartCoroutine(DalaySetPauseGame());
        }


        /// <summary>
        /// Redisplays the menu without the sound, button-mode or input-layer changes that
        /// RpcPauseGame makes. The scale to restore comes from the caller, and 0 becomes 1 as in
        /// RpcPauseGame.
        /// </summary>
        public void ReShow(float old_time_scale)
        {
            isShow = true;
            ShowMenu();
            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                this.old_time_scale = old_time_scale;
                if (this.old_time_scale == 0)
                {
                    this.old_time_scale = 1;
                }
                MyTime.timeScale = 0f;
            }
        }

        IEnumerator DalaySetPauseGame()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            if (isShow)
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.PauseMenu;
        }


        /// <summary>
        /// Does nothing when the menu is not shown, so a second call has no effect.
        /// </summary>
        public void ResumeGame()
        {
            if (isShow == false)
                return;
				RpcResumeGame();
        }

        private void RpcResumeGame()
        {
            isShow = false;
            
			// IME failures are only logged, so the rest of the resume still runs.
			try
			{
				Win32Help.SetImeEnable(false);			
            }
			catch (Exception e)
			{
				Debug.LogError("Set IME Error , " + e);
			}

            Input.imeCompositionMode = IMECompositionMode.Off;

            ddSystem.menuInputCtrl.SetGameButtom();
            HideMenu();
            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                // Restores the scale saved at pause time; in online games it was never changed.
                MyTime.timeScale = old_time_scale;
            }
            // Unlike the pause side, the GAME layer is set after four frame ends without checking
            // isShow.
            StartCoroutine(DalaySetGame());	
        }

        IEnumerator DalaySetGame()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
        }

        

        /// <summary>
        /// Leaves for the main menu at once: input is ignored from here on and, online, the other
        /// clients are told first through an RPC.
        /// </summary>
        public void BackToMainMenu()
        {
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            HideMenu();
            if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
            {
                UICallMethodEventMessage msg = new UICallMethodEventMessage();
                // The string names OtherBackToMainMenuCallBack on the menu at obj_path, so
                // renaming that method requires changing this string.
                msg.method_name = "OtherBackToMainMenuCallBack";
                msg.string_para = NetworkMgr.gameLobbyCtrl.NickName;
                msg.receiver_name = obj_path;
                UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent",
                    PhotonTargets.Others, 
                    msg);
            }
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }

        /// <summary>
        /// Covers the screen without choosing a scene, waits 2 seconds, then loads the main menu.
        /// </summary>
        IEnumerator DelayBackToMainMenu()
        {
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.Null);
            yield return new WaitForSeconds(2);
            UIMgr.Instance.sceneChange.LoadMainMenu();
        }

        /// <summary>
        /// Runs on a client when another player goes back to the main menu. It saves the profile
        /// and game data, sets PunGameLobbyCtrl.isOtherExitGame and shows a 2-second yellow tip
        /// with that player's nickname; it does not change scene.
        /// </summary>
        void OtherBackToMainMenuCallBack(UICallMethodEventMessage evet)
        {
            string nick_name = evet.string_para;
            ddSystem.profileMgr.SaveProfile(false);
            ddSystem.gameDataMgr.SaveData();
            GameDataPersistance.SaveData();
            PunGameLobbyCtrl.isOtherExitGame = true;
            string disappear_tip = string.Format(UITextCtrl.Instance.sb_exit_game_str[GameSettingMgr.singleton.language],
                nick_name);
            // Non-PVE rooms with more than two players use the PvP wording; every other case keeps
            // the generic wording.
            if(GameSettingMgr.singleton.gameMode != GameMode.PVE)
            {
                if(PhotonNetwork.room.PlayerCount > 2)
                {
                    disappear_tip = string.Format(UITextCtrl.Instance.sb_exit_game_pvp_str[GameSettingMgr.singleton.language],
                        nick_name);
                    UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(
                   disappear_tip, Color.yellow, 2);
                    return;
                }
                else
                {
                    UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(
                   disappear_tip, Color.yellow, 2);
                }
            }
            else
            {
                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(
                   disappear_tip, Color.yellow, 2);
            }
        }

        /// <summary>
        /// After 3 seconds, clears the tip text and covers the screen to load the given scene.
        /// </summary>
        IEnumerator DelayChangeScene(SceneChange.LoadScene scene)
        {
            yield return new WaitForSeconds(3);
            UIMgr.Instance.sceneChange.SetTipsStr(string.Empty, Color.white);
            UIMgr.Instance.sceneChange.Cover(scene);
        }

        

        private void Setting()
        {
            UIMgr.Instance.settingUI.lastInputLayer = InputController.InputLayer.PauseMenu;
            UIMgr.Instance.settingUI.Show();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Setting;
        }

        /// <summary>
        /// Same hand-off as Setting, except the input layer switches before Show instead of after
        /// it.
        /// </summary>
        private void ShowManualUI()
        {
            UIMgr.Instance.manualUI.lastInputLayer = InputController.InputLayer.PauseMenu;
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.ManualUI;
            UIMgr.Instance.manualUI.Show();
        }


        /// <summary>
        /// Quits the application. Offline, the profile is saved with true; online, the others are
        /// notified through the OtherExitGameCallBack RPC and the profile is saved with false.
        /// Input is ignored during the delayed quit.
        /// </summary>
        private void ExitGame()
        {
            MyTime.timeScale = 1;
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            Debug.Log("exit game");
            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                ddSystem.profileMgr.SaveProfile(true);
            }
            else
            {
                UICallMethodEventMessage msg = new UICallMethodEventMessage();
                msg.method_name = "OtherExitGameCallBack";
                msg.string_para = NetworkMgr.gameLobbyCtrl.NickName;
                msg.receiver_name = obj_path;
                UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent",
                    PhotonTargets.Others,
                    msg);
                ddSystem.profileMgr.SaveProfile(false);
			}
            StartCoroutine(DelayQuit());
        }


        /// <summary>
        /// Waits 1 second, stops Photon, waits another 0.5 seconds, then quits.
        /// </summary>
        IEnumerator DelayQuit()
        {
            yield return new WaitForSeconds(1.0f);
            Debug.Log("DelayQuit game");
            PunGameLobbyCtrl.StopPhoton();
            yield return new WaitForSeconds(0.5f);
            Application.Quit();
        }

        /// <summary>
        /// Runs on a client when another player quits, with the same saves and tip as
        /// OtherBackToMainMenuCallBack. In PVE, or with at most two players, it also moves to the
        /// OffLine scene after 3 seconds. In a non-PVE room of three or more, the early return
        /// skips that scene change.
        /// </summary>
        void OtherExitGameCallBack(UICallMethodEventMessage evet)
        {
            string nick_name = evet.string_para;
            ddSystem.profileMgr.SaveProfile(false);
            ddSystem.gameDataMgr.SaveData();
            GameDataPersistance.SaveData();
            PunGameLobbyCtrl.isOtherExitGame = true;
            string disappear_tip = string.Format(UITextCtrl.Instance.sb_exit_game_str[GameSettingMgr.singleton.language],
                nick_name);
            if (GameSettingMgr.singleton.gameMode != GameMode.PVE)
            {
                if (PhotonNetwork.room.PlayerCount > 2)
                {
                    disappear_tip = string.Format(UITextCtrl.Instance.sb_exit_game_pvp_str[GameSettingMgr.singleton.language],
                        nick_name);
                    UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(
                   disappear_tip, Color.yellow, 2);
                    return;
                }
                else
                {
                    UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(
                   disappear_tip, Color.yellow, 2);
                    
                }
            }
            else
            {
                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(
                   disappear_tip, Color.yellow, 2);
            }
            StartCoroutine(DelayChangeScene(SceneChange.LoadScene.OffLine));
        }

        /// <summary>
        /// Handles the confirmation box's answer. Both outcomes close the box and give keys back to
        /// menu navigation in HandleInput. On confirm, index 1 leaves for the main menu and index 4
        /// quits; these are the two entries that open the box in ComfirmItem.
        /// </summary>
        private void ChoiceEnd(bool isConform)
        {
            sameKeyTips.gameObject.SetActive(false);
            exitGameInput = false;
            if (isConform == false)
            {
                return;
            }
            else
            {
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
                if (m_index == 1)
                {
                    BackToMainMenu();
                }
                else if(m_index == 4)
                {
                    ExitGame();
                }
            }
        }

        /// <summary>
        /// Pointer click on an entry. It is ignored unless the application has focus, the pause
        /// menu owns input and no confirmation is open; otherwise the entry is highlighted and then
        /// activated.
        /// </summary>
        public void MenuClick(int index)
        {
            if (UIMgr.Instance.isFocuse == false)
                return;
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.PauseMenu)
                return;
            if (exitGameInput)
                return;
            m_index = index;
            ShowSelectItem();
            ComfirmItem();
        }

        /// <summary>
        /// Pointer hover, with the same guards as MenuClick, but it only moves the highlight.
        /// </summary>
        public void MenuOver(int index)
        {
            if (UIMgr.Instance.isFocuse == false)
                return;
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.PauseMenu)
                return;
            if (exitGameInput)
                return;
            m_index = index;
            ShowSelectItem();
        }



        /// <summary>
        /// True between opening and closing; HandleInput, PauseGame and ResumeGame all check it.
        /// </summary>
        private bool isShow = false;
        /// <summary>
        /// Places the menu on screen, loads the labels once and selects entry 0, so every opening
        /// starts on Resume.
        /// </summary>
        private void ShowMenu()
        {
            if (ddSystem == null)
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            transform.localPosition = tarPos;
            InitTextStr();
            ResetMenu();
        }

        /// <summary>
        /// Closes the settings and manual screens and any confirmation, then parks the menu at
        /// farPos instead of deactivating it.
        /// </summary>
        public void HideMenu()
        {
            UIMgr.Instance.settingUI.Exit();
            UIMgr.Instance.manualUI.Hide();
            exitGameInput = false;
            if(sameKeyTips != null)
            {
                sameKeyTips.Hide();
            }
            transform.localPosition = farPos;
        }
        

        /// <summary>
        /// Only the selected highlight stays active; an index outside the list leaves all of them
        /// inactive.
        /// </summary>
        private void ShowSelectItem()
        {
            for(int i = 0; i < menu_count; i++)
            {
                if(m_index == i)
                {
                    menuList[i].SetActive(true);
                }
                else
                {
                    menuList[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Entries 1 and 4 only open the confirmation box with localized text, and ChoiceEnd acts
        /// on the answer. Indices outside 0..4 do nothing.
        /// </summary>
        private void ComfirmItem()
        {
            switch (m_index)
            {
                case 0:
                    ResumeGame();
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.click_button.ToString(), false, false, true);
                    break;
                case 1:
                    sameKeyTips.tips_string = backToMainMenuTips[GameSettingMgr.singleton.language];
                    sameKeyTips.Show(true);
                    exitGameInput = true;
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.error_button.ToString(), false, false, true);
                    break;
                case 3:
                    
                    Setting();
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.click_button.ToString(), false, false, true);
                    break;
                case 2:
                    ShowManualUI();
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.click_button.ToString(), false, false, true);
                    break;
                case 4:
                    sameKeyTips.tips_string = exitGameTips[GameSettingMgr.singleton.language];
                    sameKeyTips.Show(true);
                    exitGameInput = true;
                    ddSystem.audioMgr.playSoundEffect(Solvenex.AudioCategory.error_button.ToString(), false, false, true);
                    break;

            }
        }

        private void ResetMenu()
        {
            m_index = 0;
            menu_count = menuList.Count;
            ShowSelectItem();
            ChangeLanguage();
        }

        /// <summary>
        /// On BeforeStageChange, an open menu is closed like in RpcResumeGame, except that the GAME
        /// layer is set at once and IgnoreInput(true) is called. Other event types are ignored.
        /// </summary>
        public void onNotify(ObEvent obEvent)
        {
            // Unity's overloaded equality treats a destroyed component as null, so a notification
            // arriving after destruction stops here.
            if (this == null)
                return;
            if(this.transform == null)
                return;
            if(this.gameObject == null)
                return;
            if (obEvent.type == ObEventType.BeforeStageChange)
            {

                if (isShow == false)
                    return;

                isShow = false;
                Input.imeCompositionMode = IMECompositionMode.Off;

                ddSystem.menuInputCtrl.SetGameButtom();
                Input.imeCompositionMode = IMECompositionMode.Off;
                HideMenu();
                if(GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
                {
                    MyTime.timeScale = old_time_scale;
                }
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;

                ddSystem.inputCtrl.IgnoreInput(true);
            }
        }

        /// <summary>
        /// Also called from OnDestroy, so the subject does not keep notifying a destroyed menu.
        /// </summary>
        public void ClearSelfFromSub()
        {
            BeforeStageChangeSub.getInstance().removeObserver(this);
        }
        private void OnDestroy()
        {
            ClearSelfFromSub();
        }

        

        /// <summary>
        /// Sets each entry's label from menu_name_list in the current language; menu_name_list
        /// needs at least menu_count entries.
        /// </summary>
        private void ChangeLanguage()
        {
            for(int i = 0; i < menu_count; i++)
            {
                menuList[i].transform.parent.GetComponent<TMPro.TextMeshProUGUI>().text = 
                    menu_name_list[i][GameSettingMgr.singleton.language];
            }
        }

        /// <summary>
        /// Losing focus pauses only while the GAME layer is active. Regaining focus resumes
        /// automatically only online, where time was never frozen, and also hides the local hero's
        /// dialog; offline the menu stays open until the player closes it. On WebGL the method
        /// returns before InControl hears of the focus change.
        /// </summary>
        void OnApplicationFocus(bool focusStatus)
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
                return;
            if (focusStatus == false)
            {
                if(ddSystem.inputCtrl.inputLayer == InputController.InputLayer.GAME)
                {
                    PauseGame();
                }
            }
            else
            {
                if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
                {
                    ResumeGame();
					Hero hero = ddSystem.GetLocalPlayer();
					if (hero != null)
					{
						hero.HideDialogMsgUI();
					}
				}
            }
            InControl.InputManager.OnApplicationFocus(focusStatus);
        }


        /// <summary>
        /// Makes InitTextStr build the lists only once per menu instance.
        /// </summary>
        private bool isInitTextStr = false;
        /// <summary>
        /// Builds the labels in the same order as ComfirmItem's cases; reordering one without the
        /// other pairs text with the wrong action.
        /// </summary>
        private void InitTextStr()
        {
            if (isInitTextStr == true)
                return;
            isInitTextStr = true;
            menu_name_list = new List<DictionaryOfGameLanguageAndString>();
            menu_name_list.Add(UITextCtrl.Instance.resume_str);
            menu_name_list.Add(UITextCtrl.Instance.back_to_menu_str);
            menu_name_list.Add(UITextCtrl.Instance.manual_str);
            menu_name_list.Add(UITextCtrl.Instance.options_str);
            menu_name_list.Add(UITextCtrl.Instance.exit_game_str);

            backToMainMenuTips = UITextCtrl.Instance.back_to_menu_confitm_str;
            exitGameTips = UITextCtrl.Instance.left_game_str;
        }
    }
}   
