/*
 * Runs a panel for editing a list of custom dialog phrases, one input field each, followed by menu
 * entries such as Back. Show fills the fields either from the saved JSON list, skipping its first
 * entry, or from seven language defaults, and sets a character limit per language. HandleInput and
 * the mouse handlers move one cursor across the fields and then the menu entries, and ShowSelected
 * focuses the field or highlights the entry. Leaving through BackToMenu parks the panel
 * off-screen, saves through SaveDialog and hands control back to the parent UIGameRoom.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using Opsive.ThirdPersonController;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class DialogListCtrl : MonoBehaviour
    {
        public List<TMP_InputField> dialog_input_list;
        public TextMeshProUGUI title_text;
        public TextMeshProUGUI dialog_tips_text;
        private TextMeshProUGUI tips_text;
        public List<GameObject> menu_list;
        /// <summary>
        /// Number of input fields. Cursor positions below it are fields, and positions from it
        /// upward are menu entries.
        /// </summary>
        private int dialog_count = 0;
        private int currentIndex = 0;
        /// <summary>
        /// Fields plus menu entries. The cursor wraps within 0 to menu_count - 1, so 7 fields and 1
        /// menu entry give positions 0 to 7.
        /// </summary>
        private int menu_count = 0;
        private UIGameRoom uiGameRoom;
        private DDSystem ddSystem;
        /// <summary>
        /// The panel is shown at the origin and parked far off-screen at far_pos when hidden.
        /// </summary>
        private Vector3 tar_pos = Vector3.zero;
        private Vector3 far_pos = new Vector3(-10000, -10000, 0);

        /// <summary>
        /// Caches the parent UIGameRoom and the DDSystem on the object named system, and sets the
        /// title and tips text for the current language.
        /// </summary>
        void Start()
        {
            if (uiGameRoom == null)
            {
                uiGameRoom =  transform.parent.GetComponent<UIGameRoom>();
            }
            title_text.text = UITextCtrl.Instance.use_dialog_title_str[GameSettingMgr.singleton.language];
            dialog_tips_text.text = UITextCtrl.Instance.use_dialog_tips_str[GameSettingMgr.singleton.language];
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
        }

        public void Show()
        {
            gameObject.transform.gameObject.SetActive(true);
            // The lookups are repeated here because Show can run before Start, which Unity calls
            // only later, before the object's first frame update.
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            if (uiGameRoom == null)
            {
                uiGameRoom =  transform.parent.GetComponent<UIGameRoom>();
            }
            transform.localPosition = tar_pos;
            bool is_had_save_dialog = GameDataPersistance.IsHadSaveDialog();
            List<string> dialog_list = new List<string>();
            if (is_had_save_dialog)
            {
                string dialogJson = GameDataPersistance.GetDialogList();
                var dict = Json.Deserialize(dialogJson) as Dictionary<string, object>;
                var tmpBars = dict["DialogList"] as List<object>;
                if (tmpBars != null)
                {
                    // Starts at 1 because SaveDialog stores the fixed first phrase at index 0, and
                    // that phrase has no input field.
                    for (int i = 1; i < tmpBars.Count; i++)
                    {
                        dialog_list.Add(tmpBars[i].ToString());
                    }
                }
                else
                {
                    dialog_list = GetDefaultDialog();
                }
            }
            else
            {
                dialog_list = GetDefaultDialog();
            }
            for (int i = 0; i < dialog_input_list.Count; i++)
            {
                TMP_InputField temp_input = dialog_input_list[i];
                // Simplified Chinese fields allow 38 characters, and all other languages allow 80.
                if (GameSettingMgr.singleton.language == GameLanguage.SimplifiedChinese)
                {
                    temp_input.characterLimit = 38;
                }
                else
                {
                    temp_input.characterLimit = 80;
                }
                // Takes one list entry per field by position, so the list must have at least as
                // many entries as there are fields. The defaults supply seven.
                temp_input.text = dialog_list[i];
            }
            dialog_count = dialog_input_list.Count;
            menu_count = dialog_input_list.Count;
            menu_count += menu_list.Count;
            tips_text = transform.Find("tips_text").GetComponent<TextMeshProUGUI>();
            // The Back label is the text component found on or above the first menu highlight.
            menu_list[0].GetComponentInParent<TextMeshProUGUI>().text = UITextCtrl.Instance.back_str[GameSettingMgr.singleton.language];
            tips_text.text = UITextCtrl.Instance.close_typewrite_str[GameSettingMgr.singleton.language];
        }

        /// <summary>
        /// Builds the saved list as the fixed first phrase followed by each field's text, and
        /// writes it when it differs from the language defaults or a saved list already exists.
        /// </summary>
        public void SaveDialog()
        {
            List<string> dialog_list = new List<string>();
            dialog_list.Add(UITextCtrl.Instance.dialog_0_str[GameSettingMgr.singleton.language]);
            for (int i = 0; i < dialog_input_list.Count; i++)
            {
                string str = dialog_input_list[i].text;  
                dialog_list.Add(str);
            }

            // Compares the edited list, position by position, against the defaults with the same
            // fixed first phrase inserted, and stops at the first mismatch.
            bool diff_dialog = false;
            List<string> sys_dialog_list = GetDefaultDialog();
            sys_dialog_list.Insert(0, UITextCtrl.Instance.dialog_0_str[GameSettingMgr.singleton.language]);
            for (int i = 0; i < sys_dialog_list.Count; i++)
            {
                Debug.Log(sys_dialog_list[i]);
                Debug.Log(dialog_list[i]);
                if (sys_dialog_list[i] != dialog_list[i])
                {
                    diff_dialog = true;
                    break;
                }
            }
            // Once any list has been saved, every later save is written even if it matches the
            // defaults again, so defaults restored over an earlier edit are also stored.
            if (diff_dialog || GameDataPersistance.IsHadSaveDialog())
            {
                Debug.Log("DialogList Change");
                for (int i = 0; i < dialog_list.Count; i++)
                {
                    string re_str = dialog_list[i];
                    // Filtering runs only on lists that are written, so a list equal to the defaults
                    // with no earlier save is never filtered or saved.
                    re_str = NetworkMgr.sensitiveWordFilter.FilterSensitiveWord_Chat(re_str, NetworkMgr.gameLobbyCtrl.UniqueId);
                    dialog_list[i] = re_str;
                }
                var obj = new Dictionary<string, System.Object>()
                {
                    {"DialogList", dialog_list},
                };
                var saveJson = Json.Serialize(obj);
                GameDataPersistance.SaveDialogList(saveJson, diff_dialog);
            }
        }
        
        /// <summary>
        /// PickUp on a field strips newlines from its text, closes the field and moves to the next
        /// position, while PickUp on a menu entry leaves the panel. Up and Down wrap around, and
        /// EXIT jumps to the last position.
        /// </summary>
        public void HandleInput(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.PickUp:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString());
                    if (currentIndex < dialog_count)
                    {
                        string str = dialog_input_list[currentIndex].text;
                        dialog_input_list[currentIndex].text = str.Replace("\n", string.Empty);
                        dialog_input_list[currentIndex].DeactivateInputField();
                        // Stepping past the last field lands on the first menu entry, because the
                        // menu entries follow the fields.
                        currentIndex = (currentIndex + 1) % (menu_count);
                        ShowSelected();
                    }
                    else
                    {
                        BackToMenu();
                    }
                    Debug.LogWarning("PickUp");
                    break;
                case InputController.KeyType.Up:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    if (currentIndex == 0)
                    {
                        currentIndex = menu_count - 1;
                    }
                    else
                    {
                        currentIndex--;
                    }
                    ShowSelected();
                    break;
                case InputController.KeyType.Down:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    currentIndex = (currentIndex + 1) % (menu_count);
                    ShowSelected();
                    break;
                case InputController.KeyType.EXIT:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    // menu_count - 1 is the last menu entry.
                    currentIndex = menu_count - 1;
                    ShowSelected();
                    break;
            }
        }
        
        /// <summary>
        /// Hovering sets the cursor directly to the given position and refreshes the selection.
        /// </summary>
        public void OnMouseOver(int index)
        {
            currentIndex = index;
            ShowSelected();
        }

        /// <summary>
        /// Only position 7 leads back to the menu. Any other click just stores the position without
        /// refreshing the display.
        /// </summary>
        public void OnMouseCilck(int index)
        {
            currentIndex = index;
            if (currentIndex == 7)
            {
                BackToMenu();
            }
        }

        /// <summary>
        /// A field position focuses that field and hides all menu highlights. A menu position
        /// closes every field and shows only the highlight at currentIndex - dialog_count, so with
        /// 7 fields, position 7 highlights entry 0.
        /// </summary>
        private void ShowSelected()
        {
            if (currentIndex < dialog_count)
            {
                dialog_input_list[currentIndex].ActivateInputField();
                for (int i = 0; i < menu_list.Count; i++)
                {
                    menu_list[i].gameObject.SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < dialog_input_list.Count; i++)
                {
                    dialog_input_list[i].DeactivateInputField();
                }

                for (int i = 0; i < menu_list.Count; i++)
                {
                    int menu_index = currentIndex - dialog_count;
                    if (i == menu_index)
                    {
                        menu_list[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        menu_list[i].gameObject.SetActive(false);
                    }
                }
            }
            
        }

        /// <summary>
        /// The panel is hidden before saving, and control returns to UIGameRoom only after
        /// SaveDialog has run.
        /// </summary>
        private void BackToMenu()
        {
            for (int i = 0; i < dialog_count; i++)
            {
                TMP_InputField temp_input = dialog_input_list[i];
                temp_input.DeactivateInputField();
            }
            transform.localPosition = far_pos;
            transform.gameObject.SetActive(false);
            SaveDialog();
            uiGameRoom.GetControl();
        }

        /// <summary>
        /// Returns the seven per-language default phrases without the fixed first phrase, which
        /// SaveDialog inserts itself when comparing.
        /// </summary>
        List<string> GetDefaultDialog()
        {
            List<string> dialog_list = new List<string>();
            dialog_list.Add(UITextCtrl.Instance.dialog_1_str[GameSettingMgr.singleton.language]);
            dialog_list.Add(UITextCtrl.Instance.dialog_2_str[GameSettingMgr.singleton.language]);
            dialog_list.Add(UITextCtrl.Instance.dialog_3_str[GameSettingMgr.singleton.language]);
            dialog_list.Add(UITextCtrl.Instance.dialog_4_str[GameSettingMgr.singleton.language]);
            dialog_list.Add(UITextCtrl.Instance.dialog_5_str[GameSettingMgr.singleton.language]);
            dialog_list.Add(UITextCtrl.Instance.dialog_6_str[GameSettingMgr.singleton.language]);
            dialog_list.Add(UITextCtrl.Instance.dialog_7_str[GameSettingMgr.singleton.language]);
            return dialog_list;
        }
    }
}
