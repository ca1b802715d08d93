/*
 * Drives a controller picker that cycles one index through five slots, slot 0 for the keyboard and
 * slots 1 to 4 for gamepads, wrapping at both ends. HandleInput moves the index and then calls
 * ChangeController to redraw the label. The label is greyed and the device name cleared when the
 * slot is at or past the count given to SelectedController.
 */
using System;
using System.Collections.Generic;
using Opsive.ThirdPersonController;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class ControllerUnitUI : MonoBehaviour
    {
        /// <summary>
        /// Five labels indexed by current_index: the keyboard text at 0 and the same gamepad text
        /// at 1 to 4. InitTextStr builds the list lazily.
        /// </summary>
        private List<DictionaryOfGameLanguageAndString> controller_name_list;
        private int max_controller_count;
        [System.NonSerialized] public int current_index = 0;
        public TextMeshProUGUI controller_text;
        public TextMeshProUGUI controller_name_text;

        private void InitTextStr()
        {
            // Built only once. ChangeController calls this first so the list exists before it is
            // indexed.
            if (controller_name_list == null)
            {
                controller_name_list = new List<DictionaryOfGameLanguageAndString>();
                controller_name_list.Add(UITextCtrl.Instance.keyboard_str);
                controller_name_list.Add(UITextCtrl.Instance.gamepad_str);
                controller_name_list.Add(UITextCtrl.Instance.gamepad_str);
                controller_name_list.Add(UITextCtrl.Instance.gamepad_str);
                controller_name_list.Add(UITextCtrl.Instance.gamepad_str);
            }
        }

        public int HandleInput(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.Left:
                    // Left from 0 wraps to 4, and Right uses modulo 5, so 4 goes to 0.
                    if (current_index == 0)
                    {
                        current_index = 4;
                    }
                    else
                    {
                        current_index--;
                    }
                    ChangeController();
                    break;
                case InputController.KeyType.Right:
                    current_index = (current_index+1) % (5);
                    ChangeController();
                    break;
            }
            return current_index;
        }

        /// <summary>
        /// Until this runs, max_controller_count is 0, so every slot draws greyed, the keyboard
        /// included.
        /// </summary>
        public void SelectedController(int max_controller_count)
        {
            this.max_controller_count = max_controller_count;
            ChangeController();
        }

        public void ChangeController()
        {
            InitTextStr();
            if (current_index >= max_controller_count)
            {
                controller_text.color = new Color(0.37f, 0.37f, 0.37f, 1);
                controller_name_text.text = string.Empty;
            }
            else
            {
                controller_text.color = Color.white;
                if (current_index > 0 && max_controller_count > 1)
                {
                    // Slot n shows device n-1 because slot 0 is the keyboard, so slot 2 names
                    // Devices[1].
                    controller_name_text.text = InControl.InputManager.Devices[current_index-1].Name;
                }
                else
                {
                    controller_name_text.text = string.Empty;
                }
            }

            if (current_index == 0)
            {
                controller_text.text = controller_name_list[current_index][GameSettingMgr.singleton.language];
            }
            else
            {
                // Gamepad slots append their number, so slot 3 reads as the gamepad text, a space
                // and 3.
                controller_text.text = controller_name_list[current_index][GameSettingMgr.singleton.language] + " " + current_index;
            }
        }
    }
}
