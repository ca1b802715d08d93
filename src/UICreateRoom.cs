/*
 * Runs a room-creation panel with five entries (room name field, mode dropdown, private toggle,
 * back, create), driven by key input routed into HandleInput or by mouse calls to MouseOver and
 * MouseClick. HandleInput sends keys to one of two modes: main-menu navigation over current_index,
 * or, while isSubMenuInput is set and the mode entry is current, movement inside the open mode
 * dropdown list. Confirm acts on the current entry; the create entry checks the name against
 * PhotonNetwork's room list and hands name, private flag and chosen mode to UIGameLobby. Show
 * resets the highlight to the name field and Hide blocks input, while highlight changes always
 * pair HideSelected on the old index with ShowSelected on the new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Hunter.UI;
using UnityEngine.UI;
using Solvenex;

namespace Solvenex
{
    public class UICreateRoom : MonoBehaviour
    {
        public TMP_InputField room_name_inputField;
        public UnityEngine.UI.Toggle private_toggle;
        public Hunter.UI.Dropdown modeListDropDown;
        /// <summary>
        /// Order is fixed by Start and Confirm: 0 room name, 1 mode, 2 private, 3 back, 4 create.
        /// </summary>
        public List<GameObject> menu_list;
    
        /// <summary>
        /// Highlighted main-menu entry, an index into menu_list in the range 0 to 4.
        /// </summary>
        int current_index;
        int menu_count;
        DDSystem ddSystem;
        /// <summary>
        /// When true, HandleInput moves within the dropdown list instead of the main menu.
        /// </summary>
        bool isSubMenuInput;
        UIGameLobby uiGamelobby;

        /// <summary>
        /// Highlighted row inside the open dropdown; cur_mode_selected_index is the mode actually
        /// committed and passed to CreateRoom.
        /// </summary>
        private int cur_mode_selecting_index;

        /// <summary>
        /// The visible window is inclusive, top to top plus this value, so it covers three rows;
        /// ShowSelectedMode shifts it and derives the scrollbar from it.
        /// </summary>
        private int mode_select_row_num = 2;
        private int mode_select_top_index;
        private int mode_select_bottom_index;
        private int total_mode_num;
        private int cur_mode_selected_index;

        /// <summary>
        /// Rebuilt from the dropdown's children each time the list is opened.
        /// </summary>
        private Hunter.UI.Toggle[] serverItemList;
        private UnityEngine.UI.Scrollbar server_list_scroll_bar;

        /// <summary>
        /// Gates HandleInput and OnModeChange; cleared by Hide and set by Show.
        /// </summary>
        bool isCanInput = true;

        /// <summary>
        /// Hide parks the panel at far_pos; Show returns it to the local origin.
        /// </summary>
        Vector3 far_pos = new Vector3(10000, 10000, 0);
        Vector3 tar_pos = new Vector3(0, 0, 0);

        // Use this for initialization
        void Start()
        {
            menu_count = menu_list.Count;
            // Show may run before Start on the first activation, so both look up DDSystem on the
            // object named "system" if it is missing.
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }

            // The lobby controller must sit on this panel's parent; BackToMenu and CreateRoom rely
            // on it.
            uiGamelobby = transform.parent.GetComponent<UIGameLobby>();

            // Labels come from per-language string arrays indexed by the current language; entries
            // 1, 3 and 4 take their text from a TextMeshProUGUI under the entry's parent, not from
            // the entry itself.
            menu_list[0].GetComponent<TextMeshProUGUI>().text = UITextCtrl.Instance.room_name_str[GameSettingMgr.singleton.language];
            menu_list[1].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.mode_str[GameSettingMgr.singleton.language];
            menu_list[2].GetComponent<TextMeshProUGUI>().text = UITextCtrl.Instance.private_str[GameSettingMgr.singleton.language];
            menu_list[3].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.back_str[GameSettingMgr.singleton.language];
            menu_list[4].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = UITextCtrl.Instance.create_str[GameSettingMgr.singleton.language];


            // Adventure then party are appended in this order, so their option positions are the
            // mode indices later passed to CreateRoom.
            List<string> options = new List<string>();
            options.Add(UITextCtrl.Instance.adventure_mode_str[GameSettingMgr.singleton.language]);
            options.Add(UITextCtrl.Instance.party_mode_str[GameSettingMgr.singleton.language]);
            modeListDropDown.AddOptions(options);
            // Counts every option in the dropdown, including any present before AddOptions.
            total_mode_num = modeListDropDown.options.Count;

            modeListDropDown.onHide.AddListener(OnModeDropdownHide);
            modeListDropDown.OnSelectingIndexChanged.AddListener(OnSelectingModeItemChange);
            modeListDropDown.onValueChanged.AddListener(OnModeChange);
            modeListDropDown.onClick.AddListener(OnModeDownListClick);

        }

        public void Show()
        {
            gameObject.SetActive(true);
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }

            // The old highlight is cleared before current_index resets to 0, so no stale entry
            // stays lit between visits.
            transform.localPosition = tar_pos;
            HideSelected();
            isCanInput = true;
            isSubMenuInput = false;
            current_index = 0;
            ShowSelected();
        }

        //显示和隐藏做隔离
        public void Hide()
        {
            isCanInput = false;
            transform.localPosition = far_pos;
            gameObject.SetActive(false);
        }

        public void HandleInput(InputController.KeyType input)
        {
            if (!isCanInput)
            {
                return;
            }

            // In sub-menu mode keys are ignored unless the mode entry is current.
            if (isSubMenuInput)
            {
                if (current_index == 1)
                {
                    switch (input)
                    {
                        case InputController.KeyType.Up:
                            //播放 音效
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

                            HideSelectedMode();
                            // Movement clamps at 0 and total_mode_num - 1 and never wraps.
                            if (cur_mode_selecting_index > 0)
                            {
                                cur_mode_selecting_index--;
                            }
                            ShowSelectedMode();
                            break;
                        case InputController.KeyType.Down:
                            //播放 音效
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

                            HideSelectedMode();
                            if (cur_mode_selecting_index < total_mode_num - 1)
                            {
                                cur_mode_selecting_index++;
                            }
                            ShowSelectedMode();
                            break;
                        case InputController.KeyType.PickUp:
                            //播放 音效
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);

                            ConfirmSelectedMode();
                            break;
                        case InputController.KeyType.EXIT:
                            //播放 音效
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);

                            // isSubMenuInput is not cleared here; OnModeDropdownHide, registered
                            // on onHide in Start, clears it.
                            modeListDropDown.Hide();
                            break;
                    }
                }

            }
            else
            {
                switch (input)
                {
                    case InputController.KeyType.Up:
                        //播放 音效
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

                        HideSelected();
                        // Up steps 2 to 1 and 1 to 0, and back (3) goes to 2; from create (4) or
                        // the name field (0) nothing moves.
                        if (current_index > 0 && current_index < 3)
                        {
                            current_index--;
                        }
                        else if (current_index == 3)
                        {
                            current_index = 2;
                        }
                        ShowSelected();
                        break;
                    case InputController.KeyType.Down:
                        //播放 音效
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

                        HideSelected();
                        // Down walks 0 to 1 to 2 to 3 and stops there; from 3 or 4 it stays put.
                        if (current_index < 3)
                        {
                            current_index++;
                        }
                        ShowSelected();
                        break;
                    case InputController.KeyType.Left:
                        //播放 音效
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

                        HideSelected();
                        // Left and Right do the same thing: swap between back (3) and create (4),
                        // leaving rows 0 to 2 unchanged.
                        if (current_index == 3)
                        {
                            current_index = 4;
                        }
                        else if (current_index == 4)
                        {
                            current_index = 3;
                        }
                        ShowSelected();
                        break;
                    case InputController.KeyType.Right:
                        //播放 音效
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

                        HideSelected();
                        if (current_index == 3)
                        {
                            current_index = 4;
                        }
                        else if (current_index == 4)
                        {
                            current_index = 3;
                        }
                        ShowSelected();
                        break;
                    case InputController.KeyType.EXIT:
                        //播放 音效
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

                        // EXIT is handled as pressing back, which hides the panel and returns
                        // control to the lobby.
                        current_index = 3;
                        Confirm();
                        break;
                    case InputController.KeyType.PickUp:
                        //播放 音效
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);

                        Confirm();
                        break;
                }
            }

        }

        void Confirm()
        {
            Debug.LogWarning("Confirm" + current_index);

            // Entry 0 focuses the text field and puts the caret at the end; the other entries
            // deactivate it so typed keys stop going to the name.
            if (current_index == 0)
            {
                menu_list[current_index].GetComponent<TextColorTransition>().BeSelected();
                room_name_inputField.ActivateInputField();
                room_name_inputField.MoveTextEnd(true);
            }
            else if (current_index == 1)
            {
                StartSelecteMode();
            }
            else if (current_index == 2)
            {
                menu_list[current_index].GetComponent<TextColorTransition>().BeSelected();
                room_name_inputField.DeactivateInputField();
                // Flips the private flag; its value is read only when the room is created.
                private_toggle.isOn = !private_toggle.isOn;
            }
            else if (current_index == 3)
            {
                room_name_inputField.DeactivateInputField();
                BackToMenu();
            }
            else if (current_index == 4)
            {
                room_name_inputField.DeactivateInputField();
                CreateRoom();
            }
        }

        void StartSelecteMode()
        {
            // The return value of Show decides whether the list opened; if not, the dropdown is
            // only made interactable again.
            bool isAvailable = modeListDropDown.Show();

            if (isAvailable)
            {
                cur_mode_selecting_index = 0;
                serverItemList = modeListDropDown.GetComponentsInChildren<Hunter.UI.Toggle>();


                if (serverItemList != null && serverItemList.Length > cur_mode_selecting_index && serverItemList[cur_mode_selecting_index] != null)
                {
                    serverItemList[cur_mode_selecting_index].Select();
                }


                server_list_scroll_bar = modeListDropDown.GetComponentInChildren<UnityEngine.UI.Scrollbar>();

                mode_select_top_index = 0;
                // Each opening starts at the first row with the scroll window at the top.
                mode_select_bottom_index = mode_select_row_num;

                // Keys keep going to the main menu until the coroutine sets isSubMenuInput after
                // its frame waits.
                StartCoroutine(DelayStartSelectedServer());
            }
            else
            {
                modeListDropDown.interactable = true;
            }
        }

        void OnModeDownListClick()
        {
            //播放 音效
            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);

            current_index = 1;
            ShowSelected();


            cur_mode_selecting_index = 0;
            // Mouse path into the list: the same reset as StartSelecteMode, but isSubMenuInput is
            // set at once with no delay.
            serverItemList = modeListDropDown.GetComponentsInChildren<Hunter.UI.Toggle>();


            if (serverItemList != null && serverItemList.Length > cur_mode_selecting_index && serverItemList[cur_mode_selecting_index] != null)
            {
                serverItemList[cur_mode_selecting_index].Select();
            }


            server_list_scroll_bar = modeListDropDown.GetComponentInChildren<UnityEngine.UI.Scrollbar>();

            mode_select_top_index = 0;
            mode_select_bottom_index = mode_select_row_num;

            isSubMenuInput = true;
        }

        /// <summary>
        /// Waits two frames, disables the dropdown and its items, waits three more end-of-frames,
        /// then re-enables them and switches input to the list.
        /// </summary>
        IEnumerator DelayStartSelectedServer()
        {
            yield return null;
            yield return null;

            // Uses the item array captured when the list opened.
            modeListDropDown.interactable = false;
            foreach (Hunter.UI.Toggle toggleItem in serverItemList)
            {
                toggleItem.interactable = false;
            }

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            isSubMenuInput = true;
            modeListDropDown.interactable = true;

            foreach (Hunter.UI.Toggle toggleItem in serverItemList)
            {
                toggleItem.interactable = true;
            }

            yield break;
        }

        void HideSelectedMode()
        {
            if (serverItemList != null && serverItemList.Length > cur_mode_selecting_index && serverItemList[cur_mode_selecting_index] != null)
            {
                // A pointer-exit with no event data clears the hover highlight on the row being
                // left.
                serverItemList[cur_mode_selecting_index].OnPointerExit(null);
            }
        }

        void ConfirmSelectedMode()
        {
            if (cur_mode_selecting_index < serverItemList.Length && serverItemList[cur_mode_selecting_index] != null)
            {
                // Toggling the row commits it through the dropdown, which raises onValueChanged
                // and so reaches OnModeChange.
                serverItemList[cur_mode_selecting_index].InternalToggle();
            }
        }

        void ShowSelectedMode()
        {
            if (serverItemList != null && serverItemList.Length > cur_mode_selecting_index && serverItemList[cur_mode_selecting_index] != null)
            {
                serverItemList[cur_mode_selecting_index].Select();

                // The cursor moves one row per key, so one step of the window is enough to keep it
                // in view.
                if (cur_mode_selecting_index < mode_select_top_index || cur_mode_selecting_index > mode_select_bottom_index)
                {
                    if (cur_mode_selecting_index < mode_select_top_index)
                    {
                        mode_select_top_index--;
                        mode_select_bottom_index--;
                    }
                    else
                    {
                        mode_select_top_index++;
                        mode_select_bottom_index++;
                    }
                }
                // Maps the window to the scrollbar, 1 at the top; with 5 modes the divisor is 2,
                // and moving to row 3 gives window 1 to 3 and value 1 - 1/2 = 0.5.
                server_list_scroll_bar.value = 1 - (float)(mode_select_bottom_index - mode_select_row_num) / (float)(total_mode_num - 1 - mode_select_row_num);
            }

        }

        void OnModeDropdownHide()
        {
            // Only when the mode entry is current does closing the list return keys to the main
            // menu and clear its highlight.
            if (current_index == 1)
            {
                isSubMenuInput = false;
                menu_list[current_index].GetComponentInParent<TextColorTransition>().HideSelected();
            }
        }

        void OnSelectingModeItemChange(int index)
        {
            cur_mode_selecting_index = index;
        }

        void OnModeChange(int index)
        {
            if (!isCanInput)
            {
                return;
            }
            // A new value is accepted only while the list is being driven from the mode entry.
            if (isSubMenuInput && current_index == 1)
            {
                cur_mode_selected_index = index;
            }
            else
            {
                // Any other change is reverted; for example, with 0 committed, a change to 1
                // outside the list is set back to 0.
                modeListDropDown.value = cur_mode_selected_index;
            }
        }

        void BackToMenu()
        {
            // Hide runs first so this panel stops taking input before the lobby takes control.
            Hide();

            uiGamelobby.SetControl();
        }

        void CreateRoom()
        {
            string room_name = room_name_inputField.text;
            bool isPrivate = private_toggle.isOn;

            // Only an exactly empty name is refused here; a name of spaces is passed on.
            if (room_name == string.Empty)
            {
                //房间不能为空
                uiGamelobby.ShowTipsAndHide(UITextCtrl.Instance.enter_room_str[GameSettingMgr.singleton.language], Color.red);
            }
            else if (!CheckIsHadRoom(room_name))
            {
                // The panel is hidden before the lobby creates the room, so it takes no further
                // input.
                Hide();
                uiGamelobby.CreateRoom(room_name, isPrivate, cur_mode_selected_index);
            }
            else
            {
                //创建房间已重名
                string tips = string.Format(UITextCtrl.Instance.same_room_name_str[GameSettingMgr.singleton.language], room_name);
                // The format string receives the rejected name as its first argument.
                uiGamelobby.ShowTipsAndHide(tips, Color.red);
            }
        }

        bool CheckIsHadRoom(string room_name)
        {
            // Linear scan of the list PhotonNetwork.GetRoomList returns; string == compares
            // ordinally, so the match is case-sensitive.
            RoomInfo[] roomInfoList = PhotonNetwork.GetRoomList();
            for (int i = 0; i < roomInfoList.Length; i++)
            {
                if (roomInfoList[i].Name == room_name)
                {
                    return true;
                }
            }
            return false;
        }

        private void HideSelected()
        {
            // Entries with a TextColorTransition fade their colour; others are highlight objects
            // switched on and off by activation.
            TextColorTransition trans = menu_list[current_index].GetComponent<TextColorTransition>();
            if (trans != null)
            {
                trans.HideSelected();
            }
            else
            {
                menu_list[current_index].SetActive(false);
            }
        }

        private void ShowSelected()
        {
            TextColorTransition trans = menu_list[current_index].GetComponent<TextColorTransition>();
            if (trans != null)
            {
                trans.BeSelected();
            }
            else
            {
                menu_list[current_index].SetActive(true);
            }
        }

        public void MouseOver(int index)
        {
            // Gated by the lobby's IsCanInput rather than this panel's isCanInput.
            if (!UIMgr.Instance.gameLobbyUI.IsCanInput) { return; }

            HideSelected();
            current_index = index;
            ShowSelected();
        }

        public void MouseClick(int index)
        {
            // Same as moving to the entry and pressing PickUp, but without the click sound.
            if (!UIMgr.Instance.gameLobbyUI.IsCanInput) { return; }

            HideSelected();
            current_index = index;
            ShowSelected();

            Confirm();
        }

    }
}
