/*
 * Runs the local co-op lobby, where each input device joins a player slot and the players then
 * start a match or go back. Input reaches HandleInput through onNotify once Show has registered
 * with InputListeningSub, and onNotify accepts at most one press per two frames. A device is
 * identified by its position in InControl's device list, or by 8 for a null device.
 * controller_index_list maps each slot to that number, or to -1 when the slot is empty. Joining,
 * leaving and face changes update the slots, the seeds in GameSettingMgr and the shown players,
 * and StartGame turns the filled slots into GameSettingMgr's player count and controller types.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class LocalCoopUI : MonoBehaviour, Observer
    {
        private int menu_count;
        public List<GameObject> menu_list;
        public List<UI_ShowJoinedPlayer> player_list;
        /// <summary>
        /// Cursor over menu_list. ConfirmMenu treats 0 as Start and 1 as Back.
        /// </summary>
        private int current_index = 0;
        /// <summary>
        /// Set only by CheckedIsCanStart and read by StartGame.
        /// </summary>
        private bool isCanStart = false;
        /// <summary>
        /// One entry per player slot, holding the joined device's number or -1 when the slot is
        /// empty. Show creates this list, so input that arrives before Show has no list to read.
        /// </summary>
        private List<int> controller_index_list;
        /// <summary>
        /// Count of filled slots, kept in step by JoinPlayer and LeftPlayer.
        /// </summary>
        private int cur_player_num = 0;
        private DDSystem ddSystem;
        [System.NonSerialized] public int max_player_num;
        private Vector3 far_pos = new Vector3(-10000, -10000, 0);
        private Vector3 tar_pos = new Vector3(0, 0, 0);
        /// <summary>
        /// Cleared by Hide, BackToMenu and StartGame and set again by Show. It blocks HandleInput
        /// and the mouse handlers.
        /// </summary>
        private bool isCanInput = true;
        /// <summary>
        /// Two-frame gate used by onNotify.
        /// </summary>
        private bool isListenerInput = true;

        void Start()
        {
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            // SetMenuButtom runs only at the end of the first frame.
            StartCoroutine(DelaySetButtom());
        }

        IEnumerator DelaySetButtom()
        {
            yield return new WaitForEndOfFrame();
            SetMenuButtom();
        }

        /// <summary>
        /// Replaces GameSettingMgr's type list with eight controller types followed by the keyboard
        /// before the menu input controller's SetMenuButtom is called.
        /// </summary>
        private void SetMenuButtom()
        {
            GameSettingMgr.singleton.type_list.Clear();
            List<ControllerType> controllerTypes = new List<ControllerType>();
            controllerTypes.Add(ControllerType.Controller_1);
            controllerTypes.Add(ControllerType.Controller_2);
            controllerTypes.Add(ControllerType.Controller_3);
            controllerTypes.Add(ControllerType.Controller_4);
            controllerTypes.Add(ControllerType.Controller_5);
            controllerTypes.Add(ControllerType.Controller_6);
            controllerTypes.Add(ControllerType.Controller_7);
            controllerTypes.Add(ControllerType.Controller_8);
            controllerTypes.Add(ControllerType.KeyBoard);
            GameSettingMgr.singleton.type_list = controllerTypes;
            ddSystem.menuInputCtrl.SetMenuButtom();
        }
        
        public void HandleInput(InputController.KeyType input, InControl.InputDevice device)
        {
            if (!this.isCanInput)
            {
                return;
            }
            switch (input)
            {
                case InputController.KeyType.Up:
                    // Once any player has joined, only a joined device may move the cursor. With
                    // no players, every device can.
                    if (cur_player_num != 0 && !IsCanInputMenu(device))
    	            {
    	            	return;
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    if (current_index == 0)
                    {
                        current_index = menu_count - 1;
                    }
                    else
                    {
                        current_index--;
                    }
                    ShowSelected();
                    break;
                case InputController.KeyType.Down:
                    if (cur_player_num != 0 && !IsCanInputMenu(device))
    	            {
    	            	return;
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    current_index = (current_index + 1) % (menu_count);
                    ShowSelected();
                    break;
                case InputController.KeyType.Attack:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString());
                    // Only a device that has no slot yet joins. Attack from a joined device just
                    // plays the click.
                    if (!IsCanInputMenu(device))
                    {
                        JoinPlayer(device);
                    }
                    break;
                case InputController.KeyType.PickUp:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString());
                    // With no players, only Back can be confirmed, and from any device. Otherwise
                    // only a joined device confirms, and it can confirm either entry.
                    if (cur_player_num == 0 && current_index == 1)
                    {
                        ConfirmMenu();
                    }else if (IsCanInputMenu(device))
                    {
                        ConfirmMenu();
                    }
                    break;
                // Both keys reroll the face of the pressing device's player, and only joined
                // devices may do so.
                case InputController.KeyType.SP_ATK:
                case InputController.KeyType.TAB:
                    if(!IsCanInputMenu(device)){
                        return;
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    ChangeFace(device);
                    break;
                // EXIT makes the pressing device's player leave. If that player was the last one,
                // this returns to the menu.
                case InputController.KeyType.EXIT:
                    if(!IsCanInputMenu(device)){
                    	return;
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString());
                    LeftPlayer(device);
                    break;
            }
        }

        private void StartGame()
        {
            if (isCanStart)
            {
                // Locks input so that presses during the scene change are ignored.
                this.isCanInput = false;
                GameSettingMgr.singleton.player_num = cur_player_num;
                GameSettingMgr.singleton.type_list = new List<ControllerType>();
                // A lone player switches the game type to single player, while other counts keep
                // the type already set.
                if (GameSettingMgr.singleton.player_num == 1)
                {
                    GameSettingMgr.singleton.gameType = GameType.SingelPlayer;
                }

                if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
                {
                    
                }
                else
                {
                    // Slots are read in order and empty ones are skipped. With several players,
                    // the device number itself is cast to ControllerType. A lone player always
                    // gets Controller_1, so a player alone on device number 8 still maps to
                    // Controller_1.
                    for (int i = 0; i < controller_index_list.Count; i++)
                    {
                        int key_index = controller_index_list[i];
                        if (key_index == -1)
                        {
                            continue;
                        }
                        if (cur_player_num > 1)
                        {
                            GameSettingMgr.singleton.type_list.Add((ControllerType)key_index);
                        }
                        else
                        {
                            GameSettingMgr.singleton.type_list.Add(ControllerType.Controller_1);
                        }
                    }
                    // The scene-change overlay is moved to the origin before it covers the screen.
                    // PVE loads local data, and any other mode starts PVP.
                    UIMgr.Instance.sceneChange.transform.localPosition = new Vector3(0, 0, 0);
                    if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
                    {
                        UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.LoadDataOnLocal);
                    }
                    else
                    {
                        UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.StartPVPMode);
                    }
                }
            }
        }

        IEnumerator DelayDestroySystem()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            UnityEngine.Object.Destroy(ddSystem.gameObject);
        }

        private void ShowSelected()
        {
            // Only the entry at current_index is highlighted.
            for (int i = 0; i < menu_count; i++)
            {
                if (i == current_index)
                {
                    menu_list[i].gameObject.SetActive(true);
                }
                else
                {
                    menu_list[i].gameObject.SetActive(false);
                }
            }
        }

        private void ConfirmMenu()
        {
            // Positions other than 0 and 1 do nothing.
            if (current_index == 0)
            {
                StartGame();
            }
            else if (current_index == 1)
            {
                BackToMenu();
            }
        }

        /// <summary>
        /// The panel hides at once, the start UI appears after one end-of-frame wait, and the
        /// MainMenu input layer returns two waits later. Hide only moves the panel off-screen and
        /// does not deactivate it, so the coroutine keeps running.
        /// </summary>
        private void BackToMenu()
        {
            this.isCanInput = false;
            Debug.LogWarning("BackToMenu");
            StartCoroutine(DelaySetInput());
            Hide();
        }

        private IEnumerator DelaySetInput()
        {
            yield return new WaitForEndOfFrame();
            UIMgr.Instance.starGameUI.Show();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.MainMenu;
        }

        /// <summary>
        /// PVE can always start, even with no players, because HandleInput and OnClickMenu already
        /// let only Back through when nobody has joined. Other modes need at least two players and
        /// grey the Start text otherwise.
        /// </summary>
        private void CheckedIsCanStart()
        {
            if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
                menu_list[0].GetComponentInParent<TextMeshProUGUI>().color = Color.white;
                isCanStart = true;
            }
            else
            {
                if (cur_player_num >= 2)
                {
                    menu_list[0].GetComponentInParent<TextMeshProUGUI>().color = Color.white;
                    isCanStart = true;
                }
                else
                {
                    isCanStart = false;
                    menu_list[0].GetComponentInParent<TextMeshProUGUI>().color = new Color(0.37f, 0.37f, 0.37f, 1);
                }
            }
        }

        /// <summary>
        /// The device's number is its position in InputManager.Devices, so the third device is 2,
        /// and a null device is 8. A device not in the list gets the list's length. Returns whether
        /// any slot holds that number.
        /// </summary>
        private bool IsCanInputMenu(InControl.InputDevice device)
        {
            int key_index = 0;
            if (device == null)
            {
                key_index = 8;
            }
            else
            {
                foreach (var deviceController in InControl.InputManager.Devices)
                {
                    if (deviceController == device)
                    {
                        break;
                    }
                    key_index += 1;
                }
            }
            return controller_index_list.Contains(key_index);
        }

        /// <summary>
        /// Numbers the device the same way as IsCanInputMenu and rumbles a found device at 0.3. It
        /// then fills the first empty slot and shows that slot's player with its stored seed.
        /// isController is true only for a device found in the list, and when every slot is full
        /// nothing changes.
        /// </summary>
        private void JoinPlayer(InControl.InputDevice device)
        {
            int key_index = 0;
            bool isController = false;
            if (device == null)
            {
                key_index = 8;
                isController = false;
            }
            else
            {
                foreach (var deviceController in InControl.InputManager.Devices)
                {
                    if (deviceController == device)
                    {
                        isController = true;
                        ddSystem.joystickCtrl.SoftShakeJoystick(device, 0.3f);
                        break;
                    }
                    key_index += 1;
                }
            }
            for (int i = 0; i < controller_index_list.Count; i++)
            {
                if (controller_index_list[i] == key_index)
                {
                    player_list[i].HidePlayer();
                    controller_index_list[i] = -1;
                    cur_player_num--;
                }
                else if(controller_index_list[i] == -1)
                {
                    controller_index_list[i] = key_index;
                    cur_player_num++;
                    player_list[i].ShowPlayer(GameSettingMgr.singleton.player_seed_list[i], isController);
                    break;
                }
            }
            CheckedIsCanStart();
        }

        /// <summary>
        /// Draws a new seed for the first slot that holds the device, stores it in GameSettingMgr
        /// and redraws that player's face.
        /// </summary>
        private void ChangeFace(InControl.InputDevice device)
        {
            int key_index = 0;
            if (device == null)
            {
                key_index = 8;
            }
            else
            {
                foreach (var deviceController in InControl.InputManager.Devices)
                {
                    if (deviceController == device)
                    {
                        break;
                    }
                    key_index += 1;
                }
            }
            for (int i = 0; i < controller_index_list.Count; i++)
            {
                if (controller_index_list[i] == key_index)
                {
                    int seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
                    GameSettingMgr.singleton.player_seed_list[i] = seed;
                    player_list[i].ChangeFace(seed);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the device's player, then packs the remaining players toward slot 0 so that the
        /// filled slots stay contiguous.
        /// </summary>
        private void LeftPlayer(InControl.InputDevice device)
        {
            int key_index = 0;
            if (device == null)
            {
                key_index = 8;
            }
            else
            {
                foreach (var deviceController in InControl.InputManager.Devices)
                {
                    if (deviceController == device)
                    {
                        break;
                    }
                    key_index += 1;
                }
            }
            for (int i = 0; i < controller_index_list.Count; i++)
            {
                if (controller_index_list[i] == key_index)
                {
                    player_list[i].HidePlayer();
                    controller_index_list[i] = -1;
                    cur_player_num--;
                }
            }

            // Works from snapshots. Each filled slot moves to the next low position with its seed,
            // and the slot it leaves gets a fresh random seed. Slots [-1, 2, 8, -1] become [2, 8,
            // -1, -1], with seeds [old1, old2, new, old3]. When a player is already in place, the
            // writes cancel out and that slot is just redrawn.
            int left_index = 0;
            List<int> cache_controller_index_list = new List<int>(controller_index_list);
            List<int> cache_player_seed_list = new List<int>(GameSettingMgr.singleton.player_seed_list);
            for (int i = 0; i < cache_controller_index_list.Count; i++)
            {
                if (cache_controller_index_list[i] != -1)
                {
                    controller_index_list[i] = -1;
                    controller_index_list[left_index] = cache_controller_index_list[i];
                    player_list[i].HidePlayer();
                    // Moved players are always shown with isController true. The seed read here is
                    // still the old one, because it is replaced only on the next line.
                    player_list[left_index].ShowPlayer(GameSettingMgr.singleton.player_seed_list[i], true);
                    GameSettingMgr.singleton.player_seed_list[i] = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
                    GameSettingMgr.singleton.player_seed_list[left_index] = cache_player_seed_list[i];
                    left_index++;
                }
            }
            CheckedIsCanStart();
            // Leaving with no players left returns to the menu.
            if (cur_player_num <= 0)
            {
                BackToMenu();
            }
        }

        public void OnOverMenu(int index)
        {
            if (!this.isCanInput)
            {
                return;
            }

            current_index = index;
            ShowSelected();
        }
        
        /// <summary>
        /// A click acts like PickUp: with no players only Back (index 1) is confirmed, and
        /// otherwise the clicked entry is.
        /// </summary>
        public void OnClickMenu(int index)
        {
            if (!this.isCanInput)
            {
                return;
            }
            current_index = index;
            ShowSelected();

            if (cur_player_num > 0)
            {
                ConfirmMenu();
            }
            else
            {
                if (current_index == 1)
                {
                    ConfirmMenu();
                }
            }
        }
        
        public void Show(int max_player)
        {
            // The argument is overwritten, so max_player_num is always 4 and the four-position
            // layout at x -690, -230, 230 and 690 is used.
            max_player = 4;
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            max_player_num = max_player;
            this.isCanInput = true;
            this.menu_count = menu_list.Count;
            current_index = 0;
            gameObject.transform.gameObject.SetActive(true);
            ShowSelected();
            transform.localPosition = tar_pos;
            controller_index_list = new List<int>();
            List<Vector3> v3_list = new List<Vector3>();
            if (max_player_num == 2)
            {
                v3_list.Add(new Vector3(-230, 70, 0));
                v3_list.Add(new Vector3(230, 70, 0));
            }
            else if(max_player_num == 3)
            {
            }
            else if(max_player_num == 4)
            {
                v3_list.Add(new Vector3(-690, 70, 0));
                v3_list.Add(new Vector3(-230, 70, 0));
                v3_list.Add(new Vector3(230, 70, 0));
                v3_list.Add(new Vector3(690, 70, 0));
            }

            // player_list needs at least max_player_num entries, and the extra entries are hidden
            // below.
            for (int i = 0; i < max_player_num; i++)
            {
                player_list[i].Show(v3_list[i]);
            }

            cur_player_num = 0;
            for (int i = 0; i < player_list.Count; i++)
            {
                // Every slot starts empty and cur_player_num is reset, so each Show begins a fresh
                // lobby.
                player_list[i].HidePlayer();
                if (i >= max_player_num)
                {
                    player_list[i].Hide();
                }
            }
            
            // One -1 per slot: two for a two-player lobby and four otherwise.
            if (max_player_num == 2)
            {
                controller_index_list.Add(-1);
                controller_index_list.Add(-1);
            }
            else
            {
                controller_index_list.Add(-1);
                controller_index_list.Add(-1);
                controller_index_list.Add(-1);
                controller_index_list.Add(-1);
            }
            InitTextStr();
            CheckedIsCanStart();
            // The Listener layer and the observer registration are what route button presses to
            // onNotify.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
            InputListeningSub.GetInstance().addObserver(this);
        }

        /// <summary>
        /// Moves the panel off-screen and unsubscribes, but leaves the object active.
        /// </summary>
        public void Hide()
        {
            this.isCanInput = false;
            transform.localPosition = far_pos;
            ClearSelfFromSub();
        }

        private void InitTextStr()
        {
            menu_list[0].GetComponentInParent<TextMeshProUGUI>().text = UITextCtrl.Instance.start_str[GameSettingMgr.singleton.language];
            menu_list[1].GetComponentInParent<TextMeshProUGUI>().text = UITextCtrl.Instance.back_str[GameSettingMgr.singleton.language];
        }

        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.ButtomWasPressed:
                    // After one press is handled, further presses are dropped until two
                    // end-of-frame waits pass, so a single press is acted on once.
                    if (isListenerInput)
                    {
                        InputListeningData inputListeningData = (InputListeningData) obEvent.obj;
                        HandleInput(inputListeningData.input_key, inputListeningData.controller);
                        StartCoroutine(WaitSetToListenerInput());
                    }
                    break;
            }
        }

        private IEnumerator WaitSetToListenerInput()
        {
            isListenerInput = false;
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            isListenerInput = true;
        }

        /// <summary>
        /// Unsubscribing here stops InputListeningSub from notifying a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            InputListeningSub.GetInstance().removeObserver(this);
        }
    }
}
