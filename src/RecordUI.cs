/*
 * Runs the save-slot screen where players pick one of four stored records before a game. In local
 * play each listed controller chooses in turn; in network play there is one chooser. InitRecord or
 * InitRecordOnNet parses the JSON record list, shows the panel and fills the slot widgets. Keys
 * and mouse then move a cursor over the slots and a back item. Picking a free slot opens the
 * SelectedRecordUI dialog, which takes over input until it calls SelectedEnd or Delete back here
 * by message name. A confirmed pick is stored on the Photon player's TagObject.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Solvenex;

namespace Solvenex
{
    public class RecordUI : MonoBehaviour
    {
        /// <summary>
        /// Cursor targets in order: entries 0 to 3 are the record slots and carry RecordUnitUI, and
        /// entry 4 is the back item handled by PickUp. For entries past the slots, the GameObject
        /// itself is shown or hidden as the highlight.
        /// </summary>
        public List<GameObject> item_list;
        public List<Sprite> player_sprite;
        public Image player_name;

        private bool isLocalGame;
        
        private int item_index;
        /// <summary>
        /// Cached in Awake and used as the wrap-around modulus for cursor movement.
        /// </summary>
        private int item_count;
        
        private DDSystem ddSystem;
        
        /// <summary>
        /// Slot chosen for the open dialog, or -1 when none; reset to -1 on every reload and
        /// checked before a pick is accepted.
        /// </summary>
        private int selected_index;
        /// <summary>
        /// One entry per local player in turn order; its count decides how many picks the local
        /// flow takes.
        /// </summary>
        private List<ControllerType> controllType_list;
        private int player_index;
        /// <summary>
        /// Slots already taken by earlier local players; they are greyed and PickUp on them does
        /// nothing.
        /// </summary>
        private List<int> selected_index_list;
        /// <summary>
        /// Raw deserialized records from the "record" key, each a string-keyed dictionary; Delete
        /// replaces entries in place.
        /// </summary>
        private List<object> record_list;
        
        private List<DictionaryOfGameLanguageAndString> itemName_str_list;
        
        public List<KeyTipsUI> key_tips_ui_list;
        public SelectedRecordUI selectedUI;
        /// <summary>
        /// True while the SelectedRecordUI dialog is open; keys then go to the dialog and mouse
        /// events here are ignored.
        /// </summary>
        private bool selectedInput;
        private bool isInitTextStr;

        #region 對客戶端開放
        /// <summary>
        /// Set to false once a final choice is made or the player leaves. The dialog gets this
        /// value to gate its mouse input, and SelectedEndOnNet refuses a second pick when it is
        /// false.
        /// </summary>
        public bool IsCanInput { get; private set; }
        
        private string ownerUniqueId
        {
            get
            {
                return NetworkMgr.gameLobbyCtrl.UniqueId;
            }
        }

        #endregion

        #region Unity API

        /// <summary>
        /// The scene must hold an object named "system" with a DDSystem, or every later call
        /// through ddSystem fails.
        /// </summary>
        private void Awake()
        {
            item_count = item_list.Count;
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }
        
        #endregion

        #region 本地遊戲

        /// <summary>
        /// Entry point for key input; the local path checks the sender's controller against the
        /// current player, while the network path takes any input.
        /// </summary>
        public void HandleInput(ControllerType contrl_type, InputController.KeyType input)
        {
            if (isLocalGame)
            {
                HandleInputOnLocal(contrl_type, input);
            }
            else
            {
                HandleInputOnClient(input);
            }
        }
        
        /// <summary>
        /// Starts local selection: the screen takes the RecordUI input layer, player 0 chooses
        /// first, and the data JSON must hold a "record" list.
        /// </summary>
        public void InitRecord(List<ControllerType> type_list, string data)
        {
            Show();
            isLocalGame = true;
            IsCanInput = true;
            
            ddSystem.menuInputCtrl.SetMenuButtom();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.RecordUI;

            controllType_list = type_list;

            Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
            
            selected_index_list = new List<int>();
            record_list = (List<object>)dict["record"];
            player_index = 0;
            
            ReloadRecordList();
        }

        private void ReloadRecordList()
        {
            // With more than one player, the badge shows whose turn it is and the key tips follow
            // that player's controller, with ShowInMenu(true) for anything but keyboard. With one
            // player, the tips depend only on whether InControl sees any device.
            if (GameSettingMgr.singleton.player_num > 1)
            {
                player_name.enabled = true;
                player_name.sprite = player_sprite[player_index];
                
                if (controllType_list[player_index] == ControllerType.KeyBoard)
                {
                    foreach (var unit in key_tips_ui_list)
                    {
                        unit.ShowInMenu(false);
                    }
                }
                else
                {
                    foreach (var unit in key_tips_ui_list)
                    {
                        unit.ShowInMenu(true);
                    }
                }
            }
            else
            {
                if (InControl.InputManager.Devices.Count > 0)
                {
                    foreach (var unit in key_tips_ui_list)
                    {
                        unit.ShowInMenu(true);
                    }
                }
                else
                {
                    foreach (var unit in key_tips_ui_list)
                    {
                        unit.ShowInMenu(false);
                    }
                }
            }
            
            // Assumes at least four records, each with a "genius" object holding "level", plus
            // "gameRound", "time" and "isFirstTime"; a missing "nightmareGameRound" shows as "1".
            for (int i = 0; i < 4; i++)
            {
                Dictionary<string, object> one_record = record_list[i] as Dictionary<string, object>;
                Dictionary<string, object> genius_obj =
                    one_record["genius"] as Dictionary<string, object>;
                string level = System.Convert.ToString(genius_obj["level"]);
                string round = System.Convert.ToString(one_record["gameRound"]);
                string time = System.Convert.ToString(one_record["time"]);
                string nightRound = "1";
                if (one_record.ContainsKey("nightmareGameRound"))
                {
                    nightRound = System.Convert.ToString(one_record["nightmareGameRound"]);
                }
                
                bool isFirstTime =  System.Convert.ToBoolean(one_record["isFirstTime"]);

                var recordUnitUI = item_list[i].GetComponent<RecordUnitUI>();
                recordUnitUI.SetRecord(round, level, time, nightRound, isFirstTime);
                
                if (selected_index_list.Contains(i))
                {
                    recordUnitUI.HadBeenSelected();
                }
                
            }
            
            // The old highlight is cleared before item_index moves, or it would stay lit on the
            // previous item; the cursor then starts on slot 0 with nothing chosen.
            ShowSelected(false);
            item_index = 0;
            selected_index = -1;
            ShowSelected(true);
        }

        private void StartGame()
        {
            ddSystem.audioMgr.playSoundEffect(AudioCategory.start_game_button.ToString(), false, false, true);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
        }
        
        /// <summary>
        /// Reached through SelectedEnd when the dialog closes; a cancel, or a close with no chosen
        /// slot, leaves the turn unchanged.
        /// </summary>
        private void SelectedEndOnLocal(bool isConfirm)
        {
            if (!isConfirm)
            {
                return;
            }

            if (selected_index == -1)
            {
                return;
            }

            GameRecordData dicData = new GameRecordData();
            dicData.user_unique_id = ownerUniqueId;
            dicData.record_index = selected_index;
            
            PhotonNetwork.player.TagObject = dicData;

            // With two controllers, player 0 picks slot 1, so player_index becomes 1, slot 1 is
            // marked taken and the list reloads. Player 1's pick then meets 1 >= 1, so input stops
            // and the game starts. Every pick is passed to AddRecord with its slot index.
            if (player_index >= controllType_list.Count - 1)
            {
                IsCanInput = false;
                ddSystem.gameDataMgr.AddRecord(record_list[selected_index], selected_index);
                StartGame();
            }
            else
            {
                player_index++;
                selected_index_list.Add(selected_index);
                ddSystem.gameDataMgr.AddRecord(record_list[selected_index], selected_index);
                ReloadRecordList();
            }
        }
        
        /// <summary>
        /// Ignores input once every player has chosen, and input from any controller other than the
        /// current player's.
        /// </summary>
        public void HandleInputOnLocal(ControllerType contrl_type, InputController.KeyType input)
        {
            if (player_index >= controllType_list.Count)
            {
                return;
            }

            if (controllType_list[player_index] != contrl_type)
            {
                return;
            }
            
            HandleInputOnClient(input);
        }
        
        /// <summary>
        /// While the dialog is open all keys go to it, and its menu index is returned instead of
        /// item_index. Otherwise Up and Down wrap: with five items, Up from 0 goes to 4 and Down
        /// from 4 gives (4 + 1) % 5 = 0.
        /// </summary>
        public int HandleInputOnClient(InputController.KeyType input)
        {
            if (selectedInput)
            {
                return selectedUI.HandleInput(input);
            }

            switch (input)
            {
                case InputController.KeyType.Up:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    ShowSelected(false);
                    if (item_index == 0)
                    {
                        item_index = item_count - 1;
                    }
                    else
                    {
                        --item_index;
                    }
                    ShowSelected(true);
                    break;
                case InputController.KeyType.Down:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    ShowSelected(false);
                    item_index = (item_index + 1) % item_count;
                    ShowSelected(true);
                    break;
                case InputController.KeyType.PickUp:
                {
                    // PickUp on a slot taken by an earlier player does nothing, and item 4 leaves
                    // for the main menu; the click sound plays in every case.
                    if (item_index < 4)
                    {
                        if (!selected_index_list.Contains(item_index))
                        {
                            selected_index = item_index;
                            ShowSelectedUI();
                        }
                    }
                    else if (item_index == 4)
                    {
                        BackToMainMenu();
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                } 
                    break;
                // EXIT only moves the cursor onto the last item, so a further PickUp is needed to
                // leave.
                case InputController.KeyType.EXIT:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.back_button.ToString(), false, false, true);
                    ShowSelected(false);
                    item_index = item_count - 1;
                    ShowSelected(true);
                    break;
            }

            return item_index;
        }

        /// <summary>
        /// Invoked by name through BroadcastMessage and SendMessage from SelectedRecordUI, so
        /// renaming it breaks the dialog. The dialog is always hidden and input handed back here
        /// before the mode-specific handling.
        /// </summary>
        private void SelectedEnd(bool isConfirm)
        {
            selectedInput = false;
            selectedUI.Hide();

            if (isLocalGame)
            {
                SelectedEndOnLocal(isConfirm);
            }
            else
            {
                SelectedEndOnNet(isConfirm);
            }
        }

        private void ShowSelectedUI()
        {
            ShowSelected(false);
            ShowSelected(true);
            
            selectedInput = true;
            selectedUI.Show(IsCanInput);
        }

        /// <summary>
        /// Invoked by name from the dialog after it has sent SelectedEnd(false), which leaves
        /// selected_index set, so the slot just chosen is the one deleted. DeleteRecord supplies
        /// the replacement record through the out argument. The slot is then drawn as empty: with
        /// isFirstTime true, SetRecord shows only the new-record label and ignores the other
        /// values.
        /// </summary>
        private void Delete()
        {
            object rec = record_list[selected_index];
            
            ddSystem.gameDataMgr.DeleteRecord(out rec, ownerUniqueId, selected_index);

            record_list[selected_index] = rec;
            
            item_list[selected_index].GetComponent<RecordUnitUI>().SetRecord(string.Empty, string.Empty, "0000/00/00 00:00", string.Empty, true);
        }
        
        /// <summary>
        /// Labels are rebuilt in the current language on each show, and moving to the origin undoes
        /// the offscreen position Hide uses.
        /// </summary>
        private void Show()
        {
            InitTextStr();
            gameObject.SetActive(true);
            gameObject.transform.localPosition = Vector3.zero;
            UIMgr uiMgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();
            UIMgr.Instance.sceneChange.UnCover();
            // Slot labels get a 1-based number, so slot index 2 reads as the record label followed
            // by " 3". Items after the slots take their label from the text under their parent.
            int i = 0;
            for (; i < 4; i++)
            {
                // 新紀錄的名稱跟別的不同
                item_list[i].transform.Find("name").GetComponent<TextMeshProUGUI>().text = itemName_str_list[i][GameSettingMgr.singleton.language] + " " + (i + 1);
            }

            for (; i < item_count; i++)
            {
                TextMeshProUGUI text = item_list[i].transform.parent.GetComponentInChildren<TextMeshProUGUI>();
                text.text = itemName_str_list[i][GameSettingMgr.singleton.language];
            }
        }

        public void Hide()
        {
            gameObject.transform.localPosition = new Vector3(-10000f,-10000f,0f);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Input is blocked before the scene transition so nothing else is handled while the screen
        /// is covered.
        /// </summary>
        private void BackToMainMenu()
        {
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            IsCanInput = false;
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }

        /// <summary>
        /// Slots highlight through their text transition and selection image; other items are
        /// highlighted by activating their own GameObject.
        /// </summary>
        private void ShowSelected(bool isShow)
        {
            if (isShow)
            {
                if (item_index < 4)
                {
                    item_list[item_index].GetComponentInChildren<TextColorTransition>().BeSelected();
                    item_list[item_index].GetComponent<RecordUnitUI>().BeSelected();
                }
                else
                {
                    item_list[item_index].SetActive(true);
                }
            }
            else
            {
                if (item_index < 4)
                {
                    item_list[item_index].GetComponentInChildren<TextColorTransition>().HideSelected();
                    item_list[item_index].GetComponent<RecordUnitUI>().HideSelected();
                }
                else
                {
                    item_list[item_index].SetActive(false);    
                }
            }
        }

        #endregion

        #region EventSystem

        /// <summary>
        /// Hover is ignored while the dialog is open or once the input layer has left RecordUI, for
        /// example after StartGame or BackToMainMenu set IGNORE.
        /// </summary>
        public void MouseOver(int index)
        {
            if (selectedInput)
            {
                return;
            }
            
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.RecordUI)
            {
                return;
            }

            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            
            ShowSelected(false);
            item_index = index;
            ShowSelected(true);
        }

        /// <summary>
        /// After moving the cursor, a click is replayed as PickUp. Locally it is sent as the
        /// current player's controller type, so the turn check in HandleInputOnLocal accepts it.
        /// </summary>
        public void MouseClick(int index)
        {
            if (selectedInput)
            {
                return;
            }
            
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.RecordUI)
            {
                return;
            }
            
            ShowSelected(false);
            item_index = index;
            ShowSelected(true);
            
            if (isLocalGame)
            {
                HandleInputOnLocal(controllType_list[player_index], InputController.KeyType.PickUp);    
            }
            else
            {
                HandleInputOnClient(InputController.KeyType.PickUp);
            }
            
        }
        
        #endregion

        #region 初始化文字
        /// <summary>
        /// Runs once; the label order must match item_list, and key_tips_ui_list needs at least two
        /// entries, for confirm and back.
        /// </summary>
        private void InitTextStr()
        {
            if (isInitTextStr)
                return;
            isInitTextStr = true;
            itemName_str_list = new List<DictionaryOfGameLanguageAndString>();
            itemName_str_list.Add(UITextCtrl.Instance.record_str);
            itemName_str_list.Add(UITextCtrl.Instance.record_str);
            itemName_str_list.Add(UITextCtrl.Instance.record_str);
            itemName_str_list.Add(UITextCtrl.Instance.record_str);
            itemName_str_list.Add(UITextCtrl.Instance.back_str);

            key_tips_ui_list[0].tips_str = UITextCtrl.Instance.confirm_str;
            key_tips_ui_list[1].tips_str = UITextCtrl.Instance.back_str;
        }

        #endregion

        #region 網路模式

        /// <summary>
        /// Network counterpart of InitRecord, with one chooser, no taken slots and no turn order.
        /// </summary>
        public void InitRecordOnNet(string data)
        {
            Show();

            ddSystem.menuInputCtrl.SetMenuButtom();
            selected_index_list = new List<int>();
            
            isLocalGame = false;
            player_index = 0;
            IsCanInput = true;
            
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.RecordUI;

            Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
            
            selected_index_list = new List<int>();
            record_list = (List<object>)dict["record"];

            ReloadRecordListOnNet();
        }
        
        private void ReloadRecordListOnNet()
        {
            if (InControl.InputManager.Devices.Count > 0)
            {
                foreach (var unit in key_tips_ui_list)
                {
                    unit.ShowInMenu(true);
                }
            }
            else
            {
                foreach (var unit in key_tips_ui_list)
                {
                    unit.ShowInMenu(false);
                }
            }
            
            
            for (int i = 0; i < 4; i++)
            {
                Dictionary<string, object> one_record = record_list[i] as Dictionary<string, object>;
                Dictionary<string, object> genius_obj =
                    one_record["genius"] as Dictionary<string, object>;
                string level = System.Convert.ToString(genius_obj["level"]);
                string round = System.Convert.ToString(one_record["gameRound"]);
                string time = System.Convert.ToString(one_record["time"]);
                string nightRound = "1";
                if (one_record.ContainsKey("nightmareGameRound"))
                {
                    nightRound = System.Convert.ToString(one_record["nightmareGameRound"]);
                }
                bool isFirstTime =  System.Convert.ToBoolean(one_record["isFirstTime"]);

                var recordUnitUI = item_list[i].GetComponent<RecordUnitUI>();
                recordUnitUI.SetRecord(round, level, time, nightRound, isFirstTime);
                
                if (selected_index_list.Contains(i))
                {
                    recordUnitUI.HadBeenSelected();
                }
            }
            
            ShowSelected(false);
            item_index = 0;
            selected_index = -1;
            ShowSelected(true);
        }
        
        /// <summary>
        /// Accepts a single confirmed choice, because IsCanInput is cleared at once and later calls
        /// return early. The record's level and game round are converted to integers for the
        /// GameRecordData set on the Photon player's TagObject.
        /// </summary>
        private void SelectedEndOnNet(bool isConfirm)
        {
            if (!IsCanInput)
            {
                return;
            }
            
            if (!isConfirm)
            {
                return;
            }

            if (selected_index == -1)
            {
                return;
            }
            
            Debug.LogWarning("SelectedEndOnNet " + selected_index);
            
            IsCanInput = false;
            
            GameRecordData dicData = new GameRecordData();
            dicData.user_unique_id = ownerUniqueId;
            dicData.record_index = selected_index;
            
            Dictionary<string, object> one_record = record_list[selected_index] as Dictionary<string, object>;
            Dictionary<string, object> genius_obj =
                one_record["genius"] as Dictionary<string, object>;
            dicData.record_level = System.Convert.ToInt32(genius_obj["level"]);
            dicData.gameRound = System.Convert.ToInt32(one_record["gameRound"]);
            
            PhotonNetwork.player.TagObject = dicData;
            
            StartCoroutine(DelayHideUI());
        }

        /// <summary>
        /// Covers the screen, waits 1.5 seconds, then hides the panel and raises IsSelectedEnd for
        /// code polling for the end of selection.
        /// </summary>
        private IEnumerator DelayHideUI()
        {
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.Null);
            yield return new WaitForSeconds(1.5f);
            Hide();
            IsSelectedEnd = true;
        }
        public bool IsSelectedEnd { get; protected set; }
        #endregion
    }
}
