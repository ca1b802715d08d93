/*
 * Lets the player rebind the keyboard keys of 16 actions from a settings panel. Show copies the
 * system's key mapping into a working list and fills the action rows from its entries startIndex
 * to startIndex+15. HandleInput, MouseOver and MouseClick move the highlight and trigger rows.
 * Choosing an action row turns on listening, and Update then polls the keyboard for the new key; a
 * key already bound to another action opens the SameKeyTips dialog, whose answer comes back
 * through ChoiceEnd. Edits stay in the working list until Save passes it to the system's input
 * mapping, and Back and EXIT leave that mapping unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;
using System.Collections;

namespace Solvenex
{

    public class KeyboardInputCtrl : MonoBehaviour
    {
        /// <summary>
        /// Rows in navigation order: 0–15 are the action rows, 16 is reset-to-default, 17 is save
        /// and 18 is back. This matches the 19 names built in InitTextStr, and the hard-coded 7,
        /// 15, 16, 17 and 18 in HandleInput and MouseClick rely on this layout.
        /// </summary>
        public List<GameObject> menu_list;

        /// <summary>
        /// Selected row as an index into menu_list; it is not offset by startIndex.
        /// </summary>
        private int current_index;
        private int menu_count;
        private DDSystem ddSystem;
        private bool isListenToChangeKey;
        private GameObject tip_obj;
        /// <summary>
        /// Show places the panel at this local position.
        /// </summary>
        private Vector3 tar_pos = new Vector3(0, 0, 0);
        /// <summary>
        /// Hide moves the panel here as well as deactivating it.
        /// </summary>
        private Vector3 far_pos = new Vector3(-10000, -10000, 0);
        /// <summary>
        /// Working copy of the system mapping; edits land here and reach the system only through
        /// Save.
        /// </summary>
        private List<BindingKey> key_mapping;
        /// <summary>
        /// Offset into key_mapping where the 16 action bindings begin, so row r reads and writes
        /// key_mapping[r + 31].
        /// </summary>
        private int startIndex;

        private List<DictionaryOfGameLanguageAndString> menu_name_list;
        private DictionaryOfGameLanguageAndString tips_name;
        private Key inputKey;

        /// <summary>
        /// Absolute key_mapping index of the conflicting binding, which is why ChoiceEnd subtracts
        /// startIndex to find its row.
        /// </summary>
        private int replace_index;
        private SameKeyTips sameKeyTips;
        /// <summary>
        /// True while the same-key dialog is open; it stops Update from polling and makes
        /// HandleInput forward input to the dialog.
        /// </summary>
        private bool isSameKeyInput;

        private int action_count;
        private bool isInitTextStr;

        /// <summary>
        /// Lowered every frame while listening and set to 0.3 when listening starts; Update only
        /// reacts to other key presses while it is below 0.5.
        /// </summary>
        private float delayListenerTime = 0.5f;

        // Use this for initialization
        void Start()
        {
            Init();
        }

        /// <summary>
        /// Runs from Start and again at each Show, so Show works even if Start has not run yet. It
        /// needs a GameObject named "system" with a DDSystem and children "tips" and
        /// "sameKey_tips"; the references are looked up only once, while the counts are reset on
        /// every call.
        /// </summary>
        void Init()
        {
            menu_count = menu_list.Count;
            startIndex = 31;
            action_count = 16;
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            if (tip_obj == null)
            {
                tip_obj = transform.Find("tips").gameObject;
            }
            if (sameKeyTips == null)
            {
                sameKeyTips = transform.Find("sameKey_tips").GetComponent<SameKeyTips>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Polls only while waiting for a new key and while no conflict dialog is open.
            if (isListenToChangeKey && !isSameKeyInput)
            {
                bool isKeyDown = false;
                // Only keys in the sprite mapping can be bound, and the first pressed one in that
                // collection's order wins; the break ignores any others pressed in the same frame.
                foreach (var key in ddSystem.inputMapping.keyBoardSprite_mapping.Keys)
                {
                    var info = KeyInfo.KeyList[(int)key];
                    if (info.IsPressedDown)
                    {
                        inputKey = info.Key;
                        // Return can never become a binding here; it only marks the frame as
                        // handled, so listening goes on. Escape ends listening without changing
                        // anything.
                        if (inputKey != Key.Return && inputKey != Key.Escape)
                        {
                            CheckIsHadUse();
                        }
                        else if (inputKey == Key.Escape)
                        {
                            tip_obj.SetActive(false);
                            StartCoroutine(DelayEndChangeKey());
                        }
                        isKeyDown = true;
                        break;
                    }
                }
                delayListenerTime -= Time.deltaTime;
                // Any other input that is not one of the mapped keys, such as a mouse button,
                // cancels listening through DelayHideTips.
                if (delayListenerTime < 0.5f && !isKeyDown && Input.anyKeyDown)
                {
                    StartCoroutine(DelayHideTips());
                }
            }
        }

        /// <summary>
        /// Clears the flags at the end of the frame, so input dispatched during this frame still
        /// sees the listening state and is not handled as menu input.
        /// </summary>
        IEnumerator DelayHideTips()
        {
            yield return new WaitForEndOfFrame();
            isSameKeyInput = false;
            isListenToChangeKey = false;
            tip_obj.SetActive(false);
        }

        /// <summary>
        /// Searches the 16 action bindings, skipping the selected row, for one whose first binding
        /// equals the pressed key. Example: with row 2 selected and key_mapping[36] (row 5) already
        /// on that key, replace_index becomes 36 and the dialog opens. With no match the key is
        /// applied straight away. Only the first match is recorded.
        /// </summary>
        void CheckIsHadUse()
        {
            for (int i = startIndex; i < action_count + startIndex; i++)
            {
                if ((Key)key_mapping[i].bindings[0] == inputKey && i != current_index + startIndex)
                {
                    replace_index = i;
                    sameKeyTips.Show();
                    StartCoroutine(DelaySameKeyInput());
                    return;
                }
            }
            // The lookup cannot miss, because inputKey was taken from this mapping's keys in
            // Update.
            EndChangeKey(ddSystem.inputMapping.keyBoardSprite_mapping[inputKey]);
        }

        /// <summary>
        /// Sets the flag only at the end of the frame, so input dispatched later in the frame that
        /// opened the dialog is not yet forwarded to it.
        /// </summary>
        IEnumerator DelaySameKeyInput()
        {
            yield return new WaitForEndOfFrame();
            isSameKeyInput = true;
        }

        /// <summary>
        /// Reached by name from SameKeyTips.Confirm through BroadcastMessage("ChoiceEnd"), which
        /// reaches this component because the dialog's parent is this object; renaming the method
        /// cuts off the dialog's answer. Either answer ends listening at once.
        /// </summary>
        void ChoiceEnd(bool isConform)
        {
            isListenToChangeKey = false;
            isSameKeyInput = false;
            tip_obj.SetActive(false);
            if (isConform)
            {
                // On Yes the selected row takes the key, and the row that had it is set to
                // Key.None and redrawn with an empty default(KeyBoardInfo).
                key_mapping[startIndex + current_index].bindings[0] = (int)inputKey;
                key_mapping[replace_index].bindings[0] = (int)Key.None;
                menu_list[current_index].GetComponent<KeyInfoUI>().SetInfo(ddSystem.inputMapping.keyBoardSprite_mapping[inputKey]);
                Debug.LogWarning(replace_index + " " + startIndex);
                menu_list[replace_index - startIndex].GetComponent<KeyInfoUI>().SetInfo(default(KeyBoardInfo));
            }
        }
        /// <summary>
        /// Navigation runs only while not listening. While listening, input goes to the conflict
        /// dialog if it is open and is otherwise ignored, since Update reads the keyboard itself.
        /// </summary>
        public void HandleInput(InputController.KeyType input)
        {
            if (!isListenToChangeKey)
            {
                switch (input)
                {
                    // Up: 0 wraps to 7, the bottom of the first column; 16 (reset) goes to 7 and
                    // the last row goes to 15. Other rows step back by one, so 8 goes to 7 and 17
                    // goes to 16.
                    case InputController.KeyType.Up:
                        {
                            ShowSelected(false);
                            if (current_index == 0)
                            {
                                current_index += 7;
                            }
                            else if (current_index == 16)
                            {
                                current_index = 7;
                            }
                            else if (current_index == menu_count - 1)
                            {
                                current_index = 15;
                            }
                            else
                            {
                                current_index--;
                            }
                            ShowSelected(true);
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        }
                        break;
                    // Down: 7 goes to 16 and 15 goes to the last row. Other rows step forward
                    // modulo menu_count, so the last row wraps to 0.
                    case InputController.KeyType.Down:
                        {
                            ShowSelected(false);
                            if (current_index == 7)
                            {
                                current_index = 16;
                            }
                            else if (current_index == 15)
                            {
                                current_index = menu_count - 1;
                            }
                            else
                            {
                                current_index = (current_index + 1) % (menu_count);
                            }
                            ShowSelected(true);
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        }
                        break;
                    // On action rows, Left and Right switch columns: 0–6 add 8, 7 goes to 15, and
                    // 8–15 subtract 8, so 3 goes to 11 and back to 3. On the bottom rows Left
                    // steps back, with 16 wrapping to the last row.
                    case InputController.KeyType.Left:
                        {
                            ShowSelected(false);
                            if (current_index < action_count)
                            {
                                if (current_index < 7)
                                {
                                    current_index += 8;
                                }
                                else if (current_index == 7)
                                {
                                    current_index = 15;
                                }
                                else
                                {
                                    current_index -= 8;
                                }
                            }
                            else if (current_index == 16)
                            {
                                current_index = menu_count - 1;
                            }
                            else
                            {
                                current_index--;
                            }
                            ShowSelected(true);
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        }
                        break;
                    // On the bottom rows Right steps forward, with the last row wrapping to 16.
                    case InputController.KeyType.Right:
                        {
                            ShowSelected(false);
                            if (current_index < action_count)
                            {
                                if (current_index < 7)
                                {
                                    current_index += 8;
                                }
                                else if (current_index == 7)
                                {
                                    current_index = 15;
                                }
                                else
                                {
                                    current_index -= 8;
                                }
                            }
                            else if (current_index == menu_count - 1)
                            {
                                current_index = 16;
                            }
                            else
                            {
                                current_index++;
                            }
                            ShowSelected(true);
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        }
                        break;
                    // Same dispatch as MouseClick: action rows start listening, 16 resets, 17
                    // saves and closes, and 18 closes without saving.
                    case InputController.KeyType.PickUp:
                        {
                            if (current_index < action_count)
                            {
                                ChangeKey();
                            }
                            else if (current_index == 16)
                            {
                                ResetToDeafult();
                            }
                            else if (current_index == 17)
                            {
                                Save();
                            }
                            else if (current_index == 18)
                            {
                                ReturnContrlToParent();
                                Hide();
                            }
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                        }
                        break;
                    // Closes without saving; the working list is rebuilt at the next Show.
                    case InputController.KeyType.EXIT:
                        ReturnContrlToParent();
                        Hide();
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                        break;
                }
            }
            else if (isSameKeyInput)
            {
                sameKeyTips.HandleInput(input);
            }
        }

        /// <summary>
        /// Replaces every entry from startIndex to the end of the list with a new BindingKey built
        /// from the system defaults, not only the 16 action entries, then redraws the action rows.
        /// Entries below startIndex keep their current values, and nothing reaches the system until
        /// Save.
        /// </summary>
        void ResetToDeafult()
        {
            for (int i = startIndex; i < key_mapping.Count; i++)
            {
                BindingKey temp_key = new BindingKey(ddSystem.inputMapping.default_key_mapping[i]);
                key_mapping[i] = temp_key;
            }
            for (int i = 0; i < action_count; i++)
            {
                KeyBoardInfo keyboardInfo = ddSystem.inputMapping.GetKeyInfo(key_mapping[i + startIndex]);
                menu_list[i].GetComponent<KeyInfoUI>().SetInfo(keyboardInfo);
            }
        }

        /// <summary>
        /// The parent must carry a SettingUI; clearing isOtherCtrl hands input back to it.
        /// </summary>
        void ReturnContrlToParent()
        {
            transform.parent.GetComponent<SettingUI>().isOtherCtrl = false;
        }

        /// <summary>
        /// Passes the whole working list to SaveKeyMapping, including entries outside the 16
        /// actions, then closes.
        /// </summary>
        void Save()
        {
            ddSystem.inputMapping.SaveKeyMapping(key_mapping);
            ReturnContrlToParent();
            Hide();
        }

        /// <summary>
        /// The tip shows at once, but listening starts only at the end of the frame, so the press
        /// that chose the row is not read as the new key in this frame.
        /// </summary>
        void ChangeKey()
        {
            StartCoroutine(DelayChange());
            tip_obj.SetActive(true);
        }

        IEnumerator DelayChange()
        {
            yield return new WaitForEndOfFrame();
            isListenToChangeKey = true;
            delayListenerTime = 0.3f;
        }

        /// <summary>
        /// For an arrow key, first clears the second binding of entry 0, 1, 2 or 3 (for UpArrow,
        /// DownArrow, LeftArrow and RightArrow respectively) when that entry has one. Both branches
        /// then write the key into the selected row, hide the tip, redraw the row and end listening
        /// two frames later.
        /// </summary>
        void EndChangeKey(KeyBoardInfo keyInfo)
        {
            if (inputKey == Key.UpArrow || inputKey == Key.DownArrow || inputKey == Key.LeftArrow || inputKey == Key.RightArrow)
            {
                if (inputKey == Key.UpArrow)
                {
                    if (key_mapping[0].bindings.Length > 1)
                    {
                        key_mapping[0].bindings[1] = (int)Key.None;
                    }
                }
                if (inputKey == Key.DownArrow)
                {
                    if (key_mapping[1].bindings.Length > 1)
                    {
                        key_mapping[1].bindings[1] = (int)Key.None;
                    }
                }
                if (inputKey == Key.LeftArrow)
                {
                    if (key_mapping[2].bindings.Length > 1)
                    {
                        key_mapping[2].bindings[1] = (int)Key.None;
                    }
                }
                if (inputKey == Key.RightArrow)
                {
                    if (key_mapping[3].bindings.Length > 1)
                    {
                        key_mapping[3].bindings[1] = (int)Key.None;
                    }
                }
                key_mapping[startIndex + current_index].bindings[0] = (int)inputKey;
                tip_obj.SetActive(false);
                menu_list[current_index].GetComponent<KeyInfoUI>().SetInfo(keyInfo);
                StartCoroutine(DelayEndChangeKey());
            }
            else
            {
                key_mapping[startIndex + current_index].bindings[0] = (int)inputKey;
                tip_obj.SetActive(false);
                menu_list[current_index].GetComponent<KeyInfoUI>().SetInfo(keyInfo);
                StartCoroutine(DelayEndChangeKey());
            }
        }
        /// <summary>
        /// Listening stays on across two more ends of frame, so HandleInput keeps ignoring menu
        /// input while the key just pressed may still be reported. This stops the same press from
        /// also moving or closing the menu.
        /// </summary>
        IEnumerator DelayEndChangeKey()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            isListenToChangeKey = false;
        }

        /// <summary>
        /// Action rows use KeyInfoUI's highlight; the bottom rows toggle their child "Image".
        /// </summary>
        void ShowSelected(bool isShow)
        {
            if (isShow)
            {
                if (current_index < action_count)
                {
                    menu_list[current_index].GetComponent<KeyInfoUI>().BeSelected();
                }
                else
                {
                    menu_list[current_index].transform.Find("Image").gameObject.SetActive(true);
                }
            }
            else
            {
                if (current_index < action_count)
                {
                    menu_list[current_index].GetComponent<KeyInfoUI>().HideSelected();
                }
                else
                {
                    menu_list[current_index].transform.Find("Image").gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Init must run before InitTextStr, which writes strings into sameKeyTips. The working
        /// list is rebuilt from the system mapping on every Show, so unsaved edits from an earlier
        /// visit are dropped.
        /// </summary>
        public void Show()
        {
            Init();
            InitTextStr();
            if (key_mapping == null)
            {
                key_mapping = new List<BindingKey>();
            }
            else
            {
                key_mapping.Clear();
            }
            for (int i = 0; i < ddSystem.inputMapping.key_mapping.Count; i++)
            {
                BindingKey temp_key = new BindingKey(ddSystem.inputMapping.key_mapping[i]);
                key_mapping.Add(temp_key);
            }
            for (int i = 0; i < action_count; i++)
            {
                KeyBoardInfo keybordInfo = ddSystem.inputMapping.GetKeyInfo(key_mapping[i + startIndex]);
                menu_list[i].GetComponent<KeyInfoUI>().SetInfo(keybordInfo);
            }

            ChangeLanguage();
            // Clears the highlight of the old selection before moving it to the last row (back).
            ShowSelected(false);
            current_index = menu_count - 1;
            ShowSelected(true);
            transform.localPosition = tar_pos;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The null checks cover a Hide called before Init has found the children. Clearing both
        /// flags ends any key capture or open conflict dialog.
        /// </summary>
        public void Hide()
        {
            if (tip_obj != null)
            {
                tip_obj.SetActive(false);
            }
            if (sameKeyTips != null)
            {
                sameKeyTips.Hide();
            }
            transform.localPosition = far_pos;
            isListenToChangeKey = false;
            isSameKeyInput = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Action names turn the two-character sequence \n into a line break, while bottom-row
        /// names are used as they are. Every row's highlight is also cleared here.
        /// </summary>
        void ChangeLanguage()
        {
            int i = 0;
            for (i = 0; i < action_count; i++)
            {
                menu_list[i].transform.Find("action_name").GetComponent<TMPro.TextMeshProUGUI>().text = menu_name_list[i][GameSettingMgr.singleton.language].Replace(@"\n", "\n");
                menu_list[i].GetComponent<KeyInfoUI>().HideSelected();
            }
            for (; i < menu_count; i++)
            {
                menu_list[i].transform.Find("action_name").GetComponent<TMPro.TextMeshProUGUI>().text = menu_name_list[i][GameSettingMgr.singleton.language];
                menu_list[i].transform.Find("Image").gameObject.SetActive(false);
            }
            tip_obj.transform.Find("tips_str").GetComponent<TMPro.TextMeshProUGUI>().text = tips_name[GameSettingMgr.singleton.language];
        }
        /// <summary>
        /// Ignored while listening, which also covers the conflict dialog, since isSameKeyInput is
        /// only set during listening. The index is not range-checked.
        /// </summary>
        public void MouseOver(int index)
        {
            if (isListenToChangeKey)
            {
                return;
            }
            ShowSelected(false);
            current_index = index;
            ShowSelected(true);
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
        }
        /// <summary>
        /// Same dispatch as the PickUp case of HandleInput, and likewise ignored while listening.
        /// </summary>
        public void MouseClick()
        {
            if (isListenToChangeKey)
            {
                return;
            }
            if (current_index < action_count)
            {
                ChangeKey();
            }
            else if (current_index == 16)
            {
                ResetToDeafult();
            }
            else if (current_index == 17)
            {
                Save();
            }
            else if (current_index == 18)
            {
                ReturnContrlToParent();
                Hide();
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
        }
        /// <summary>
        /// Builds the row names once, in menu_list order, so entry i labels row i; ChangeLanguage
        /// resolves these dictionaries for the current language each time. The dialog strings below
        /// are resolved in the current language, and because of the early return only on the first
        /// call.
        /// </summary>
        void InitTextStr()
        {
            if (isInitTextStr)
            {
                return;
            }
            isInitTextStr = true;
            if (menu_name_list == null)
            {
                menu_name_list = new List<DictionaryOfGameLanguageAndString>();
                menu_name_list.Add(UITextCtrl.Instance.up_str);
                menu_name_list.Add(UITextCtrl.Instance.down_str);
                menu_name_list.Add(UITextCtrl.Instance.left_str);
                menu_name_list.Add(UITextCtrl.Instance.right_str);
                menu_name_list.Add(UITextCtrl.Instance.attack_str);
                menu_name_list.Add(UITextCtrl.Instance.special_atk_str);
                menu_name_list.Add(UITextCtrl.Instance.jump_str);
                menu_name_list.Add(UITextCtrl.Instance.use_skill_str);
                menu_name_list.Add(UITextCtrl.Instance.use_item_str);
                menu_name_list.Add(UITextCtrl.Instance.discard_item_str);
                menu_name_list.Add(UITextCtrl.Instance.next_itemOrPage_str);
                menu_name_list.Add(UITextCtrl.Instance.prev_itemOrPage_str);
                menu_name_list.Add(UITextCtrl.Instance.interaction_str);
                menu_name_list.Add(UITextCtrl.Instance.view_status_str);
                menu_name_list.Add(UITextCtrl.Instance.show_dialog_str);
                menu_name_list.Add(UITextCtrl.Instance.openMic_str);
                menu_name_list.Add(UITextCtrl.Instance.reset_default_str);
                menu_name_list.Add(UITextCtrl.Instance.save_str);
                menu_name_list.Add(UITextCtrl.Instance.back_str);
            }
            if (tips_name == null)
            {
                tips_name = UITextCtrl.Instance.replace_key_str;
            }

            sameKeyTips.tips_string = UITextCtrl.Instance.same_key_str[GameSettingMgr.singleton.language];
            sameKeyTips.no_string = UITextCtrl.Instance.no_str[GameSettingMgr.singleton.language];
            sameKeyTips.yes_string = UITextCtrl.Instance.yes_str[GameSettingMgr.singleton.language];
        }
    }

}
