/*
 * Runs an in-game settings menu whose rows are reached by fixed index: three volume sliders, six
 * toggles, a language picker, a resolution picker and save, exit and delete-record buttons.
 * HandleInput, HandleInputIsPressed and the mouse callbacks move a shared cursor, current_index,
 * and change the widget on its row. Show calls InitTextStr and LoadSetting to copy stored values
 * from GameSettingMgr.singleton into the widgets. Music and sound edits reach the audio manager at
 * once. Save writes every widget back, persists it, and starts a one-second close timer that
 * Update counts down. Exit and Hide put back the music, sound and mic values taken when the menu
 * opened, so unsaved edits are dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
namespace Solvenex
{
    public class GameSettingUI : MonoBehaviour
    {
        /// <summary>
        /// Rows by index, as used throughout: 0 music, 1 sound, 2 mic, 3 open mic, 4 receive voice,
        /// 5 vibration, 6 combo, 7 dialog, 8 vsync, 9 language, 10 resolution, 11 save, 12 exit, 13
        /// delete record. Row 13 is optional, and navigation checks menu_count &gt; 13 before
        /// moving to it. Each row needs a child called name and a TextColorTransition somewhere
        /// below it. Rows 9 and 10 also need L_image and R_image children.
        /// </summary>
        public List<GameObject> menu_list;
        /// <summary>
        /// Row under the cursor. Change it only between ShowSelected(false) and ShowSelected(true),
        /// so the old row loses its highlight and the new one gains it.
        /// </summary>
        private int current_index; 
        /// <summary>
        /// Copied from menu_list in Start. Up wraps from row 0 to menu_count - 1, and Down advances
        /// modulo menu_count.
        /// </summary>
        private int menu_count;
        public Slider music_slider;
        /// <summary>
        /// Each slider label shows its value floored to a whole percentage. The labels are found by
        /// child path in InitTextStr and are null until it runs.
        /// </summary>
        private TextMeshProUGUI music_text;
        public Slider sound_slider;
        private TextMeshProUGUI sound_text;
        public Slider mic_slider;
        private TextMeshProUGUI mic_text;
        /// <summary>
        /// Open mic on implies receive voice on. Both the PickUp branches and the listeners added
        /// in Start keep this rule.
        /// </summary>
        public Toggle openMic_toggle;
        public Toggle receiveVoice_toggle;
        public Toggle shake_toggle;
        public Toggle combo_toggle;
        public Toggle dialog_toggle;
        public Toggle vsync_toggle;

        /// <summary>
        /// One label per language, indexed by GameLanguage value. ShowLanguageText leaves only the
        /// entry at current_language_index active.
        /// </summary>
        private List<TextMeshProUGUI> language_text_list;

        private TextMeshProUGUI resolution_text;

        /// <summary>
        /// Arrow sprites. Index 0 goes on an arrow that has reached the end of its range, and index
        /// 1 on an arrow that can still move.
        /// </summary>
        public List<Sprite> language_sprite;
        /// <summary>
        /// Mic volume snapshot, taken in Show after LoadSetting and refreshed by Save. A value of
        /// -1 means no snapshot yet, and then Hide leaves the stored mic volume as it is.
        /// </summary>
        private float mic_volume_old_value = -1;
        /// <summary>
        /// Localized row labels in row order, built once in InitTextStr with 14 entries.
        /// LoadSetting indexes this list by row, so menu_list may not hold more rows than that.
        /// </summary>
        private List<DictionaryOfGameLanguageAndString> menu_name_list;
        /// <summary>
        /// Resolution names shown on row 10, indexed like resolution_list. It needs an entry for
        /// every index the resolution picker can reach, including the stored one.
        /// </summary>
        public List<string> resolution_name_list;
        /// <summary>
        /// Filled once, on the first LoadSetting, with six entries. Here only its Count is used, as
        /// the upper bound for current_resolution_index.
        /// </summary>
        private List<Resolution> resolution_list;

        /// <summary>
        /// On-screen position applied by Show and ReShow. far_pos parks the panel off screen while
        /// it must stay active for the close timer.
        /// </summary>
        private Vector3 tar_pos = Vector3.zero;
        private Vector3 far_pos = new Vector3(-10000, -10000, 0);

        /// <summary>
        /// Used as a count of languages. Picker indices run from 0 to (int)lastLanguage - 1, so
        /// GameLanguage.None has to be the value just after the last real language.
        /// </summary>
        private GameLanguage lastLanguage = GameLanguage.None;
        private int current_language_index;
        private int current_resolution_index;

        /// <summary>
        /// Slider change per unit of the hold value. With value 1, five calls move a slider one
        /// whole percent (5 × 0.002 = 0.01).
        /// </summary>
        private float slider_speed = 0.002f;

        /// <summary>
        /// Found from the object named system in Start and again in ReShow. The value-change
        /// handlers return early while it is still null.
        /// </summary>
        private DDSystem ddSystem;

        /// <summary>
        /// Sound volume snapshot from Show, refreshed by Save, with the same -1 meaning as
        /// mic_volume_old_value. It is needed because slider edits write GameSettingMgr.sound_value
        /// straight away.
        /// </summary>
        private float old_sound_value = -1;

        /// <summary>
        /// Panel shown during the one-second wait after Save or ReShow. Its text is tips_string
        /// looked up in the current language.
        /// </summary>
        public GameObject tips_obj;
        private DictionaryOfGameLanguageAndString tips_string;

        public SameKeyTips delete_tips_obj;
        /// <summary>
        /// While true, HandleInput passes every key to delete_tips_obj and ignores it otherwise.
        /// DeleteRecord sets it and ChoiceEnd clears it.
        /// </summary>
        private bool isDeleteTipsInput;
        // Start is called before the first frame update
        void Start()
        {
            // Start must run before any input handler, because each one uses ddSystem and the
            // navigation code uses menu_count.
            menu_count = menu_list.Count;

            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            // These listeners fire on any change to the two toggles, including pointer clicks and
            // the isOn assignments in LoadSetting, so the mic rule holds whatever path set the
            // value.
            openMic_toggle.onValueChanged.AddListener(OnMicTriggerChange);
            receiveVoice_toggle.onValueChanged.AddListener(OnReceiveVoiceTriggerChange);
        }

        /// <summary>
        /// Handles a held Left or Right on the three slider rows. The step is slider_speed * value.
        /// Each branch floors the value to a percentage before and after the step, and plays the
        /// tick only when that whole number changed. Example: music at 0.501 stepped down by 0.002
        /// gives 50 then 49, so one tick plays; from 0.505 to 0.503 both readings are 50 and
        /// nothing plays. Other rows and other keys do nothing here.
        /// </summary>
        public void HandleInputIsPressed(InputController.KeyType input,float value)
        {
            switch (input)
            { 
                case InputController.KeyType.Left:
                    if(current_index == 0) //music
                    {
                        int a = Mathf.FloorToInt(music_slider.value * 100);
                        // Unity's Slider clamps value to its range. At either end b equals a, so
                        // holding the key further plays no tick.
                        music_slider.value -= slider_speed * value;
                        int b = Mathf.FloorToInt(music_slider.value * 100);
                        music_text.text = b.ToString();
                        if(a - b >= 1)
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                        // Music volume is applied at once. Exit restores the stored music value if
                        // the menu closes without Save.
                        ddSystem.audioMgr.SetBgMusicVolume(music_slider.value);
                    }
                    else if(current_index == 1)   //sound
                    {
                        int a = Mathf.FloorToInt(sound_slider.value * 100);
                        sound_slider.value -= slider_speed * value;
                        int b = Mathf.FloorToInt(sound_slider.value * 100);
                        sound_text.text = b.ToString();
                        // The stored sound value moves by the same step as the slider. Hide later
                        // writes old_sound_value back over it.
                        GameSettingMgr.singleton.sound_value -= slider_speed * value;
                        if (a - b >=1)
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                        ddSystem.audioMgr.SetSoundEffectVolume(sound_slider.value);
                    }
                    else if(current_index == 2)
                    {
                        int a = Mathf.FloorToInt(mic_slider.value * 100);
                        mic_slider.value -= slider_speed * value;
                        int b = Mathf.FloorToInt(mic_slider.value * 100);
                        mic_text.text = b.ToString();
                        // The mic row changes only the stored volume and its label; no audio call
                        // is made for it.
                        GameSettingMgr.singleton.mic_volume -= slider_speed * value;
                        if (a - b >= 1)
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    }
                    break;
                case InputController.KeyType.Right:
                    if (current_index == 0) //music
                    {
                        int a = Mathf.FloorToInt(music_slider.value * 100);
                        music_slider.value += slider_speed * value;
                        int b = Mathf.FloorToInt(music_slider.value * 100);
                        music_text.text = b.ToString();
                        // Mirror of the Left case: the percentage has to rise by at least one for
                        // the tick to play.
                        if (b - a >= 1)
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                        ddSystem.audioMgr.SetBgMusicVolume(music_slider.value);
                    }
                    else if (current_index == 1)   //sound
                    {
                        int a = Mathf.FloorToInt(sound_slider.value * 100);
                        sound_slider.value += slider_speed * value;
                        int b = Mathf.FloorToInt(sound_slider.value * 100);
                        sound_text.text = b.ToString();
                        // Stored sound value follows the slider here too, and Hide restores the
                        // snapshot from Show or Save.
                        GameSettingMgr.singleton.sound_value += slider_speed * value;
                        if (b - a >= 1)
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                        ddSystem.audioMgr.SetSoundEffectVolume(sound_slider.value);
                    }
                    else if(current_index == 2)
                    {
                        int a = Mathf.FloorToInt(mic_slider.value * 100);
                        mic_slider.value += slider_speed * value;
                        int b = Mathf.FloorToInt(mic_slider.value * 100);
                        mic_text.text = b.ToString();
                        GameSettingMgr.singleton.mic_volume += slider_speed * value;
                        if (b - a >= 1)
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    }
                    break;
            }
        }
        /// <summary>
        /// Handle Input
        /// </summary>
        public void HandleInput(InputController.KeyType input)
        {
            // A pending delete confirmation takes all keys. The menu does not react until
            // ChoiceEnd clears the flag.
            if (isDeleteTipsInput)
            {
                delete_tips_obj.HandleInput(input);
                return;
            }
            switch (input)
            {
                // Up wraps from row 0 to the last row, which is 13 when delete record exists and
                // 12 otherwise. From any button row (11–13) it jumps to resolution at row 10;
                // elsewhere it moves up one row. Example with 14 rows: 0 → 13, 12 → 10, 5 → 4.
                case InputController.KeyType.Up:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    ShowSelected(false);
                    if(current_index == 0)
                    {
                        current_index = menu_count - 1;
                    }
                    else if(current_index >= 11 )
                    {
                        current_index = 10;
                    }
                    else
                        current_index--;
                    ShowSelected(true);
                    break;
                case InputController.KeyType.Down:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    ShowSelected(false);
                    // Down moves only from rows 0–10, so resolution at row 10 goes to save at row
                    // 11. On the button row the key only replays the sound and re-highlights the
                    // same row, because buttons are reached with Left and Right.
                    if(current_index <= 10)
                    {
                        current_index = (current_index + 1) % menu_count;
                    }
                    ShowSelected(true);
                    break;
                case InputController.KeyType.Left:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    // The language steps down only while above 0. Reaching 0 puts the end sprite
                    // on the left arrow. The right arrow always gets the movable sprite, since a
                    // step left leaves room on the right.
                    if(current_index == 9) //language 
                    {
                        if (current_language_index > 0)
                        {
                            current_language_index--;
                            ShowLanguageText();
                            if (current_language_index == 0)
                            {
                                menu_list[current_index].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[0];
                            }
                            menu_list[current_index].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[1];
                        }
                       
                    }
                    else if (current_index == 10)   //resolution
                    {
                        // Same bounds and arrow handling as the language row, but over resolution
                        // indices, with the label taken from resolution_name_list.
                        if (current_resolution_index > 0)
                        {
                            current_resolution_index--;
                            resolution_text.text = resolution_name_list[current_resolution_index];
                            if (current_resolution_index == 0)
                            {
                                menu_list[current_index].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[0];
                            }
                            menu_list[current_index].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[1];
                        }
                        
                    }
                    else if(current_index == 11)  //save button
                    {
                        ShowSelected(false);
                        if(menu_count > 13)
                        {
                            current_index = 13;
                        }
                        else
                            current_index = 12;
                        ShowSelected(true);
                    }
                    else if(current_index == 12) //exit button
                    {
                        ShowSelected(false);
                        current_index = 11;
                        ShowSelected(true);
                    }
                    else if(current_index == 13)    //delete record button
                    {
                        ShowSelected(false);
                        current_index = 12;
                        ShowSelected(true);
                    }
                    break;
                case InputController.KeyType.Right:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    if(current_index == 9) //language
                    {
                        // The upper bound is (int)lastLanguage - 1. Reaching it puts the end
                        // sprite on the right arrow, and the left arrow becomes movable.
                        if (current_language_index <(int)lastLanguage -1)
                        {
                            current_language_index++;
                            ShowLanguageText();
                            if (current_language_index == (int)lastLanguage - 1)
                            {
                                menu_list[current_index].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[0];
                            }
                            menu_list[current_index].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[1];
                        }
                            
                    }
                    else if (current_index == 10)   //resolution
                    {
                        // The upper bound comes from resolution_list.Count. Reaching the last
                        // entry puts the end sprite on the right arrow.
                        if (current_resolution_index < resolution_list.Count - 1)
                        {
                            current_resolution_index++;
                            resolution_text.text = resolution_name_list[current_resolution_index];
                            if (current_resolution_index >= resolution_list.Count - 1)
                            {
                                menu_list[current_index].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[0];
                            }
                            menu_list[current_index].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[1];
                        }
                        
                    }
                    else if (current_index == 11) //save button
                    {
                        ShowSelected(false);
                        current_index = 12;
                        ShowSelected(true);
                    }
                    else if (current_index == 12) //exit button
                    {
                        ShowSelected(false);
                        // With a delete-record row, Right from exit goes to it; otherwise it wraps
                        // back to save.
                        if (menu_count > 13)
                        {
                            current_index = 13;
                        }
                        else
                            current_index = 11;
                        ShowSelected(true);
                    }
                    else if (current_index == 13)    //delete record button
                    {
                        ShowSelected(false);
                        current_index = 11;
                        ShowSelected(true);
                    }
                    break;
                // Confirm acts on the current row. Rows 3–8 flip their toggle, rows 9 and 10 move
                // the cursor to save, and rows 11–13 run save, exit and delete record. The click
                // sound plays first on every row, including rows 0–2 where nothing else happens.
                case InputController.KeyType.PickUp:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString());
                    // Turning open mic on also turns receive voice on, keeping the rule noted at
                    // openMic_toggle.
                    if (current_index == 3) //open mic
                    {
                        openMic_toggle.isOn = !openMic_toggle.isOn;
                        if(openMic_toggle.isOn)
                        {
                            receiveVoice_toggle.isOn = true;
                        }
                            
                    }
                    else if(current_index == 4) //receive voice
                    {
                        // Turning receive voice off also turns open mic off.
                        receiveVoice_toggle.isOn = !receiveVoice_toggle.isOn;

                        if(receiveVoice_toggle.isOn == false)
                        {
                            openMic_toggle.isOn = false;
                        }
                    }
                    else if(current_index == 5) //vibration
                    {
                        shake_toggle.isOn = !shake_toggle.isOn;
                    }
                    else if (current_index == 6)
                    {
                        combo_toggle.isOn = !combo_toggle.isOn;
                    }
                    else if (current_index == 7)
                    {
                        dialog_toggle.isOn = !dialog_toggle.isOn;
                    }
                    else if (current_index == 8)    //Vsync
                    {
                        vsync_toggle.isOn = !vsync_toggle.isOn;
                    }
                    else if (current_index == 9 || current_index == 10) //langugage or resolution
                    {
                        ShowSelected(false);
                        current_index = 11;
                        ShowSelected(true);
                    }
                    else if(current_index == 11) //save button
                    {
                        Save();
                    }
                    else if (current_index == 12)  //exit button
                    {
                        Exit();
                        return;
                    }
                    else if (current_index == 13)
                    {
                        DeleteRecord();
                    }
                    break;
                // Leaves without saving. Exit puts back the stored music and sound volumes.
                case InputController.KeyType.EXIT:
                    Exit();
                    break;
            }
        }

        /// <summary>
        /// Lights or clears the row at current_index through its child TextColorTransition. Callers
        /// clear it before changing the index and light it afterwards, so one row is lit at a time.
        /// </summary>
        private void ShowSelected(bool isShow)
        {
            if (isShow)
            {
                menu_list[current_index].GetComponentInChildren<TextColorTransition>().BeSelected();
            }
            else
            {
                menu_list[current_index].GetComponentInChildren<TextColorTransition>().HideSelected();
            }
        }

        /// <summary>
        /// Reshow the Setting UI
        /// </summary>
        public void ReShow()
        {
            // Runs the same wait-and-close sequence as Save but stores nothing. It shows the panel
            // and the tip, ignores input, makes the controls non-interactive, and lets Update
            // close the panel after one second.
            InitTextStr();
            transform.localPosition = tar_pos;
            gameObject.SetActive(true);
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            tips_obj.SetActive(true);
            tips_obj.GetComponentInChildren<TextMeshProUGUI>().text = tips_string[GameSettingMgr.singleton.language];
            // Input stays ignored until WaitToClose turns it back on.
            ddSystem.inputCtrl.IgnoreInput(true);

            music_slider.interactable = false;
            sound_slider.interactable = false;
            mic_slider.interactable = false;
            openMic_toggle.interactable = false;
            receiveVoice_toggle.interactable = false;
            shake_toggle.interactable = false;
            combo_toggle.interactable = false;
            dialog_toggle.interactable = false;
            vsync_toggle.interactable = false;

            // Starts the one-second countdown that Update checks.
            isWaitToClose = true;
            waitTimer = 0;

        }

        /// <summary>
        /// Save Setting 
        /// </summary>
        private void Save()
        {
            // The tip, input block and disabled controls match ReShow. The panel closes through
            // WaitToClose one second later, and the settings are stored below.
            tips_obj.SetActive(true);
            tips_obj.GetComponentInChildren<TextMeshProUGUI>().text = tips_string[GameSettingMgr.singleton.language];
            ddSystem.inputCtrl.IgnoreInput(true);

            music_slider.interactable = false;
            sound_slider.interactable = false;
            mic_slider.interactable = false;
            openMic_toggle.interactable = false;
            receiveVoice_toggle.interactable = false;
            shake_toggle.interactable = false;
            combo_toggle.interactable = false;
            dialog_toggle.interactable = false;
            vsync_toggle.interactable = false;

            // Applies the chosen resolution by index before the settings are stored.
            ResolutionMgr.Instance.SetResolution(current_resolution_index);
            isWaitToClose = true;
            waitTimer = 0;

            //save the value
            VSync(vsync_toggle.isOn);

            // Widget values become the stored settings; any change not copied here is lost when
            // Hide or Exit runs.
            GameSettingMgr.singleton.bg_music_value = music_slider.value;
            GameSettingMgr.singleton.sound_value = sound_slider.value;
            GameSettingMgr.singleton.mic_volume = mic_slider.value;

            GameSettingMgr.singleton.isOpenMic = openMic_toggle.isOn;
            GameSettingMgr.singleton.isReceiveVoiceChat = receiveVoice_toggle.isOn;
            GameSettingMgr.singleton.isShakeJoystick = shake_toggle.isOn;
            GameSettingMgr.singleton.isUseCombo = combo_toggle.isOn;
            GameSettingMgr.singleton.isShowDialog = dialog_toggle.isOn;
            GameSettingMgr.singleton.isOpenSync = vsync_toggle.isOn;
            // The picker index is cast back to GameLanguage, which relies on picker index i
            // matching enum value i. The same mapping names the children in InitTextStr.
            GameSettingMgr.singleton.language = (GameLanguage)current_language_index;

            // Applies the saved volumes to the audio manager so playback matches what is stored.
            ddSystem.audioMgr.SetSoundEffectVolume(sound_slider.value);
            ddSystem.audioMgr.SetBgMusicVolume(music_slider.value);

            // Stored resolution index, which LoadSetting reads back on the next Show.
            GameSettingMgr.singleton.resolution_index = current_resolution_index;

            GameSettingMgr.singleton.Save();
            // Refresh the snapshots so Hide keeps the saved sound and mic values instead of the old
            // ones.
            old_sound_value = GameSettingMgr.singleton.sound_value;
            // With both snapshots refreshed, the Hide called later by WaitToClose keeps the saved
            // values rather than reverting them.
            mic_volume_old_value = GameSettingMgr.singleton.mic_volume;
           
            // Game data is written after the settings have been saved.
            GameDataPersistance.SaveData();
        }

        /// <summary>
        /// Receives the answer from the delete prompt. It always hides the prompt and gives input
        /// back to the menu. On confirm it also exits the menu, replaces the record data with a
        /// fixed JSON literal and saves it.
        /// </summary>
        private void ChoiceEnd(bool isConform)
        {
            delete_tips_obj.gameObject.SetActive(false);
            isDeleteTipsInput = false;
            if (isConform)
            {
                // Exit runs first, so the menu closes and the stored volumes are reapplied before
                // the record data is replaced.
                Exit();
                //delete data
                GameDataPersistance.SetRecordData("{\"record\":[{\"gameRound\":1,\"isFirstTime\":true,\"isGameRoundUp\":false,\"time\":\"1970/01/01 00:00\",\"unLockEquip\":[],\"unLockProps\":[],\"unLockEntity\":[],\"DifficultyMode\":0,\"isFirstDeath\":true,\"genius\":{\"level\":0, \"soul\":0,\"tree_list\":[{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":false,\"genius_list\":[]}]}}{\"gameRound\":1,\"isFirstTime\":true,\"isGameRoundUp\":false,\"time\":\"1970/01/01 00:00\",\"unLockEquip\":[],\"unLockProps\":[],\"unLockEntity\":[],\"DifficultyMode\":0,\"isFirstDeath\":true,\"genius\":{\"level\":0, \"soul\":0,\"tree_list\":[{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":false,\"genius_list\":[]}]}}{\"gameRound\":1,\"isFirstTime\":true,\"isGameRoundUp\":false,\"time\":\"1970/01/01 00:00\",\"unLockEquip\":[],\"unLockProps\":[],\"unLockEntity\":[],\"DifficultyMode\":0,\"isFirstDeath\":true,\"genius\":{\"level\":0, \"soul\":0,\"tree_list\":[{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":false,\"genius_list\":[]}]}}{\"gameRound\":1,\"isFirstTime\":true,\"isGameRoundUp\":false,\"time\":\"1970/01/01 00:00\",\"unLockEquip\":[],\"unLockProps\":[],\"unLockEntity\":[],\"DifficultyMode\":0,\"isFirstDeath\":true,\"genius\":{\"level\":0, \"soul\":0,\"tree_list\":[{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":false,\"genius_list\":[]}]}}]}");
                GameDataPersistance.SaveData();
            }
        }

        /// <summary>
        /// Opens the confirmation prompt and sets isDeleteTipsInput, so later keys go to the prompt
        /// until ChoiceEnd runs. It plays the error sound rather than the click sound.
        /// </summary>
        private void DeleteRecord()
        {
            //show delete tips
            delete_tips_obj.Show(true);
            isDeleteTipsInput = true;

            ddSystem.audioMgr.playSoundEffect(AudioCategory.error_button.ToString());

            music_slider.interactable = false;
            sound_slider.interactable = false;
            mic_slider.interactable = false;
            openMic_toggle.interactable = false;
            receiveVoice_toggle.interactable = false;
            shake_toggle.interactable = false;
            combo_toggle.interactable = false;
        }

        /// <summary>
        /// A vSyncCount of 1 waits for every display refresh. With 0 the frame rate is capped by
        /// Application.targetFrameRate, set here to 58. Unity ignores targetFrameRate while
        /// vSyncCount is nonzero, so the cap is set only in the off branch.
        /// </summary>
        private void VSync(bool isOpen)
        {
            if(isOpen)
            {
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 58;
            }
        }

        /// <summary>
        /// Exit Setting menu
        /// </summary>
        private void Exit()
        {
            // Music edits were applied live. Restoring the stored value drops them unless Save
            // already copied the slider into it.
            ddSystem.audioMgr.SetBgMusicVolume(GameSettingMgr.singleton.bg_music_value);
            // Hands input back to the parent SettingUI before the panel hides.
            ReturnContrlToParent();
            Hide();
            // After Hide, which puts back the sound value that the slider moved.
            ddSystem.audioMgr.SetSoundEffectVolume(GameSettingMgr.singleton.sound_value);
        }

        private float waitTimer;
        private bool isWaitToClose;
        /// <summary>
        /// Ends the wait started by Save or ReShow: input back on, tip hidden, control returned to
        /// the parent SettingUI, panel hidden.
        /// </summary>
        private void WaitToClose()
        {
            ddSystem.inputCtrl.IgnoreInput(false);
            tips_obj.SetActive(false);
            ReturnContrlToParent();
            Hide();
        }

        // Update is called once per frame
        void Update()
        {
            if(isWaitToClose)
            {
                //deltatime didn't count when animator pause
                waitTimer += RealTime.deltaTime;
                // Closes once more than one second has passed. The flag is cleared first so that
                // Hide takes its deactivate branch instead of moving the panel off screen.
                if (waitTimer > 1)
                {
                    isWaitToClose = false;
                    WaitToClose();
                }
            }
                
        }

        /// <summary>
        /// Show the Setting UI
        /// </summary>
        public void Show()
        {
            // Opens the menu for editing. Labels are set up once, controls made interactive, the
            // cursor reset to row 0 and stored values loaded. The sound snapshot is taken before
            // LoadSetting and the mic snapshot after it, and Hide later restores both.
            InitTextStr();
            transform.localPosition = tar_pos;
            gameObject.SetActive(true);
            music_slider.interactable = true;
            sound_slider.interactable = true;
            mic_slider.interactable = true;
            openMic_toggle.interactable = true;
            receiveVoice_toggle.interactable = true;
            shake_toggle.interactable = true;
            combo_toggle.interactable = true;
            dialog_toggle.interactable = true;
            vsync_toggle.interactable = true;

            old_sound_value = GameSettingMgr.singleton.sound_value;

            // Clears the highlight left on the previously selected row before the cursor returns
            // to row 0.
            ShowSelected(false);
            current_index = 0;
            ShowSelected(true);
            LoadSetting();
            mic_volume_old_value = GameSettingMgr.singleton.mic_volume;
        }

        /// <summary>
        /// load setting data
        /// </summary>
        private void LoadSetting()
        {
            for(int i = 0;i < menu_list.Count;i++)
            {
                // Row labels use the language current at this call. After Save changes the
                // language, labels update only on the next Show.
                menu_list[i].transform.Find("name").GetComponent<TextMeshProUGUI>().text = menu_name_list[i][GameSettingMgr.singleton.language];
            }

            music_slider.value = GameSettingMgr.singleton.bg_music_value;
            sound_slider.value = GameSettingMgr.singleton.sound_value;
            mic_slider.value = GameSettingMgr.singleton.mic_volume;
            // Assigning isOn fires the listeners from Start. Example: stored open mic on and
            // receive voice off. The first assignment turns receive voice on, the second turns it
            // back off, and its listener then turns open mic off, so both end up off.
            openMic_toggle.isOn = GameSettingMgr.singleton.isOpenMic;
            receiveVoice_toggle.isOn = GameSettingMgr.singleton.isReceiveVoiceChat;
            shake_toggle.isOn = GameSettingMgr.singleton.isShakeJoystick;
            combo_toggle.isOn = GameSettingMgr.singleton.isUseCombo;
            dialog_toggle.isOn = GameSettingMgr.singleton.isShowDialog;
            vsync_toggle.isOn = GameSettingMgr.singleton.isOpenSync;

            // The picker index is taken straight from the stored enum value.
            current_language_index = (int)GameSettingMgr.singleton.language;
            ShowLanguageText();

            // Arrow sprites for the language row: the end sprite on the right arrow at the last
            // language, on the left arrow at index 0, and on neither in between. The last-language
            // test runs first, so with only one language the right arrow gets the end sprite and
            // the left one does not.
            if (current_language_index == (int)lastLanguage - 1)
            {
                menu_list[9].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[0];
                menu_list[9].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[1];
            }
            else if (current_language_index == 0)
            {
                menu_list[9].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[1];
                menu_list[9].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[0];
            }
            else
            {
                menu_list[9].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[1];
                menu_list[9].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[1];
            }
            music_text.text = Mathf.FloorToInt(music_slider.value * 100).ToString();
            sound_text.text = Mathf.FloorToInt(sound_slider.value * 100).ToString();
            mic_text.text = Mathf.FloorToInt(mic_slider.value * 100).ToString();

            #region resolution
            // Built on the first LoadSetting only; later opens reuse the same list.
            if (resolution_list == null)
            {
                resolution_list = new List<Resolution>();
                Resolution tmp = new Resolution();
                tmp.width = 1920;
                tmp.height = 1080;
                tmp.refreshRate = 60;
                resolution_list.Add(tmp);

                tmp = new Resolution();
                tmp.width = 1920;
                tmp.height = 1080;
                tmp.refreshRate = 60;
                resolution_list.Add(tmp);

                tmp = new Resolution();
                tmp.width = 1600;
                tmp.height = 900;
                tmp.refreshRate = 60;
                resolution_list.Add(tmp);

                tmp = new Resolution();
                tmp.width = 1280;
                tmp.height = 720;
                tmp.refreshRate = 60;
                resolution_list.Add(tmp);

                tmp = new Resolution();
                tmp.width = 960;
                tmp.height = 540;
                tmp.refreshRate = 60;
                resolution_list.Add(tmp);

                tmp = new Resolution();
                tmp.width = 640;
                tmp.height = 360;
                tmp.refreshRate = 60;
                resolution_list.Add(tmp);
            }

            // The stored index is used unchanged. It must be below resolution_list.Count for the
            // arrows and below resolution_name_list.Count for the label lookup.
            current_resolution_index = GameSettingMgr.singleton.resolution_index;
            if (current_resolution_index == resolution_list.Count - 1)
            {
                menu_list[10].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[0];
                menu_list[10].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[1];
            }
            else if (current_resolution_index == 0)
            {
                menu_list[10].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[1];
                menu_list[10].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[0];
            }
            else
            {
                menu_list[10].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[1];
                menu_list[10].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[1];
            }

            resolution_text.text = resolution_name_list[current_resolution_index];
            resolution_text.fontStyle = FontStyles.Normal;
            #endregion
        }

        /// <summary>
        /// Hide the setting UI
        /// </summary>
        public void Hide()
        {
            // Restores the sound value captured by Show or refreshed by Save, dropping live edits
            // made since then.
            if (old_sound_value != -1)
            {
                GameSettingMgr.singleton.sound_value = old_sound_value;
            }

            // The mic snapshot is taken in Show and refreshed by Save, so this restores the value
            // last opened or saved with.
            if (mic_volume_old_value != -1)
            {
                //reset mic volume;
                GameSettingMgr.singleton.mic_volume = mic_volume_old_value;
            }

            // While the close timer runs, the object must stay active or Update would stop and the
            // timer would never finish, so it is only moved off screen.
            if (isWaitToClose)
            {
                transform.localPosition = far_pos;
            }
            else
                gameObject.SetActive(false);
        }

        /// <summary>
        /// Return control to parent
        /// </summary>
        private void ReturnContrlToParent()
        {
            // Clears the parent's isOtherCtrl flag. This object's parent must have a SettingUI
            // component.
            transform.parent.GetComponent<SettingUI>().isOtherCtrl = false;
        }

        /// <summary>
        /// Hover moves the cursor to the given row and is ignored unless the input layer is
        /// Setting. The index is used without a range check.
        /// </summary>
        public void MouseOver(int index)
        {
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.Setting)
                return;
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
            ShowSelected(false);
            current_index = index;
            ShowSelected(true);
        }

        /// <summary>
        /// Only the button rows act on a click. The other rows are changed through their own
        /// widgets or through the arrow handlers.
        /// </summary>
        public void MouseClick()
        {
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.Setting)
                return;
            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString());
            if (current_index == 11)
            {
                Save();
            }
            else if (current_index == 12)
            {
                // Unlike the keyboard path, there is no return here, and nothing else runs after
                // Exit in this method.
                Exit();
            }
            else if (current_index == 13)
            {
                DeleteRecord();
            }
        }

        /// <summary>
        /// Pointer version of Right on rows 9 and 10, with the same bounds and arrow-sprite updates
        /// as HandleInput.
        /// </summary>
        public void NextItemClick()
        {
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.Setting)
                return;
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
            if (current_index == 9) //language
            {
                if (current_language_index < (int)lastLanguage - 1)
                {
                    current_language_index++;
                    ShowLanguageText();
                    if (current_language_index == (int)lastLanguage - 1)
                    {
                        menu_list[current_index].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[0];
                    }
                    menu_list[current_index].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[1];
                }

            }
            else if (current_index == 10)   //resolution
            {
                if (current_resolution_index < resolution_list.Count - 1)
                {
                    current_resolution_index++;
                    resolution_text.text = resolution_name_list[current_resolution_index];
                    if (current_resolution_index >= resolution_list.Count - 1)
                    {
                        menu_list[current_index].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[0];
                    }
                    menu_list[current_index].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[1];
                }
            }
        }

        /// <summary>
        /// Shows only the label at current_language_index. If the index is outside the list, every
        /// label is hidden.
        /// </summary>
        private void ShowLanguageText()
        {
            for (int i = 0; i < language_text_list.Count; i++)
            {
                if (i == current_language_index)
                {
                    language_text_list[i].gameObject.SetActive(true);
                }
                else
                    language_text_list[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Pointer version of Left on rows 9 and 10, with the same lower bound of 0 and the same
        /// sprite changes.
        /// </summary>
        public void PreItemClick()
        {
            if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.Setting)
                return;
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
            if (current_index == 9) //language 
            {
                if (current_language_index > 0)
                {
                    current_language_index--;
                    ShowLanguageText();
                    if (current_language_index == 0)
                    {
                        menu_list[current_index].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[0];
                    }
                    menu_list[current_index].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[1];
                }

            }
            else if (current_index == 10)   //resolution
            {
                if (current_resolution_index > 0)
                {
                    current_resolution_index--;
                    resolution_text.text = resolution_name_list[current_resolution_index];
                    if (current_resolution_index == 0)
                    {
                        menu_list[current_index].transform.Find("L_image").GetComponent<Image>().sprite = language_sprite[0];
                    }
                    menu_list[current_index].transform.Find("R_image").GetComponent<Image>().sprite = language_sprite[1];
                }
            }
        }

        public void OnBgmValueChange()
        {
            // Skips the handler while ddSystem is null, which is the case before Start has run.
            if (ddSystem == null)
            {
                return;
            }
            // Updates the percent label and the music volume; the stored music value changes only
            // in Save.
            music_text.text = Mathf.FloorToInt(music_slider.value * 100).ToString();
            ddSystem.audioMgr.SetBgMusicVolume(music_slider.value);
        }

        public void OnSoundValueChange()
        {
            if(ddSystem == null)
            {
                return;
            }
            sound_text.text = Mathf.FloorToInt(sound_slider.value * 100).ToString();
            ddSystem.audioMgr.SetSoundEffectVolume(sound_slider.value);
            // Unlike music, this writes GameSettingMgr.sound_value at once, which is what Hide
            // undoes with old_sound_value.
            GameSettingMgr.singleton.sound_value = sound_slider.value;
        }

        public void OnMicValueChange()
        {
            if (ddSystem == null)
                return;
            mic_text.text = Mathf.FloorToInt(mic_slider.value * 100).ToString();
            // Stores the mic volume at once; Hide puts back mic_volume_old_value unless Save
            // refreshed it.
            GameSettingMgr.singleton.mic_volume = mic_slider.value;
        }

        #region trigger event
        /// <summary>
        /// Runs on every open mic change. Turning it on turns receive voice on, and turning it off
        /// changes nothing else.
        /// </summary>
        private void OnMicTriggerChange(bool isOn)
        {
            if (isOn)
            {
                receiveVoice_toggle.isOn = true;
            }
        }

        /// <summary>
        /// Turning receive voice off turns open mic off. Each listener forces the other toggle in
        /// one direction only, so the pair settles after one extra callback and cannot loop.
        /// </summary>
        private void OnReceiveVoiceTriggerChange(bool isOn)
        {
            if (isOn == false)
            {
                openMic_toggle.isOn = false;
            }
        }
        #endregion

        private bool isInitTextStr;
        /// <summary>
        /// Looks up child text components by path and fills the localized tables once; later calls
        /// return at once. Show and ReShow call it first, so LoadSetting and ShowLanguageText can
        /// rely on these fields.
        /// </summary>
        private void InitTextStr()
        {
            if (isInitTextStr == true)
                return;

            music_text = transform.Find("Music/Text").GetComponent<TextMeshProUGUI>();
            sound_text = transform.Find("Sound/Text").GetComponent<TextMeshProUGUI>();
            mic_text = transform.Find("Mic/Text").GetComponent<TextMeshProUGUI>();
            language_text_list = new List<TextMeshProUGUI>();
            // Child names are built from the enum member name: value i looks for
            // Language/language_text_ followed by that member's name. One child is needed for
            // every value below lastLanguage.
            for (int i = 0; i < (int)lastLanguage; i++)
            {
                TextMeshProUGUI text = transform.Find("Language/language_text_" + ((GameLanguage)i)).GetComponent<TextMeshProUGUI>();
                language_text_list.Add(text);
            }
            resolution_text = transform.Find("Resolution/resolution_text").GetComponent<TextMeshProUGUI>();

            isInitTextStr = true;

            if(menu_name_list == null)
            {
                // The order must match the row indices listed at menu_list, because LoadSetting
                // labels row i with entry i.
                menu_name_list = new List<DictionaryOfGameLanguageAndString>();
                menu_name_list.Add(UITextCtrl.Instance.music_str);
                menu_name_list.Add(UITextCtrl.Instance.sound_effect_str);
                menu_name_list.Add(UITextCtrl.Instance.mic_str);
                menu_name_list.Add(UITextCtrl.Instance.openMic_str);
                menu_name_list.Add(UITextCtrl.Instance.receive_voice_str);
                menu_name_list.Add(UITextCtrl.Instance.vibration);
                menu_name_list.Add(UITextCtrl.Instance.press_auto_combo_str);
                menu_name_list.Add(UITextCtrl.Instance.show_dialog_str);
                menu_name_list.Add(UITextCtrl.Instance.vsync_str);
                menu_name_list.Add(UITextCtrl.Instance.language);
                menu_name_list.Add(UITextCtrl.Instance.resolution_str);
                menu_name_list.Add(UITextCtrl.Instance.save_str);
                menu_name_list.Add(UITextCtrl.Instance.exit_str);
                menu_name_list.Add(UITextCtrl.Instance.delete_all_record_str);
            }

            //change language 
            language_text_list[0].text = UITextCtrl.Instance.english_str[GameLanguage.English];
            // Each language label shows that language's name from UITextCtrl. Indices 0 to 8 are
            // written directly, so language_text_list needs at least nine entries.
            language_text_list[1].text = UITextCtrl.Instance.simplified_chinese_str[GameLanguage.SimplifiedChinese];
            language_text_list[2].text = UITextCtrl.Instance.spanish_str[GameLanguage.Spanish];
            language_text_list[3].text = UITextCtrl.Instance.russian_str[GameLanguage.Russian];
            language_text_list[4].text = UITextCtrl.Instance.japanese_str[GameLanguage.Japanese];
            language_text_list[5].text = UITextCtrl.Instance.german_str[GameLanguage.German];
            language_text_list[6].text = UITextCtrl.Instance.traditional_chinese_str[GameLanguage.Traditional_Chinese];
            language_text_list[7].text = UITextCtrl.Instance.italian_str[GameLanguage.Italian];
            language_text_list[8].text = UITextCtrl.Instance.french_str[GameLanguage.French];

            if (tips_string == null)
            {
                // The tip text table is fetched once; ReShow and Save look up the current language
                // each time the tip is shown.
                tips_string = UITextCtrl.Instance.wait_to_close_str;
            }

            if(delete_tips_obj != null)
            {
                // The delete prompt text is a single string in whatever language is current when
                // this first runs.
                delete_tips_obj.tips_string = UITextCtrl.Instance.delete_confirm_str[GameSettingMgr.singleton.language];
            }
            
        }
    }

}
