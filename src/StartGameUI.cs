/*
 * Start-game menu with four entries: local co-op, local arena, online co-op and back. The
 * selection moves by keyboard through HandleInput or by mouse through OnMouseOver and
 * OnMouseClick, and ShowSelected keeps only the chosen entry's highlight active. ConfirmMenu runs
 * the action for the current index. Local modes set GameSettingMgr's type and mode, then open
 * localCoopUI after 0.2 s; online co-op sets the lobby command and covers the screen with
 * SceneChange targeting GameLobby. Hiding moves objects far off screen instead of deactivating
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class StartGameUI : MonoBehaviour
    {
        public List<GameObject> menuList;//开始游戏所用的面板

        int cur_index;//当前选择面板的编号
        /// <summary>
        /// Taken from menuList.Count in Show. Show must run before HandleInput, since the Down case
        /// takes a modulo by this value.
        /// </summary>
        int menu_count;
        DDSystem ddSystem;
        /// <summary>
        /// Checked by the mouse handlers; cleared on confirm and set again only by Show.
        /// </summary>
        bool isCanInput = true;
        bool isOtherInput = false;

        GameModeUI gameModeUI;
        Transform menuListParent;
        Vector3 far_pos = new Vector3(-10000, -10000, 0);//用来隐藏这个UI，因为场景里必须要一个存在的物体来接收事件，不然会报错。
        /// <summary>
        /// On-screen position for the panel and its list; far_pos is the hidden counterpart.
        /// </summary>
        Vector3 tar_pos = new Vector3(0, 0, 0);
        // Use this for initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            gameModeUI = transform.Find("GameModeUI").GetComponent<GameModeUI>();
            menuListParent = transform.Find("menu_list");
        }
        /// <summary>
        /// Each key plays its own button sound before acting. Keys other than the four handled are
        /// ignored.
        /// </summary>
        public void HandleInput(InputController.KeyType input)
        {
            switch (input)
            {

                case InputController.KeyType.Down:
                    // Wraps past the last entry: with four entries, index 3 goes to 0.
                    cur_index = (cur_index + 1) % menu_count;
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    ShowSelected();
                    break;
                case InputController.KeyType.Up:
                    // Wraps upward: 0 goes to the last index. Any other index just decrements, so
                    // the modulo never changes it.
                    if (cur_index == 0)
                    {
                        cur_index = menu_count - 1;
                    }
                    else
                    {
                        cur_index = (cur_index - 1) % menu_count;
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    ShowSelected();
                    break;
                case InputController.KeyType.PickUp:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    ConfirmMenu();
                    break;
                case InputController.KeyType.EXIT:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.back_button.ToString(), false, false, true);
                    Exit();
                    break;
            }
        }

        /// <summary>
        /// Re-activates and re-centers everything, clears the input flags, re-reads the entry
        /// count, relabels the entries and selects the first one.
        /// </summary>
        public void Show()
        {            
            this.gameObject.SetActive(true);
            transform.localPosition = tar_pos;
            if (menuListParent == null)
            {
                menuListParent = transform.Find("menu_list");
            }
            menuListParent.localPosition = tar_pos;
            isCanInput = true;
            isOtherInput = false;
            menu_count = menuList.Count;
            ChangeLanguage();
            cur_index = 0;
            ShowSelected();
        }

        /// <summary>
        /// Labels live on each entry's parent. The order here must match the cases in ConfirmMenu,
        /// and menuList needs at least four items.
        /// </summary>
        void ChangeLanguage()
        {
            menuList[0].transform.parent.GetComponent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.local_coop_str[GameSettingMgr.singleton.language];            
            menuList[1].transform.parent.GetComponent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.local_arena_str[GameSettingMgr.singleton.language];
            menuList[2].transform.parent.GetComponent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.online_coop_str[GameSettingMgr.singleton.language];            
            menuList[3].transform.parent.GetComponent<TMPro.TextMeshProUGUI>().text = UITextCtrl.Instance.back_str[GameSettingMgr.singleton.language];            
        }

        public void Hide()
        {
            transform.localPosition = far_pos;
        }

        /// <summary>
        /// Moves only the entry list away and leaves the panel itself in place.
        /// </summary>
        public void HideMenu()
        {
            menuListParent.localPosition = far_pos;
        }

        public void ShowMenu()
        {
            menuListParent.localPosition = tar_pos;
            Show();
        }

        /// <summary>
        /// The index is used as given. A value outside the list turns every highlight off and
        /// matches no case in ConfirmMenu.
        /// </summary>
        public void OnMouseClick(int index)
        {
            if (isCanInput == false)
            {                
                return;
            }
            cur_index = index;
            ShowSelected();
            ConfirmMenu();
        }

        public void OnMouseOver(int index)
        {
            if (isCanInput == false)
            {
                return;
            }
            cur_index = index;
            ShowSelected();
        }


        public void ShowSelected()
        {
            for (int i = 0; i < menu_count; i++)
            {
                if (i == cur_index)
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
        /// 确定选择的按钮类型菜单，并进入相应的设置界面
        /// </summary>
        public void ConfirmMenu()
        {
            isCanInput = false; //确认时屏蔽输入
            switch (cur_index)
            {
                case 0://主线单机
                    StartLocalCoop();                    
                    break;
                case 1://双人竞技
                    StartLocalArena();
                    break;
                case 2:
                    StartOnlineCoop();
                    break;                
                case 3://返回
                    Exit();                    
                    break;
            }
        }
       
        void Exit()
        {
            isCanInput = false;
            Hide();
            UIMgr.Instance.mainMenu.ShowMenu();
        }

        void StartOnlineCoop()
        {            
            isCanInput = false;
            Hide();
            StartCoroutine(ShowOnlineCoopUI());
        }
        /// <summary>
        /// After a 0.2 s delay, input is set to be ignored for the transition. The game type
        /// becomes online and the lobby command EnterLobby, and SceneChange loads the "GameLobby"
        /// scene via LoadStage.
        /// </summary>
        IEnumerator ShowOnlineCoopUI()
        {            
            yield return new WaitForSeconds(0.2f);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            GameSettingMgr.singleton.gameType = GameType.OnlineMutilPlayer;
            NetworkMgr.punGameLobbyCtrl.gameRoomCommon = PunGameLobbyCtrl.GameRoomCommon.EnterLobby;            
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.GameLobby);
        }

        void StartLanCoop()
        {            
            isCanInput = false;
            Hide();
            StartCoroutine(ShowOnlineCoopUI());
        }
        /// <summary>
        /// Unlike ShowOnlineCoopUI, this requests CreateRoom and leaves gameType unchanged.
        /// </summary>
        IEnumerator ShowLanCoopUI()
        {            
            yield return new WaitForSeconds(0.2f);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            NetworkMgr.punGameLobbyCtrl.gameRoomCommon = PunGameLobbyCtrl.GameRoomCommon.CreateRoom;            
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.GameLobby);
        }

        void StartLocalCoop()
        {                        
            // Only the list is hidden. isCanInput stays false from ConfirmMenu until Show runs
            // again.
            HideMenu();
            GameSettingMgr.singleton.gameType = GameType.LocalMutilPlayer;
            GameSettingMgr.singleton.gameMode = GameMode.PVE;
            StartCoroutine(ShowLocalCoopUI(GameSettingMgr.singleton.MaxPlayerNum));
            // Updates the Discord presence text for this mode.
            DiscordController.Instance.UpdateDetails("Local Co-op", "Playing");
        }
        IEnumerator ShowLocalCoopUI(int player_num)
        {
            yield return new WaitForSeconds(0.2f);
            // The type is set again after the delay, so it holds even if something changed it in
            // between.
            GameSettingMgr.singleton.gameType = GameType.LocalMutilPlayer;
            UIMgr.Instance.localCoopUI.Show(player_num);
        }

        /// <summary>
        /// 双人对战
        /// </summary>
        void StartLocalArena()
        {
            // Same path as local co-op, including the same localCoopUI, but with the PVP_Butcher
            // mode.
            HideMenu();
            GameSettingMgr.singleton.gameType = GameType.LocalMutilPlayer;
            GameSettingMgr.singleton.gameMode = GameMode.PVP_Butcher;            
            StartCoroutine(ShowLocalCoopUI(GameSettingMgr.singleton.MaxPlayerNum));
            DiscordController.Instance.UpdateDetails("Local Arena", "Playing");
        }
    }
}
