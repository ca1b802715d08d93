/*
 * Runs the three-option dialog shown over a chosen save slot: index 0 deletes, 1 goes back and 2
 * plays the slot. RecordUI forwards keys to HandleInput while the dialog is open. The dialog
 * reports back only by sending messages by name to its parent: SelectedEnd with true for play and
 * false for back or cancel, or, after a confirmed delete, SelectedEnd(false) followed by Delete.
 * Delete first asks for confirmation through sameKeyTips, which then receives all input.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class SelectedRecordUI : MonoBehaviour
    {
        public SameKeyTips sameKeyTips;
        
        /// <summary>
        /// True while the delete confirmation is up; keys go to sameKeyTips and mouse events are
        /// ignored.
        /// </summary>
        private bool deleteRecordInput = false;

        private Vector3 tar_pos = Vector3.zero;
        /// <summary>
        /// Hide parks the dialog here instead of deactivating it.
        /// </summary>
        private Vector3 far_pos = new Vector3(-10000f,-10000f,0f);
        
        public List<GameObject> menu_list;
        
        private List<DictionaryOfGameLanguageAndString> menu_name_list;
        private TextMeshProUGUI tips_text;
        private DictionaryOfGameLanguageAndString tips_string;
        
        private int menu_count;
        /// <summary>
        /// Reset to 2, the play option, on every Show.
        /// </summary>
        private int current_index;

        private DDSystem ddSystem;
        private RecordUI recordUI;
        private bool isInitTextStr;
        
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            // Assumes the dialog sits directly under the RecordUI object.
            recordUI = transform.parent.GetComponent<RecordUI>();
        }

        /// <summary>
        /// Left and Right wrap over menu_count: with three items, Left from 0 gives 2 and Right
        /// from 2 gives (2 + 1) % 3 = 0. EXIT behaves like choosing back.
        /// </summary>
        public int HandleInput(InputController.KeyType input)
        {
            if (deleteRecordInput)
            {
                return sameKeyTips.HandleInput(input);
            }
            
            switch (input)
            {
                case InputController.KeyType.Left:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    if (current_index == 0)
                    {
                        current_index = menu_count - 1;
                    }
                    else
                    {
                        --current_index;
                    }
                    ShowSelected();
                    break;
                case InputController.KeyType.Right:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    current_index = (current_index + 1) % menu_count;
                    ShowSelected();
                    break;
                case InputController.KeyType.PickUp:
                    ConfirmItem();
                    break;
                case InputController.KeyType.EXIT:
                    // BroadcastMessage reaches the parent and all its children, so any child with
                    // a SelectedEnd method receives it too.
                    transform.parent.BroadcastMessage("SelectedEnd", false);
                    break;
            }
            return current_index;
        }

        /// <summary>
        /// All menu highlights are switched off before the current one is lit, so at most one
        /// shows.
        /// </summary>
        private void ShowSelected()
        {
            for (int i = 0; i < menu_count; ++i)
            {
                menu_list[i].SetActive(false);
            }

            if (current_index < menu_count)
            {
                menu_list[current_index].SetActive(true);
            }
        }

        /// <summary>
        /// Delete opens the confirmation instead of acting at once; back and play close the dialog
        /// through the parent's SelectedEnd.
        /// </summary>
        private void ConfirmItem()
        {
            switch (current_index)
            {
                case 0:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.error_button.ToString(), false, false, true);
                    ShowDeleteTips(true);
                    break;
                case 1:
                    transform.parent.BroadcastMessage("SelectedEnd", false);
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    break;
                case 2:
                    transform.parent.BroadcastMessage("SelectedEnd", true);
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    break;
            }
        }

        private void ShowDeleteTips(bool isShow)
        {
            if (isShow)
            {
                ddSystem.audioMgr.playSoundEffect(AudioCategory.error_button.ToString(), false, false, true);
                sameKeyTips.Show(recordUI.IsCanInput);
                deleteRecordInput = true;
            }
            else
            {
                ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                sameKeyTips.gameObject.SetActive(false);
                deleteRecordInput = false;
            }
        }
        
        /// <summary>
        /// menu_count is refreshed here, so HandleInput relies on Show having run first. Labels and
        /// the tip text are set in the current language on each show.
        /// </summary>
        public void Show(bool isCanInput = true)
        {
            menu_count = menu_list.Count;
            this.isCanInput = isCanInput;
            InitTextStr();
            deleteRecordInput = false;
            current_index = 2;
            ShowSelected();
            gameObject.SetActive(true);
            transform.localPosition = tar_pos;
            
            tips_text.text = tips_string[GameSettingMgr.singleton.language];

            for (int i = 0; i < menu_name_list.Count; ++i)
            {
                menu_list[i].transform.parent.GetComponentInChildren<TextMeshProUGUI>().text = menu_name_list[i][GameSettingMgr.singleton.language];
            }
        }
        
        /// <summary>
        /// The parent's SelectedEnd runs before Delete: it hides the dialog and returns input to
        /// RecordUI. Both its local and network handlers ignore false and leave the chosen slot
        /// index in place for Delete to use.
        /// </summary>
        private void ChoiceEnd(bool isConfirm)
        {
            ShowDeleteTips(false);
            
            if (isConfirm)
            {
                transform.localPosition = far_pos;
                transform.parent.SendMessage("SelectedEnd", false);
                transform.parent.SendMessage("Delete");
            }
        }

        public void Hide()
        {
            transform.localPosition = far_pos;
        }

        /// <summary>
        /// Copied from RecordUI.IsCanInput at Show; when false, hover and click are ignored, though
        /// keys still work.
        /// </summary>
        private bool isCanInput = true;
        
        #region EventSystem

        /// <summary>
        /// Hover moves the choice straight to index and is passed up to the parent.
        /// DontRequireReceiver keeps that message from raising an error when no parent component
        /// handles it.
        /// </summary>
        public void MouseOver(int index)
        {
            if (deleteRecordInput)
            {
                return;
            }

            if (!isCanInput)
            {
                return;
            }
            
            current_index = index;
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            ShowSelected();
            
            HandleMouseOverInputFromChild(index);
            
        }
    
        /// <summary>
        /// A click acts on current_index, which hover has already set, rather than on a clicked
        /// index of its own.
        /// </summary>
        public void MouseClick()
        {
            if (deleteRecordInput)
            {
                return;
            }
            
            if (!isCanInput)
            {
                return;
            }
            
            HandleMouseClickInputFromChild(current_index);

            ConfirmItem();
        }

        private void HandleMouseOverInputFromChild(int index)
        {
            transform.parent.SendMessage("HandleMouseOverInputFromChild", index, SendMessageOptions.DontRequireReceiver);
        }
    
        private void HandleMouseClickInputFromChild(int index)
        {
            transform.parent.SendMessage("HandleMouseClickInputFromChild", index, SendMessageOptions.DontRequireReceiver);
        }
        
        #endregion
        
        #region 初始化文字
        /// <summary>
        /// Runs once, so the delete-confirmation text is stored as a plain string in the language
        /// active at that first call. The other labels stay per-language tables read on each Show.
        /// </summary>
        private void InitTextStr()
        {
            if (isInitTextStr)
                return;
            isInitTextStr = true;
            if (tips_text == null)
            {
                tips_text = transform.Find("tips_str").GetComponent<TextMeshProUGUI>();   
            }

            tips_string = UITextCtrl.Instance.record_ctrl_str;
            
            menu_name_list = new List<DictionaryOfGameLanguageAndString>();
            menu_name_list.Add(UITextCtrl.Instance.delete_str);
            menu_name_list.Add(UITextCtrl.Instance.back_str);
            menu_name_list.Add(UITextCtrl.Instance.play_str);

            sameKeyTips.tips_string = UITextCtrl.Instance.delete_record_str[GameSettingMgr.singleton.language];
        }
        #endregion
        
    }
}
