/*
 * Drives the local match menu: Start shows it and, once the frame ends, lets the keyboard and four
 * controllers move through it. After Show's delayed subscription, button presses arrive through
 * onNotify and move current_index, while pointer callbacks set the index directly. ShowSelected
 * then lights only the chosen entry and fills the mode texts. Confirming entry 0 either hands
 * input to the local co-op screen, after which isOtherInput forwards every press there, or limits
 * input to the first controller. Confirming the last entry covers the screen and loads the main
 * menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using InControl;

namespace Solvenex
{
    public class UI_LocalPVPMenu : MonoBehaviour, Observer
    {

        #region Field

        /// <summary>
        /// Gates only the pointer callbacks OnMenuOver and OnMenuClick; it is cleared once a choice
        /// is confirmed and set back to true by Show.
        /// </summary>
        private bool isCanInput = true;

        public TextMeshProUGUI mode_name_text;
        public TextMeshProUGUI mode_intro_text;
        public List<GameObject> menu_list;
        /// <summary>
        /// Selected entry, kept in 0..menu_count-1 by the wrap-around in HandleInput.
        /// </summary>
        private int current_index;
        /// <summary>
        /// Taken from menu_list.Count in Show; the last entry is handled as the back entry.
        /// </summary>
        private int menu_count;
        private DDSystem ddSystem;
        // 有其他的UI介入了输入时，输入的处理转交到其他界面
        private bool isOtherInput;
        /// <summary>
        /// Hide moves the menu here instead of deactivating it, because Unity stops a GameObject's
        /// coroutines when it is deactivated and DelayShowLocalCoopUI still has to run on it.
        /// </summary>
        private Vector3 far_pos = new Vector3(-10000, -10000, 0);
        private Vector3 tar_pos = new Vector3(0, 0, 0);

        private List<string> mode_intro_str_list;
        private List<string> mode_name_str_list;

        #endregion Field

        #region UnityMessage
        // Use this for initialization
        void Start()
        {
            mode_intro_str_list = new List<string>();
            mode_name_str_list = new List<string>();
            // Needs a scene object named "system" carrying a DDSystem; all sound and input calls
            // below go through it.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            Show();
            StartCoroutine(DelaySetButtom());
        }
        #endregion UnityMessage

        #region PublicMethod
        private IEnumerator DelaySetButtom()
        {
            yield return new WaitForEndOfFrame();
            SetMenuButtom();
        }

        void SetMenuButtom()
        {
            // Replaces the allowed device list with the keyboard and all four controllers, so any
            // of them can move through this menu.
            GameSettingMgr.singleton.type_list.Clear();
            List<ControllerType> temp = new List<ControllerType>() 
            {
                ControllerType.KeyBoard,
                ControllerType.Controller_1,
                ControllerType.Controller_2,
                ControllerType.Controller_3,
                ControllerType.Controller_4
            };
            GameSettingMgr.singleton.type_list = temp;
            ddSystem.menuInputCtrl.SetMenuButtom();
        }

        void SetGameInput()
        {
            // Before the match starts, input narrows to Controller_1 alone, the reverse of
            // SetMenuButtom.
            GameSettingMgr.singleton.type_list.Clear();
            List<ControllerType> temp = new List<ControllerType>() {
                ControllerType.Controller_1,
            };
            GameSettingMgr.singleton.type_list = temp;
            ddSystem.menuInputCtrl.SetGameButtom();
        }

        IEnumerator DelaySetInput()
        {
            // Presses reach onNotify only after this half-second wait; the input layer returns to
            // Listener at the same moment.
            yield return new WaitForSeconds(0.5f);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
            InputListeningSub.GetInstance().addObserver(this);
        }
        #region InputObserver
        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.ButtomWasPressed:
                    // ButtomWasPressed events carry an InputListeningData, and other event types
                    // are ignored.
                    InputListeningData data = (InputListeningData)obEvent.obj;
                    HandleInput(data.input_key, data.controller);
                    break;

                default:
                    break;
            }
        }

        void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            InputListeningSub.GetInstance().removeObserver(this);
        }

        void HandleInput(InputController.KeyType input, InputDevice device)
        {
            // While the co-op screen is up, every press is passed to it unchanged and this menu's
            // own selection stays put; Show clears the flag.
            if (isOtherInput)
            {
                UIMgr.Instance.localCoopUI.HandleInput(input, device);
                return;
            }

            switch (input)
            {
                case InputController.KeyType.Down:
                    // Down wraps forward: with three entries, index 2 goes to 0.
                    current_index = (current_index + 1) % menu_count;
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    ShowSelected();
                    break;
                case InputController.KeyType.Up:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    // Up wraps backward: with three entries, index 0 goes to 2.
                    if (current_index == 0)
                    {
                        current_index = menu_count - 1;
                    }
                    else
                    {
                        current_index -= 1;
                    }
                    ShowSelected();
                    break;
                case InputController.KeyType.PickUp:
                    Confirm();
                    break;
            }
        }

        /// <summary>
        /// Pointer hover selects the entry without confirming it.
        /// </summary>
        public void OnMenuOver(int index)
        {
            if (!isCanInput)
            {
                return;
            }
            current_index = index;
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            ShowSelected();
        }

        /// <summary>
        /// Pointer click selects the entry and confirms it at once, like PickUp.
        /// </summary>
        public void OnMenuClick(int index)
        {
            if (!isCanInput)
            {
                return;
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
            current_index = index;
            ShowSelected();
            Confirm();
        }

        void ShowSelected()
        {
            // Only the selected entry's object is left active, so exactly one highlight shows, and
            // its texts come from the string lists at the same index.
            for (int i = 0; i < menu_count; i++)
            {
                if (i == current_index)
                {
                    menu_list[current_index].gameObject.SetActive(true);
                    if ((current_index != menu_count -1))
                    {
                        mode_name_text.text = mode_name_str_list[current_index];
                        mode_intro_text.text = mode_intro_str_list[current_index];
                    }
                    else // 返回菜单，不显示文字
                    {
                        mode_name_text.text = string.Empty;
                        mode_intro_text.text = string.Empty;
                    }
                }
                else
                {
                    menu_list[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Index 0 (PVE) starts a mode and the last "back" entry returns to the main menu. Other
        /// entries do nothing on confirm.
        /// </summary>
        void Confirm()
        {
            // pve 模式
            if (current_index == 0)
            {
                // Pointer input stops through isCanInput, and the input layer stays at IGNORE
                // until DelayShowLocalCoopUI sets it back to Listener.
                isCanInput = false;
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
                ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                StartLocalPVE();
            }
            else if (current_index == menu_count - 1)
            {
                BackToMainMenu();
            }
        }

        #endregion InputObserver

        void StartLocalPVE()
        {
            // The game mode is set to PVE whichever branch follows.
            GameSettingMgr.singleton.gameMode = GameMode.PVE;
            // 局域网本地2人模式
            if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                ShowLocalCoopUI();
            }
            // 其他模式 读取控制器
            else
            {
                SetGameInput();
            }
        }

        void BackToMainMenu()
        {
            // Pointer input is locked and the input layer set to IGNORE before the cover starts
            // loading the main menu.
            isCanInput = false;
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }

        void ShowLocalCoopUI()
        {
            // The menu goes off-screen first, and the co-op screen opens 0.2 s later.
            Hide();
            StartCoroutine(DelayShowLocalCoopUI());
        }

        IEnumerator DelayShowLocalCoopUI()
        {
            yield return new WaitForSeconds(0.2f);
            // Listener undoes the IGNORE set in Confirm; isOtherInput is set last, so forwarding
            // begins only once the co-op screen has been shown.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
            UIMgr.Instance.localCoopUI.Show(4);
            isOtherInput = true;
        }

        void Hide()
        {
            transform.localPosition = far_pos;
        }

        /// <summary>
        /// Puts the menu back on screen and resets both input flags and the selection to 0, so it
        /// can also be reopened after Hide.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            transform.localPosition = tar_pos;
            isCanInput = true;
            isOtherInput = false;
            // menu_count must be set before ShowSelected, which loops over it.
            menu_count = menu_list.Count;
            ChangeLanguage();
            current_index = 0;
            ShowSelected();
            StartCoroutine(DelaySetInput());
        }

        void ChangeLanguage()
        {
            // Each menu_list entry's label sits on its parent: the first two labels come from
            // mode_name_str_list and the third from the back-to-menu string for the current
            // language, so at least three entries are expected.
            menu_list[0].transform.parent.GetComponent<TextMeshProUGUI>().text = mode_name_str_list[0];
            menu_list[1].transform.parent.GetComponent<TextMeshProUGUI>().text = mode_name_str_list[1];
            menu_list[2].transform.parent.GetComponent<TextMeshProUGUI>().text = UITextCtrl.Instance.back_to_menu_str[GameSettingMgr.singleton.language];
        }
        #endregion PublicMethod
    }
}
