/*
 * Turns InControl action state into hero and menu input once per frame. Each entry of input_map
 * names a controller type and is paired by position with a PlayerActions set. SetInputDevice or
 * SetMenuButtomSetting creates that set, and LoadButtomSetting binds it from the DDSystem key
 * tables. Update walks the pairs, gives each pad slot a device, finds the matching hero and then
 * dispatches by inputLayer to the hero or to one UI panel. IgnoreInput switches inputLayer to
 * IGNORE and back, and OnDeviceAttach gives a reconnected pad back to its slot by joystick index.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using InControl;
using DG.Tweening;

namespace Solvenex
{
    public class InputController : MonoBehaviour
    {
        /// <summary>
        /// NORMAL and LOCAL_INPUT have the same value as GAME, so Update's GAME case handles all
        /// three. IGNORE has no case in Update, so while it is set no input is dispatched at all.
        /// </summary>
        public enum InputLayer
        {
            GAME,
            PauseMenu,
            MainMenu,
            OverMenu,
            Setting,
            Listener,
            RecordUI,
            GeniusUI,
            ManualUI,
            IGNORE,
            NORMAL = GAME,
            LOCAL_INPUT = GAME
        }

        /// <summary>
        /// Up through Dialog_0 (0 to 30) follow the action order of PlayerActions, so Update turns
        /// an action offset into a key by casting it. NULL equals 31, the number of actions in each
        /// half of the set.
        /// </summary>
        public enum KeyType
        {
            Up = 0,
            Down,
            Left,
            Right,
            Attack,
            SP_ATK,
            Jump,
            Skill,
            UseItem,
            DiscardItem,
            NextItem,
            PreItem,
            PickUp,
            TAB,
            Dialog_show,
            Voice_Chat,
            EXIT,
            DialogUp,
            DialogDown,
            DialogLeft,
            DialogRight,
            Dialog_1,
            Dialog_2,
            Dialog_3,
            Dialog_4,
            Dialog_5,
            Dialog_6,
            Dialog_7,
            Dialog_8,
            Dialog_9,
            Dialog_0,
            NULL,
            // Keys the room menu (UIGameRoom) names; after NULL, so the offsets above stay.
            Width_Normal,
            Width_Black,
            Width_White,
            Width_Tall,
            Music_turn_up,
            Music_turn_down,
            Sound_effect_turn_up,
            Sound_effect_turn_down,
            Music_turn_off,
            BGSelect_up,
            BGSelect_down
        }

        /// <summary>
        /// Starts as IGNORE, so Update dispatches nothing until a caller sets a layer or
        /// IgnoreInput(false) restores one.
        /// </summary>
        [NonSerialized]
        public InputLayer inputLayer = InputLayer.IGNORE;

        private DDSystem ddSystem;
        /// <summary>
        /// A single flag shared by every slot and kept across frames. The GAME layer sets it while
        /// a held key passes 0.4, and clears it on new presses and when it returns the hero to
        /// idle.
        /// </summary>
        private bool m_isLongDown = false;
        /// <summary>
        /// The layer saved by IgnoreInput(true) and put back by IgnoreInput(false).
        /// </summary>
        private InputLayer old_layer;
        /// <summary>
        /// Parallel to input_map: entry i holds the actions for input_map[i]. ClearBind empties
        /// only input_map, so these sets are kept and reused by position when types are added
        /// again.
        /// </summary>
        List<PlayerActions> playerInputActions_list;

        /// <summary>
        /// Controller types in slot order. With more than one slot, slot i also drives
        /// ddSystem.heros[i].
        /// </summary>
        [NonSerialized]
        public List<ControllerType> input_map;

        /// <summary>
        /// Needs a scene object named "system" with a DDSystem, because SetInputDevice reads its
        /// key mapping. Play starts with one Controller_1 slot that also carries the keyboard
        /// bindings.
        /// </summary>
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            input_map = new List<ControllerType>();
            playerInputActions_list = new List<PlayerActions>();
            m_isLongDown = false;

            SetInputDevice(ControllerType.Controller_1, true);
            // Lets a pad that reconnects get back the PlayerActions whose joystick index it
            // matches.
            InputManager.OnDeviceAttached += OnDeviceAttach;
        }

        /// <summary>
        /// For each slot in order, Update finds the hero, records joystick use, attaches a device
        /// and then dispatches by inputLayer. Many branches return from Update itself on a press,
        /// not just from the inner loop. That skips the remaining slots for the frame, so those
        /// branches handle at most one press per frame across all players.
        /// </summary>
        void Update()
        {
            for (int i = 0; i < input_map.Count; i++)
            {
                Hero player = null;
                if (null != ddSystem)
                {
                    // With a single slot, the local player is used wherever it sits in heros. With
                    // several slots, slot i maps to heros[i], and slots beyond the hero count get
                    // no hero.
                    if (input_map.Count == 1)
                    {
                        if (ddSystem.heros.Count > 0)
                        {
                            player = ddSystem.GetLocalPlayer();
                        }
                    }
                    else if (ddSystem.heros.Count > i)
                    {
                        player = ddSystem.heros[i];
                    }
                }

                ControllerType input_type = input_map[i];
                PlayerActions playerInput = playerInputActions_list[i];

                // A keyboard slot is never given a device; its actions read the keys that
                // LoadButtomSetting bound.
                if (ControllerType.KeyBoard == input_type)
                {
                    if (null != player)
                        player.isUseJoystick = false;
                }
                else
                {
                    if (InputManager.Devices.Count > 0)
                    {
                        // Set as soon as any device exists while a pad slot is processed; nothing
                        // in this class sets it back to false.
                        GameSettingMgr.singleton.isUseJoystick = true;
                        if (null != player)
                            player.isUseJoystick = true;

                        if (playerInput.Device == null) //如果PlayerAction没用InputDevice就先将空的InputDevice丢回去。
                        {
                            // Prefers the device whose JoystickIndex matches the one stored when
                            // the slot was bound, so each slot keeps its own pad. Otherwise it
                            // falls back to the first device, which several slots may then share.
                            foreach (InputDevice device in InputManager.Devices)
                            {
                                if (playerInput.joystick_index != null && playerInput.joystick_index == device.JoystickIndex)
                                {
                                    playerInput.Device = device;
                                    break;
                                }
                            }
                            if (playerInput.Device == null)
                            {
                                playerInput.Device = InputManager.Devices[0];
                            }
                        }
                    }
                    else if (null != player)
                    {
                        player.isUseJoystick = false;
                    }
                }

                switch (this.inputLayer)
                {
                    case InputLayer.GAME:
                        // A slot without a hero gets no game input this frame.
                        if (null == player)
                        {
                            break;
                        }
                        // In this mode only the first newly pressed action is sent, as one
                        // HandleInput call, and then Update ends.
                        if (player.other_input)
                        {
                            KeyType key = KeyType.NULL;
                            for (int action_count = 0; action_count < playerInput.action_count; action_count++)
                            {
                                if (playerInput.Actions[playerInput.action_start_index + action_count].WasPressed)
                                {
                                    m_isLongDown = false;
                                    key = (KeyType)action_count;

                                    if (key == KeyType.EXIT)
                                    {
                                        UIMgr.Instance.pauseMenu.PauseGame();
                                    }
                                    else if (action_count < 4)
                                    {
                                        // A direction counts only if it is the strongest of the
                                        // four. For example, Left at 0.5 with Up at 0.6 makes
                                        // GetWasPresseDir return 0, so the Left press is dropped.
                                        int dir = GetWasPresseDir(playerInput, playerInput.action_start_index);
                                        if (dir == action_count)
                                        {
                                            player.HandleInput(key);
                                        }
                                    }
                                    else
                                    {
                                        player.HandleInput(key);
                                    }
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Movement keeps only values of at least 0.4, while dialog directions
                            // (offsets 17 to 20) keep values of at least 0.2. For example, a stick
                            // at 0.3 gives InputDirValue.up 0 but DialogInputDirValue.up 0.3.
                            float jump_value = playerInput.Actions[playerInput.action_start_index].Value;
                            player.InputDirValue.up = jump_value >= 0.4f ? jump_value : 0;

                            jump_value = playerInput.Actions[playerInput.action_start_index + 1].Value;
                            player.InputDirValue.down = jump_value >= 0.4f ? jump_value : 0;

                            jump_value = playerInput.Actions[playerInput.action_start_index + 2].Value;
                            player.InputDirValue.left = jump_value >= 0.4f ? jump_value : 0;

                            jump_value = playerInput.Actions[playerInput.action_start_index + 3].Value;
                            player.InputDirValue.right = jump_value >= 0.4f ? jump_value : 0;

                            jump_value = playerInput.Actions[playerInput.action_start_index + 17].Value;
                            player.DialogInputDirValue.up = jump_value >= 0.2f ? jump_value : 0;
                            jump_value = playerInput.Actions[playerInput.action_start_index + 18].Value;
                            player.DialogInputDirValue.down = jump_value >= 0.2f ? jump_value : 0;
                            jump_value = playerInput.Actions[playerInput.action_start_index + 19].Value;
                            player.DialogInputDirValue.left = jump_value >= 0.2f ? jump_value : 0;
                            jump_value = playerInput.Actions[playerInput.action_start_index + 20].Value;
                            player.DialogInputDirValue.right = jump_value >= 0.2f ? jump_value : 0;

                            // Release events are reported only for SP_ATK, Jump and the four
                            // dialog directions.
                            if (playerInput.Actions[playerInput.action_start_index + 5].WasReleased)
                            {
                                player.HandleInputKeyUp(KeyType.SP_ATK);
                            }

                            if (playerInput.Actions[playerInput.action_start_index + 6].WasReleased)
                            {
                                player.HandleInputKeyUp(KeyType.Jump);
                            }

                            if (playerInput.Actions[playerInput.action_start_index + 17].WasReleased)
                            {
                                player.HandleInputKeyUp(KeyType.DialogUp);
                            }
                            if (playerInput.Actions[playerInput.action_start_index + 18].WasReleased)
                            {
                                player.HandleInputKeyUp(KeyType.DialogDown);
                            }
                            if (playerInput.Actions[playerInput.action_start_index + 19].WasReleased)
                            {
                                player.HandleInputKeyUp(KeyType.DialogLeft);
                            }
                            if (playerInput.Actions[playerInput.action_start_index + 20].WasReleased)
                            {
                                player.HandleInputKeyUp(KeyType.DialogRight);
                            }

                            bool isTri = false;
                            KeyType keytype = KeyType.NULL;
                            // Offsets below key_user count as held keys and repeat HandleInput
                            // every frame. With isUseCombo, Attack (offset 4) joins the four
                            // directions. Without combo, a held Attack reaches the WasPressed
                            // branch and fires only once.
                            int key_user = 4;
                            if (GameSettingMgr.singleton.isUseCombo)
                                key_user = 5;
                            for (int action_count = 0; action_count < playerInput.action_count; action_count++)
                            {
                                if (action_count < key_user)
                                {
                                    if (playerInput.Actions[playerInput.action_start_index + action_count].IsPressed) //長按狀態
                                    {
                                        float dir = playerInput.Actions[playerInput.action_start_index + action_count].Value;
                                        dir = Mathf.Abs(dir);
                                        if (dir >= 0.4f)
                                        {
                                            keytype = (KeyType)action_count;
                                            m_isLongDown = true;
                                            player.HandleInput(keytype);
                                            isTri = true;
                                        }
                                    }
                                }
                                else if (action_count > 16 && action_count < 21)  //Dialog施放行動指令
                                {
                                    if (playerInput.Actions[playerInput.action_start_index + action_count].IsPressed) //長按狀態
                                    {
                                        float dir = playerInput.Actions[playerInput.action_start_index + action_count].Value;
                                        dir = Mathf.Abs(dir);
                                        if (dir >= 0.4f)
                                        {
                                            keytype = (KeyType)action_count;
                                            m_isLongDown = true;
                                            player.HandleInput(keytype);
                                            isTri = true;
                                            return;
                                        }
                                    }
                                }

                                else if (playerInput.Actions[playerInput.action_start_index + action_count].WasPressed)
                                {
                                    m_isLongDown = false;
                                    keytype = (KeyType)action_count;
                                    player.HandleInput(keytype);
                                    isTri = true;
                                    return;
                                }

                            }

                            // Reached only when no dialog direction and no new press returned. A
                            // held key sets both flags and keeps the hero out of idle; otherwise
                            // the hero returns to idle.
                            if (!m_isLongDown)
                            {
                                m_isLongDown = false;
                                player.ToIdleState();
                            }
                            if (!isTri)
                            {
                                m_isLongDown = false;
                                player.ToIdleState();
                            }
                        }
                        break;
                    // The first newly pressed action ends Update even when its magnitude is under
                    // 0.3 and nothing is forwarded. MainMenu and OverMenu follow the same rule.
                    case InputLayer.PauseMenu:
                        {
                            KeyType key = KeyType.NULL;
                            for (int action_count = 0; action_count < playerInput.action_count; action_count++)
                            {
                                if (playerInput.Actions[playerInput.action_start_index + action_count].WasPressed)
                                {
                                    m_isLongDown = false;
                                    float dir = playerInput.Actions[playerInput.action_start_index + action_count].Value;
                                    if ((Mathf.Abs(dir)) >= 0.3f)
                                    {
                                        key = (KeyType)action_count;
                                        UIMgr.Instance.pauseMenu.HandleInput(key);
                                    }
                                    return;
                                }
                            }
                        }
                        break;
                    case InputLayer.MainMenu:
                        {
                            KeyType key = KeyType.NULL;
                            for (int action_count = 0; action_count < playerInput.action_count; action_count++)
                            {
                                if (playerInput.Actions[playerInput.action_start_index + action_count].WasPressed)
                                {
                                    m_isLongDown = false;
                                    float dir = playerInput.Actions[playerInput.action_start_index + action_count].Value;
                                    if ((Mathf.Abs(dir)) >= 0.3f)
                                    {
                                        key = (KeyType)action_count;
                                        UIMgr.Instance.mainMenu.HandleInput(key);
                                    }
                                    return;
                                }
                            }
                        }
                        break;
                    case InputLayer.OverMenu:
                        {
                            KeyType key = KeyType.NULL;
                            for (int action_count = 0; action_count < playerInput.action_count; action_count++)
                            {
                                if (playerInput.Actions[playerInput.action_start_index + action_count].WasPressed)
                                {
                                    m_isLongDown = false;
                                    float dir = playerInput.Actions[playerInput.action_start_index + action_count].Value;
                                    if ((Mathf.Abs(dir)) >= 0.3f)
                                    {
                                        key = (KeyType)action_count;
                                        UIMgr.Instance.gameOverMenu.HandleInput(key);
                                    }
                                    return;
                                }
                            }
                        }
                        break;
                    case InputLayer.Setting:

                        {
                            KeyType key = KeyType.NULL;
                            for (int action_count = 0; action_count < playerInput.action_count; action_count++)
                            {
                                // Every held action is reported each frame with its value. A newly
                                // pressed action also gets HandleInput and then ends Update, so
                                // actions after it are not reported that frame.
                                if (playerInput.Actions[playerInput.action_start_index + action_count].IsPressed)
                                {
                                    m_isLongDown = false;
                                    key = (KeyType)action_count;
                                    UIMgr.Instance.settingUI.HanleInputIsPressed(key, playerInput.Actions[playerInput.action_start_index + action_count].Value);
                                }
                                if (playerInput.Actions[playerInput.action_start_index + action_count].WasPressed)
                                {
                                    m_isLongDown = false;
                                    key = (KeyType)action_count;
                                    UIMgr.Instance.settingUI.HandleInput(key);
                                    return;
                                }
                            }
                        }
                        break;
                    case InputLayer.Listener:
                        {
                            KeyType key = KeyType.NULL;
                            for (int action_count = 0; action_count < playerInput.action_count; action_count++)
                            {
                                if (action_count < 4)
                                {
                                    if (playerInput.Actions[playerInput.action_start_index + action_count].IsPressed)
                                    {
                                        int dir = GetWasPresseDir(playerInput, playerInput.action_start_index);
                                        if (dir == action_count)
                                        {
                                            m_isLongDown = false;
                                            key = (KeyType)action_count;
                                            InputListeningSub.GetInstance().ButtomIsPressed(playerInput.Device, key);
                                        }
                                    }
                                }

                                if (playerInput.Actions[playerInput.action_start_index + action_count].WasPressed)
                                {
                                    m_isLongDown = false;
                                    key = (KeyType)action_count;
                                    InputListeningSub.GetInstance().ButtomPressed(playerInput.Device, key);
                                }
                                if (playerInput.Actions[playerInput.action_start_index + action_count].WasReleased)
                                {
                                    m_isLongDown = false;
                                    key = (KeyType)action_count;

                                    InputListeningSub.GetInstance().ButtomReleased(playerInput.Device, key);
                                }
                            }
                        }
                        break;
                    case InputLayer.RecordUI:
                        {
                            KeyType key = KeyType.NULL;
                            for (int action_count = 0; action_count < playerInput.action_count; action_count++)
                            {
                                if (playerInput.Actions[playerInput.action_start_index + action_count].WasPressed)
                                {
                                    float dir = playerInput.Actions[playerInput.action_start_index + action_count].Value;
                                    if ((Mathf.Abs(dir)) >= 0.3f)
                                    {
                                        m_isLongDown = false;
                                        key = (KeyType)action_count;
                                        UIMgr.Instance.recordUI.HandleInput(input_type, key);
                                    }
                                    return;
                                }
                            }
                        }
                        break;
                    case InputLayer.GeniusUI:
                        {

                            KeyType key = KeyType.NULL;
                            for (int action_count = 0; action_count < playerInput.action_count; action_count++)
                            {
                                if (playerInput.Actions[playerInput.action_start_index + action_count].WasPressed)
                                {
                                    if (action_count < 4)
                                    {
                                        int dir = GetWasPresseDir(playerInput, playerInput.action_start_index);
                                        if (dir == action_count)
                                        {
                                            m_isLongDown = false;
                                            key = (KeyType)action_count;
                                            UIMgr.Instance.geniusUI.HandleInput(input_type, key);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        m_isLongDown = false;
                                        key = (KeyType)action_count;
                                        UIMgr.Instance.geniusUI.HandleInput(input_type, key);
                                    }
                                }
                            }
                        }
                        break;
                    case InputLayer.ManualUI:
                        {
                            KeyType key = KeyType.NULL;
                            for (int action_count = 0; action_count < playerInput.action_count; action_count++)
                            {
                                if (action_count < 4)
                                {
                                    if (playerInput.Actions[playerInput.action_start_index + action_count].IsPressed)
                                    {
                                        int dir = GetWasPresseDir(playerInput, playerInput.action_start_index);
                                        if (dir == action_count)
                                        {
                                            m_isLongDown = false;
                                            key = (KeyType)action_count;
                                            UIMgr.Instance.manualUI.KeyDown(key);
                                        }
                                    }

                                    if (playerInput.Actions[playerInput.action_start_index + action_count].WasReleased)
                                    {
                                        m_isLongDown = false;
                                        key = (KeyType)action_count;
                                        UIMgr.Instance.manualUI.KeyUp(key);
                                    }
                                }

                                if (playerInput.Actions[playerInput.action_start_index + action_count].WasPressed)
                                {
                                    if (action_count < 4)
                                    {
                                        int dir = GetWasPresseDir(playerInput, playerInput.action_start_index);
                                        if (dir == action_count)
                                        {
                                            m_isLongDown = false;
                                            key = (KeyType)action_count;
                                            UIMgr.Instance.manualUI.HandleInput(key);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        m_isLongDown = false;
                                        key = (KeyType)action_count;
                                        UIMgr.Instance.manualUI.HandleInput(key);
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the offset (0 to 3) of the largest positive value among the four directions.
        /// Because the test is strict, ties keep the earlier offset, and if no value is above zero
        /// it returns 0 (Up). For example, values 0.2, 0, 0, 0.9 give 3.
        /// </summary>
        int GetWasPresseDir(PlayerActions playerInput, int action_start_num)
        {
            float max_dir = 0;
            int dir_type = 0;
            for (int i = 0; i < 4; i++)
            {
                float dir = playerInput.Actions[i + action_start_num].Value;
                if (dir > max_dir)
                {
                    max_dir = dir;
                    dir_type = i;
                }
            }
            return dir_type;
        }



        /// <summary>
        /// A coroutine that waits about 0.03 real seconds, checked at each end of frame. It then
        /// forwards the action at offset index (counted from action_start_index) to geniusUI, but
        /// only if that action is still held with a value above 0.3.
        /// </summary>
        IEnumerator WaitForRealSeconds(PlayerActions playerInput, int index, ControllerType controller_type)
        {
            float timer = Time.realtimeSinceStartup;
            // Count duration using real seconds, ignoring time scale
            while (Time.realtimeSinceStartup - timer < 0.03f)
            {
                yield return new WaitForEndOfFrame();
            }


            if (playerInput.Actions[index + playerInput.action_start_index].IsPressed)
            {
                float dir = playerInput.Actions[index + playerInput.action_start_index].Value;
                if (dir > 0.3f)
                {
                    KeyType key = KeyType.NULL;
                    key = (KeyType)index;
                    UIMgr.Instance.geniusUI.HandleInput(controller_type, key);
                }
            }
        }

        /// <summary>
        /// The layer that was active before the last IgnoreInput(true).
        /// </summary>
        public InputLayer OldLayer
        {
            get
            {
                return old_layer;
            }
        }

        public void IgnoreInput(bool isIgnore)
        {
            // A second call with true returns here, so the saved layer is never overwritten with
            // IGNORE.
            if (isIgnore && InputLayer.IGNORE == inputLayer)
            {
                return;
            }
            // Looks up DDSystem here as well, so this works even when called before Start has run.
            if (null == ddSystem)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }

            if (isIgnore)
            {
                old_layer = inputLayer;
                inputLayer = InputLayer.IGNORE;
                foreach (Hero bur in ddSystem.heros)
                {
                    // Only heroes with IsOwner are sent to idle when input is suspended.
                    if (!bur.IsOwner)
                    {
                        continue;
                    }
                    bur.ToIdleState();
                }
            }
            else
            {
                inputLayer = old_layer;
                // Falls back to GAME so that leaving the ignore state always leaves a layer Update
                // dispatches.
                if (InputLayer.IGNORE == inputLayer)
                {
                    inputLayer = InputLayer.GAME;
                }
            }
        }



        /// <summary>
        /// Reads Actions[(int)key] without adding action_start_index, so for a keyboard slot it
        /// reads the pad half. Keyboard keys show up there only when they were merged into it with
        /// isNeedKeyBoard. A ctrl_index beyond the slot count returns false.
        /// </summary>
        public bool GetKeyDown(KeyType key, int ctrl_index = 0)
        {
            if (playerInputActions_list.Count > ctrl_index)
            {
                return playerInputActions_list[ctrl_index].Actions[(int)key].WasPressed;
            }
            return false;
        }

        /// <summary>
        /// Uses one index for both lists because Update pairs input_map[i] with
        /// playerInputActions_list[i]. Later slots shift down by one place.
        /// </summary>
        public void RemoveInputType(int player_index)
        {
            ddSystem.inputCtrl.input_map.RemoveAt(player_index);
            playerInputActions_list.RemoveAt(player_index);
        }

        /// <summary>
        /// Clears only the slot types. The PlayerActions sets and their bindings stay and are
        /// reused by position on the next SetInputDevice.
        /// </summary>
        public void ClearBind(bool clear_ctrl_num = false)
        {
            if (input_map != null)
            {
                input_map.Clear();
            }
        }

        /// <summary>
        /// Adds the type only once, so repeat calls rebind the same slot and set. A keyboard slot
        /// reads from offset 31 (action_count). A pad slot reads from 0, using the device at
        /// position (int)controller_type in InputManager.Devices, or null when there are fewer
        /// devices, which Update then fills in.
        /// </summary>
        public void SetInputDevice(ControllerType controller_type, bool isNeedKeyBoard)
        {
            if (!input_map.Contains(controller_type))
            {
                input_map.Add(controller_type);
            }

            int index = input_map.IndexOf(controller_type);

            if (playerInputActions_list.Count <= index)
            {
                playerInputActions_list.Add(new PlayerActions());
            }
            PlayerActions playerInput = playerInputActions_list[index];

            if (controller_type == ControllerType.KeyBoard)
            {
                playerInput.action_start_index = playerInput.action_count;
                playerInput.joystick_index = "Keyboard";
            }
            else
            {
                playerInput.action_start_index = 0;
                playerInput.Device = InputManager.Devices.Count > (int)controller_type ? InputManager.Devices[(int)controller_type] : null;
                if (playerInput.Device != null)
                {
                    playerInput.joystick_index = playerInput.Device.JoystickIndex;
                }
            }
            // Binds the game key table. SetMenuButtomSetting differs only in binding
            // menu_key_mapping.
            LoadButtomSetting(playerInput, isNeedKeyBoard, ddSystem.inputMapping.key_mapping);
        }

        /// <summary>
        /// Rebinds every slot from the game table. Keyboard keys are merged into the pad actions
        /// only when there is one slot, so a single player can use either. With several slots,
        /// keyboard keys go to the KeyBoard_ half.
        /// </summary>
        public void ReloadButtomSetting()
        {
            for (int i = 0; i < input_map.Count; i++)
            {
                if (input_map.Count > 1)
                {
                    LoadButtomSetting(playerInputActions_list[i], false, ddSystem.inputMapping.key_mapping);
                }
                else
                {
                    LoadButtomSetting(playerInputActions_list[i], true, ddSystem.inputMapping.key_mapping);
                }
            }

        }

        public void SetMenuButtomSetting(ControllerType controller_type, bool isNeedKeyBoard)
        {
            if (!input_map.Contains(controller_type))
            {
                input_map.Add(controller_type);
            }

            int index = input_map.IndexOf(controller_type);

            if (playerInputActions_list.Count <= index)
            {
                playerInputActions_list.Add(new PlayerActions());
            }
            PlayerActions playerInput = playerInputActions_list[index];

            if (controller_type == ControllerType.KeyBoard)
            {
                playerInput.action_start_index = playerInput.action_count;
                playerInput.joystick_index = "Keyboard";
            }
            else
            {
                playerInput.action_start_index = 0;
                playerInput.Device = InputManager.Devices.Count > (int)controller_type ? InputManager.Devices[(int)controller_type] : null;
                if (playerInput.Device != null)
                {
                    playerInput.joystick_index = playerInput.Device.JoystickIndex;
                }
            }
            LoadButtomSetting(playerInput, isNeedKeyBoard, ddSystem.inputMapping.menu_key_mapping);
        }

        /// <summary>
        /// key_mapping needs at least 62 entries: 0 to 30 are pad controls (InputControlType) and
        /// 31 to 61 are keys (Key), both in KeyType order. The second loop subtracts reset_num.
        /// With isNeedKeyBoard it is 31, so key_mapping[35] lands on action 4 (Attack) next to its
        /// pad binding. Without it, the entry lands on action 35 (KeyBoard_Attack), which a
        /// keyboard slot reads.
        /// </summary>
        private void LoadButtomSetting(PlayerActions playerInput, bool isNeedKeyBoard, List<BindingKey> key_mapping)
        {
            int action_count = 0;
            int limit = 31;
            for (; action_count < limit; action_count++)
            {
                BindingKey cbInputKey = key_mapping[action_count];
                playerInput.Actions[action_count].ClearBindings();
                // An entry with null bindings leaves its action cleared and unbound.
                if (null == cbInputKey.bindings)
                {
                    continue;
                }

                for (int j = 0; j < cbInputKey.bindings.Length; j++)
                {
                    playerInput.Actions[action_count].AddDefaultBinding((InControl.InputControlType)cbInputKey.bindings[j]);
                }
            }
            // Caps each action at four bindings while listening for new ones.
            playerInput.ListenOptions.MaxAllowedBindings = 4;

            int reset_num = 31;
            if (!isNeedKeyBoard)
            {
                reset_num = 0;
            }
            for (; action_count < limit * 2; action_count++)
            {
                BindingKey cbInputKey = key_mapping[action_count];
                if (null == cbInputKey.bindings)
                {
                    continue;
                }

                // In merged mode, actions 0 to 30 were already cleared in the first loop, so they
                // keep their pad bindings. In that mode the KeyBoard_ half is not touched at all.
                if (!isNeedKeyBoard)
                {
                    playerInput.Actions[action_count - reset_num].ClearBindings();
                }
                for (int j = 0; j < cbInputKey.bindings.Length; j++)
                {
                    playerInput.Actions[action_count - reset_num].AddDefaultBinding((InControl.Key)cbInputKey.bindings[j]);
                }
            }



            // Accepts every binding found while listening.
            playerInput.ListenOptions.OnBindingFound = (action, binding) =>
            {
                return true;
            };

            playerInput.ListenOptions.OnBindingAdded += (action, binding) =>
            {
                Debug.LogWarning("Added binding... " + binding.DeviceName + ": " + binding.Name);
            };
        }




        /// <summary>
        /// Gives the device to the first slot whose stored joystick_index equals its JoystickIndex.
        /// If no slot matches, the device is not assigned here, though Update may still hand
        /// Devices[0] to a pad slot that has no device.
        /// </summary>
        private void OnDeviceAttach(InputDevice device)
        {
            Debug.LogWarning("OnDeviceAttach : " + device.JoystickIndex);
            foreach (PlayerActions player_action in playerInputActions_list)
            {
                if (device.JoystickIndex.Equals(player_action.joystick_index))
                {
                    player_action.Device = device;
                    break;
                }
            }
        }

    }
}
