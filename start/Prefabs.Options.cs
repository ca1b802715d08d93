using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The option screens of a UI root, as the prefab holds them under its menu canvas: the
    /// settings menu (game settings, keyboard and gamepad bindings, credits) and the manual.
    /// </summary>
    public static partial class Prefabs
    {
        /// <summary>The settings menu and the manual, hidden until a menu opens them.</summary>
        public static void Options(Transform menu)
        {
            Settings(menu).SetActive(false);
            Manual(menu).SetActive(false);
        }

        /// <summary>SettingUI: five entries (game settings, keyboard, gamepad, credits, back) and the screens they open.</summary>
        static GameObject Settings(Transform parent)
        {
            GameObject root = Obj("SettingUI", parent);
            SettingUI setting = root.AddComponent<SettingUI>();
            Transform menu = Obj("menu", root.transform).transform;
            setting.menu_list = new List<GameObject>();
            foreach (string entry in new[] { "game_setting", "keyboard", "gamepad", "staff", "back" })
                setting.menu_list.Add(Obj("select", Text(entry, menu).transform));
            GameSetting(root.transform);
            Bindings<KeyboardInputCtrl>("keyboard_control", root.transform, 16).menu_list = bindingRows;
            Bindings<JoystickInputCtrl>("joystick_control", root.transform, 15).menu_list = bindingRows;
            Staff(root.transform);
            return root;
        }

        /// <summary>GameSettingUI: rows 0 music, 1 sound, 2 mic, 3-8 toggles, 9 language, 10 resolution, 11 save, 12 exit, 13 delete records.</summary>
        static void GameSetting(Transform parent)
        {
            GameObject go = Obj("gameSetting", parent);
            GameSettingUI ui = go.AddComponent<GameSettingUI>();
            Transform t = go.transform;
            string[] rows = { "Music", "Sound", "Mic", "OpenMic", "ReceiveVoice", "Shake", "Combo", "Dialog", "VSync", "Language", "Resolution", "Save", "Exit", "Delete" };
            ui.menu_list = new List<GameObject>();
            foreach (string row in rows)
            {
                GameObject entry = Obj(row, t);
                Text("name", entry.transform).gameObject.AddComponent<TextColorTransition>();
                ui.menu_list.Add(entry);
            }
            Slider SliderRow(int row)
            {
                Text("Text", ui.menu_list[row].transform);
                return ui.menu_list[row].AddComponent<Slider>();
            }
            ui.music_slider = SliderRow(0);
            ui.sound_slider = SliderRow(1);
            ui.mic_slider = SliderRow(2);
            Toggle ToggleRow(int row) => ui.menu_list[row].AddComponent<Toggle>();
            ui.openMic_toggle = ToggleRow(3);
            ui.receiveVoice_toggle = ToggleRow(4);
            ui.shake_toggle = ToggleRow(5);
            ui.combo_toggle = ToggleRow(6);
            ui.dialog_toggle = ToggleRow(7);
            ui.vsync_toggle = ToggleRow(8);
            foreach (int row in new[] { 9, 10 })
            {
                Obj("L_image", ui.menu_list[row].transform).AddComponent<Image>();
                Obj("R_image", ui.menu_list[row].transform).AddComponent<Image>();
            }
            for (int i = 0; i < (int)GameLanguage.None; i++)
                Text("language_text_" + (GameLanguage)i, ui.menu_list[9].transform);
            Text("resolution_text", ui.menu_list[10].transform);
            ui.language_sprite = new List<Sprite> { Resources.Load<Sprite>("UI/Setting/arrow_end"), Resources.Load<Sprite>("UI/Setting/arrow") };
            ui.resolution_name_list = new List<string> { "Full Screen", "1920x1080", "1600x900", "1280x720", "960x540", "640x360" };
            ui.tips_obj = Obj("tips", t);
            Text("tips_str", ui.tips_obj.transform);
            ui.tips_obj.SetActive(false);
            ui.delete_tips_obj = YesNo("delete_tips", t);
        }

        static List<GameObject> bindingRows;

        /// <summary>A binding screen: one row per action (its name and key icon), then reset, save and back; the listening tip and the same-key question.</summary>
        static T Bindings<T>(string name, Transform parent, int actions) where T : Component
        {
            GameObject go = Obj(name, parent);
            T ctrl = go.AddComponent<T>();
            bindingRows = new List<GameObject>();
            for (int i = 0; i < actions + 3; i++)
            {
                GameObject row = Obj("row_" + i, go.transform);
                Text("action_name", row.transform);
                if (i < actions)
                {
                    Text("key_name", Obj("key_image", row.transform, typeof(Image)).transform);
                    row.AddComponent<KeyInfoUI>();
                }
                else
                    Obj("Image", row.transform);
                bindingRows.Add(row);
            }
            GameObject tips = Obj("tips", go.transform);
            Text("tips_str", tips.transform);
            tips.SetActive(false);
            YesNo("sameKey_tips", go.transform);
            return ctrl;
        }

        /// <summary>The yes/no question: its text and the two choices, each with its selection image.</summary>
        static SameKeyTips YesNo(string name, Transform parent)
        {
            GameObject go = Obj(name, parent);
            Text("tips_str", go.transform);
            foreach (string choice in new[] { "no_text", "yes_text" })
                Text("Text", Obj(choice, go.transform, typeof(Image)).transform);
            SameKeyTips tips = go.AddComponent<SameKeyTips>();
            go.SetActive(false);
            return tips;
        }

        /// <summary>StaffUI: the credits title and the four credit sections that scroll.</summary>
        static void Staff(Transform parent)
        {
            GameObject go = Obj("Staff", parent);
            StaffUI staff = go.AddComponent<StaffUI>();
            Text("staff_name_text", go.transform);
            Transform content = Obj("content", Obj("Content_View", go.transform).transform).transform;
            foreach (string section in new[] { "develop", "music", "publisher", "localization" })
            {
                Transform s = Obj(section, content).transform;
                Text("name_text", s);
                Text("content_text", s);
            }
            staff.content_obj = content;
            GameObject back = Obj("back", go.transform);
            staff.back_btn = Obj("back_btn", back.transform).AddComponent<Image>();
            staff.back_btn_text = Text("back_text", back.transform);
            go.SetActive(false);
        }

        static GameObject Manual(Transform parent)
        {
            GameObject go = Obj("ManualUI", parent);
            return go;
        }
    }
}
