/*
 * Drives the settings menu, a list of entries whose selection indicators are held in menu_list.
 * Each entry either opens a sub-panel or closes the menu. While isOtherCtrl is false, HandleInput
 * moves the selection and confirms it; once an entry is confirmed, its panel is shown and all
 * later input is forwarded to it by current_index until that panel clears isOtherCtrl. Show opens
 * the menu: it looks up the child panels, fills in the localized entry names and resets the
 * selection. Exit restores the input layer that the caller stored in lastInputLayer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace Solvenex
{
    public class SettingUI : MonoBehaviour
    {
        private DDSystem ddSystem;
        [System.NonSerialized]
        public InputController.InputLayer lastInputLayer;

        /// <summary>
        /// Selected entry: 0 game settings, 1 keyboard, 2 gamepad, 3 staff, 4 back, in the same
        /// order as menu_list and menu_name_list.
        /// </summary>
        private int current_index = 0;
        [System.NonSerialized]
        public bool isOtherCtrl = false;

        private KeyboardInputCtrl keyboardInputCtrl;
        private GameSettingUI gameSettingUI;
        private JoystickInputCtrl joystickInputCtrl;
        private StaffUI staffUI;

        private GameObject menu_obj;
        public List<GameObject> menu_list;
        private int menu_count;

        /// <summary>
        /// On-screen position used by Show; farPos parks the menu, or only its list, out of view.
        /// </summary>
        private Vector3 tarPos = new Vector3(0, 70, 0);
        private Vector3 farPos = new Vector3(5000, 5000, 0);

        private List<DictionaryOfGameLanguageAndString> menu_name_list;

        /// <summary>
        /// Set by Show and cleared by Exit, so a second Exit does nothing.
        /// </summary>
        private bool isShow;

        // Use this for initialization
        void Start()
        {
            menu_count = menu_list.Count;
            Init();
            ResetMenu();
        }

        /// <summary>
        /// Each lookup runs only while its field is null, so both Start and Show can call this
        /// method and the first one to run does the work.
        /// </summary>
        void Init()//初始化各部分的子端口
        {
            if (ddSystem == null)
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            if (keyboardInputCtrl == null)
                keyboardInputCtrl = transform.Find("keyboard_control").GetComponent<KeyboardInputCtrl>();
            if (joystickInputCtrl == null)
                joystickInputCtrl = transform.Find("joystick_control").GetComponent<JoystickInputCtrl>();
            if (gameSettingUI == null)
                gameSettingUI = transform.Find("gameSetting").GetComponent<GameSettingUI>();
            if (menu_obj == null)
                menu_obj = transform.Find("menu").gameObject;
            if (staffUI == null)
                staffUI = transform.Find("Staff").GetComponent<StaffUI>();
        }

        /// <summary>
        /// Input that carries a value, such as a held or analog key. Only the game settings panel
        /// receives it, and only while that panel owns input.
        /// </summary>
        public void HanleInputIsPressed(InputController.KeyType input, float value)
        {
            if(isOtherCtrl)
            {
                switch (current_index)
                {
                    case 0:
                        gameSettingUI.HandleInputIsPressed(input, value);
                        break;
                    default:
                        break;
                }
            }
        }

        //处理输入信号
        public void HandleInput(InputController.KeyType input)
        {
            if (isOtherCtrl)//其他端口控制，转当前控制处理
            {
                switch (current_index)
                {
                    case 0://游戏设置
                        gameSettingUI.HandleInput(input);
                        break;
                    case 1://键盘操作
                        keyboardInputCtrl.HandleInput(input);
                        break;
                    case 2://手柄出处
                        joystickInputCtrl.HandleInput(input);
                        break;
                    case 3://Staff
                        staffUI.HandleInput(input);
                        break;
                }
            }
            else//附属菜单转换操作控制
            {
                switch (input)
                {
                    case InputController.KeyType.Up:
                        // Up wraps from the first entry to the last; for any other index the
                        // modulo leaves index minus one unchanged, so 3 becomes 2.
                        if (current_index == 0)
                            current_index = menu_count - 1;
                        else current_index = (current_index - 1) % menu_count;

                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

                        ShowSelectItem();
                        break;
                    case InputController.KeyType.Down:
                        // Down wraps with the modulo: with five entries, 4 becomes 0.
                        current_index = (current_index + 1) % menu_count;
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

                        ShowSelectItem();
                        break;
                    case InputController.KeyType.PickUp:
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                        ComfirmItem();
                        break;
                    case InputController.KeyType.EXIT:
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                        Exit();
                        break;
                    default:
                        break;
                }
            }
        }

        //US上Selection指示的变换：根据index确定应当指示哪一个面板
        void ShowSelectItem()
        {
            // Only the indicator at current_index stays active, and every other one is turned off.
            for (int i = 0; i < menu_count; i++)
            {
                if (i == current_index)
                    menu_list[i].SetActive(true);
                else menu_list[i].SetActive(false);
            }
        }

        #region UI 控制

        //转交控制
        public void ComfirmItem()
        {
            // Entries 0 to 3 open a panel and hand it input; the staff entry also moves the menu
            // list off screen, and StaffUI.Hide brings it back. Entry 4 closes the whole menu.
            switch (current_index)
            {
                case 0://游戏设置
                    gameSettingUI.Show();
                    isOtherCtrl = true;
                    break;
                case 1://键盘操作
                    keyboardInputCtrl.Show();
                    isOtherCtrl = true;
                    break;
                case 2://手柄出处
                    joystickInputCtrl.Show();
                    isOtherCtrl = true;
                    break;
                case 3://Staff
                    staffUI.Show();
                    HideMenu();
                    isOtherCtrl = true;
                    break;
                case 4://返回
                    Exit();
                    break;
                default:
                    break;
            }
        }

        public void OnClickItem(int index)
        {
            // A click selects and confirms in one step, the same as moving to the entry and
            // pressing PickUp.
            current_index = index;

            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);

            ComfirmItem();
        }

        public void OnOverItem(int index)
        {
            current_index = index;
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            ShowSelectItem();
        }

        /// <summary>
        /// Hides the game settings, keyboard and gamepad panels, parks and deactivates the menu,
        /// then returns input to lastInputLayer. The null checks let it run even if Init never ran.
        /// </summary>
        public void Exit()//离开菜单
        {
            if (!isShow) return;
            isOtherCtrl = false;
            isShow = false;
            if (gameSettingUI != null)
            {
                gameSettingUI.Hide();
            }
            if (keyboardInputCtrl != null)
            {
                keyboardInputCtrl.Hide();
            }
            if (joystickInputCtrl != null)
            {
                joystickInputCtrl.Hide();
            }
            transform.localPosition = farPos;
            gameObject.SetActive(false);
            if (ddSystem != null)
                ddSystem.inputCtrl.inputLayer = lastInputLayer;
        }

        public void HideMenu()
        {
            menu_obj.transform.localPosition = farPos;
        }

        public void ShowMenu()
        {
            menu_obj.transform.localPosition = Vector3.zero;
        }

        #endregion

        //显示
        public void Show()
        {
            // menu_count is read again here because Show can run before Start.
            isShow = true;
            menu_count = menu_list.Count;
            Init();
            InitTextStr();
            ChangeLanguage();
            gameObject.SetActive(true);
            menu_obj.SetActive(true);

            // 隐藏附属控制部分
            gameSettingUI.Hide();
            keyboardInputCtrl.Hide();
            joystickInputCtrl.Hide();

            transform.localPosition = tarPos;
            // Resetting last leaves the menu on the first entry, with input handled by the menu
            // itself.
            ResetMenu();
        }

        //重设菜单
        void ResetMenu()
        {
            current_index = 0;
            isOtherCtrl = false;
            ShowSelectItem();
        }

        void ChangeLanguage()
        {
            // Each entry's name goes to the TextMeshProUGUI on the indicator's parent, paired by
            // index with menu_name_list, so menu_list must not hold more entries than the five
            // names.
            for (int i = 0; i < menu_count; i++)
            {
                menu_list[i].transform.parent.GetComponent<TextMeshProUGUI>().text = menu_name_list[i][GameSettingMgr.singleton.language];
            }
        }

        void InitTextStr()
        {
            // Built once, in the same order that current_index uses.
            if (menu_name_list == null)
            {
                menu_name_list = new List<DictionaryOfGameLanguageAndString>();
                menu_name_list.Add(UITextCtrl.Instance.game_setting_str);
                menu_name_list.Add(UITextCtrl.Instance.keyborad_ctrl_str);
                menu_name_list.Add(UITextCtrl.Instance.gamepad_ctrl_str);
                menu_name_list.Add(UITextCtrl.Instance.staff_str);
                menu_name_list.Add(UITextCtrl.Instance.back_str);
            }
        }

        /// <summary>
        /// Shows only the staff panel for story playback, without calling Show, so isShow is not
        /// changed and the menu entries are not refreshed.
        /// </summary>
        public void ShowStaffOnStroy()
        {
            if (staffUI == null)
                staffUI = transform.Find("Staff").GetComponent<StaffUI>();
            gameObject.SetActive(true);
            transform.localPosition = tarPos;
            staffUI.ShowInStory();
        }
        /// <summary>
        /// Reverses ShowStaffOnStroy; StaffUI.HideInStroy also puts the menu canvas order back.
        /// </summary>
        public void HideStaffOnStroy()
        {
            gameObject.SetActive(false);
            transform.localPosition = farPos;
            staffUI.HideInStroy();
        }
    }
}
