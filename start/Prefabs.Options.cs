/*
 * Builds the option screens under a menu canvas out of nested GameObjects made with Obj and Text,
 * then hands the new children to each screen's component fields so those components hold direct
 * references. Pause calls Options, which builds the settings tree (game settings, the two binding
 * screens, credits) and the manual, then hides both. Binding rows travel through the static
 * bindingRows field: Bindings fills it, and the caller assigns it to the controller as soon as the
 * call returns. Manual pages share Page, which lays out the common parts and lets a callback add
 * each cell's own component. RegisterOptions registers factories for the manual's sprites and its
 * display models.
 */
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

        /// <summary>The pause menu of the game scenes' UI root (resume, back to menu, manual, settings,
        /// quit) with its yes/no question, and the option screens it opens.</summary>
        public static void Pause(Transform menu)
        {
            // Options runs first, so the settings and manual objects are siblings of PauseMenu
            // under the same canvas, not its children.
            Options(menu);
            GameObject go = Obj("PauseMenu", menu);
            PauseMenu pause = go.AddComponent<PauseMenu>();
            pause.menuList = new List<GameObject>();
            // Each entry is a label with a "select" child, and menuList holds the select objects
            // rather than the labels, in this order: index 0 is resume and index 4 is exit.
            foreach (string entry in new[] { "resume", "back_to_menu", "manual", "options", "exit" })
                pause.menuList.Add(Obj("select", Text(entry, go.transform).transform));
            // YesNo leaves the question hidden; PauseMenu keeps only its SameKeyTips component.
            pause.sameKeyTips = YesNo("sameKey_tips", go.transform);
        }

        /// <summary>SettingUI: five entries (game settings, keyboard, gamepad, credits, back) and the screens they open.</summary>
        static GameObject Settings(Transform parent)
        {
            GameObject root = Obj("SettingUI", parent);
            SettingUI setting = root.AddComponent<SettingUI>();
            Transform menu = Obj("menu", root.transform).transform;
            setting.menu_list = new List<GameObject>();
            // The same label-and-select pattern as the pause menu; menu_list indices follow this
            // array, from game_setting at 0 to back at 4.
            foreach (string entry in new[] { "game_setting", "keyboard", "gamepad", "staff", "back" })
                setting.menu_list.Add(Obj("select", Text(entry, menu).transform));
            GameSetting(root.transform);
            // The Bindings call runs before bindingRows is read, so the field holds this call's
            // rows: 16 actions give 19 rows. The gamepad line below then replaces the field with a
            // fresh list of 15 + 3 = 18 rows.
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
            // This array fixes every index used below: SliderRow(0) is Music, ToggleRow(3) through
            // ToggleRow(8) run from OpenMic to VSync, and rows 9 and 10 are Language and
            // Resolution. Inserting a name shifts all of them.
            string[] rows = { "Music", "Sound", "Mic", "OpenMic", "ReceiveVoice", "Shake", "Combo", "Dialog", "VSync", "Language", "Resolution", "Save", "Exit", "Delete" };
            ui.menu_list = new List<GameObject>();
            foreach (string row in rows)
            {
                GameObject entry = Obj(row, t);
                Text("name", entry.transform).gameObject.AddComponent<TextColorTransition>();
                ui.menu_list.Add(entry);
            }
            // A slider row gets an extra "Text" child beside its name, and the Slider goes on the
            // row object itself.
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
            // Language and Resolution are chooser rows, with left and right arrow images around
            // their value.
            foreach (int row in new[] { 9, 10 })
            {
                Obj("L_image", ui.menu_list[row].transform).AddComponent<Image>();
                Obj("R_image", ui.menu_list[row].transform).AddComponent<Image>();
            }
            // GameLanguage.None serves as the count, so one text is made for each enum value
            // before it; a value declared after None gets no text.
            for (int i = 0; i < (int)GameLanguage.None; i++)
                Text("language_text_" + (GameLanguage)i, ui.menu_list[9].transform);
            Text("resolution_text", ui.menu_list[10].transform);
            ui.language_sprite = new List<Sprite> { Resources.Load<Sprite>("UI/Setting/arrow_end"), Resources.Load<Sprite>("UI/Setting/arrow") };
            // Full Screen comes first, then window sizes from largest to smallest.
            ui.resolution_name_list = new List<string> { "Full Screen", "1920x1080", "1600x900", "1280x720", "960x540", "640x360" };
            ui.tips_obj = Obj("tips", t);
            Text("tips_str", ui.tips_obj.transform);
            ui.tips_obj.SetActive(false);
            ui.delete_tips_obj = YesNo("delete_tips", t);
        }

        /// <summary>
        /// Hand-off between Bindings and its caller. It holds the rows of the latest Bindings call
        /// only and is replaced, not cleared, by each call.
        /// </summary>
        static List<GameObject> bindingRows;

        /// <summary>A binding screen: one row per action (its name and key icon), then reset, save and back; the listening tip and the same-key question.</summary>
        static T Bindings<T>(string name, Transform parent, int actions) where T : Component
        {
            GameObject go = Obj(name, parent);
            T ctrl = go.AddComponent<T>();
            bindingRows = new List<GameObject>();
            // The first actions rows bind a key each, and the last three get a plain Image instead
            // of a key icon. With 16 actions, rows 0-15 get KeyInfoUI and rows 16-18 do not.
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
            // The same-key question is built here, but its component is not kept; it stays a
            // hidden child named sameKey_tips.
            YesNo("sameKey_tips", go.transform);
            return ctrl;
        }

        /// <summary>The yes/no question: its text and the two choices, each with its selection image.</summary>
        static SameKeyTips YesNo(string name, Transform parent)
        {
            GameObject go = Obj(name, parent);
            Text("tips_str", go.transform);
            // no_text is created before yes_text, so No is the first of the two choices among the
            // children.
            foreach (string choice in new[] { "no_text", "yes_text" })
                Text("Text", Obj(choice, go.transform, typeof(Image)).transform);
            SameKeyTips tips = go.AddComponent<SameKeyTips>();
            // The object is hidden after SameKeyTips is added, so the component exists while
            // inactive until its owner shows it.
            go.SetActive(false);
            return tips;
        }

        /// <summary>StaffUI: the credits title and the four credit sections that scroll.</summary>
        static void Staff(Transform parent)
        {
            GameObject go = Obj("Staff", parent);
            StaffUI staff = go.AddComponent<StaffUI>();
            Text("staff_name_text", go.transform);
            // The sections are placed in the inner "content" object inside Content_View, and
            // content_obj points at that inner object, not at the view.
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

        /// <summary>ManualUI: four tabs (equipment, items, monsters, bosses), each a page with its
        /// list cells, the entry's detail and the count found.</summary>
        static GameObject Manual(Transform parent)
        {
            GameObject go = Obj("ManualUI", parent);
            ManualUI manual = go.AddComponent<ManualUI>();
            manual.menu_list = new List<GameObject>();
            foreach (string tab in new[] { "equipment_tab", "item_tab", "monster_tab", "boss_tab" })
            {
                GameObject t = Obj(tab, go.transform);
                Text("Text", t.transform);
                Obj("selected", t.transform);
                manual.menu_list.Add(t);
            }
            manual.manual_image = Obj("manual_image", go.transform).AddComponent<Image>();
            manual.tips_obj = Obj("tips", go.transform);
            Text("tips_str", manual.tips_obj.transform);

            // Six equipment cells; the progress path has a folder part, so Page makes a Canvas
            // child to hold the count text.
            UIEquipManual equip = Page<UIEquipManual>("Equipment_Manual", go.transform, 6, "Canvas/progress_text", cell =>
            {
                UIEquipManualUnit unit = cell.AddComponent<UIEquipManualUnit>();
                unit.icon_transform = Obj("icon", cell.transform).transform;
                unit.icon_image = Obj("icon_image", cell.transform).AddComponent<Image>();
                unit.cover_image = Obj("cover_image", cell.transform).AddComponent<Image>();
            });
            // Transform.Find with a plain name searches only direct children, so this matches the
            // Intro that Page made on the page. The "Intro" text one level lower is not matched.
            UIEquipManualIntro equipIntro = equip.transform.Find("Intro").gameObject.AddComponent<UIEquipManualIntro>();
            Text("Effect", equipIntro.transform);
            equipIntro.icon_transform = Obj("icon", equipIntro.transform).transform;
            equipIntro.cover_image = Obj("cover_image", equipIntro.transform).AddComponent<Image>();

            // Two cells and a progress path with no slash, so the count text sits directly on the
            // page.
            UIItemManual item = Page<UIItemManual>("Item_Manual", go.transform, 2, "progress_text", cell =>
            {
                UIItemManualUnit unit = cell.AddComponent<UIItemManualUnit>();
                unit.icon_image = Obj("icon_image", cell.transform).AddComponent<Image>();
                unit.cover_image = Obj("cover_image", cell.transform).AddComponent<Image>();
            });
            UIItemManualIntro itemIntro = item.transform.Find("Intro").gameObject.AddComponent<UIItemManualIntro>();
            itemIntro.icon_image = Obj("icon_image", itemIntro.transform).AddComponent<Image>();
            itemIntro.cover_image = Obj("cover_image", itemIntro.transform).AddComponent<Image>();

            // The array is typed UIMonsterManual, so the UIBossManual page is handled through that
            // type and gets the same detail parts. Both pages build their cells with MonsterCell,
            // the monster page with two cells and the boss page with one.
            foreach (UIMonsterManual page in new UIMonsterManual[] {
                Page<UIMonsterManual>("Monster_Manual", go.transform, 2, "Canvas/progress_text", MonsterCell),
                Page<UIBossManual>("Boss_Manual", go.transform, 1, "Canvas/progress_text", MonsterCell) })
            {
                UIMonsterManualIntro intro = page.transform.Find("Intro").gameObject.AddComponent<UIMonsterManualIntro>();
                Text("Statistics", intro.transform);
                intro.icon_transform = Obj("icon", intro.transform).transform;
                intro.cover_image = Obj("cover_image", intro.transform).AddComponent<Image>();
            }
            return go;
        }

        /// <summary>
        /// Cell builder shared by the monster and boss pages: an icon transform, an icon image and
        /// a cover image.
        /// </summary>
        static void MonsterCell(GameObject cell)
        {
            UIMonsteManualUnit unit = cell.AddComponent<UIMonsteManualUnit>();
            unit.icon_transform = Obj("icon", cell.transform).transform;
            unit.icon_image = Obj("icon_image", cell.transform).AddComponent<Image>();
            unit.cover_image = Obj("cover_image", cell.transform).AddComponent<Image>();
        }

        /// <summary>A manual page: its detail ("Intro", with name and text), the scroll view with the
        /// selection and the grid of list cells, the scroll bar and the count found.</summary>
        static T Page<T>(string name, Transform parent, int cells, string progress, System.Action<GameObject> cell) where T : MonoBehaviour
        {
            GameObject go = Obj(name, parent);
            Transform intro = Obj("Intro", go.transform).transform;
            Text("Name", intro);
            Text("Intro", intro);
            Transform view = Obj("Scroll View", go.transform).transform;
            Obj("selectedImage", view);
            // The grid gets GridAndLoop, and its cells become its children.
            GameObject grid = Obj("Grid", view, typeof(RectTransform), typeof(GridAndLoop));
            for (int i = 0; i < cells; i++)
            {
                GameObject c = Obj("cell_" + i, grid.transform);
                Text("name_text", c.transform);
                Text("num_text", c.transform);
                // The name and count texts come first; the callback then adds the page-specific
                // unit component and its images to the same cell.
                cell(c);
            }
            Obj("ScrollBar", go.transform, typeof(Scrollbar));
            // The last part is the text's name and earlier parts are folders:
            // "Canvas/progress_text" makes a Canvas child holding progress_text, while
            // "progress_text" puts the text on the page itself.
            string[] path = progress.Split('/');
            Transform at = go.transform;
            for (int i = 0; i < path.Length - 1; i++)
                at = Obj(path[i], at).transform;
            Text(path[path.Length - 1], at);
            // The page component is added last, after its whole subtree exists.
            T page = go.AddComponent<T>();
            // The grid's RectTransform reaches the page through Build.Set with the member name
            // "grid", not through a typed field.
            Build.Set(page, "grid", grid.GetComponent<RectTransform>());
            return page;
        }

        /// <summary>The manual's icons: a blank sprite for every entry of the catalogues the manual shows.</summary>
        static GameObject ManualSpriteData()
        {
            ManualSpriteData data = Obj("ManualSpriteData").AddComponent<ManualSpriteData>();
            // The manager's lists are read when this runs, so they must be filled by then. An icon
            // name seen twice keeps the last sprite assigned to it.
            ManualDataMgr mgr = DDSystem.Instance.manualDataMgr;
            foreach (EquipmentInfo e in mgr.equip_manual_list)
                data.equipmentSpriteDict[e.icon_name] = Resources.Load<Sprite>("UI/Manual/" + e.icon_name);
            foreach (ItemInfo i in mgr.item_manual_list)
                data.propsSpriteDict[i.icon_name] = Resources.Load<Sprite>("UI/Manual/" + i.icon_name);
            foreach (UIMonsterManual.MonsterInfo m in mgr.monster_manual_list)
                data.monsterSpriteDict[m.icon_name] = Resources.Load<Sprite>("UI/Manual/" + m.icon_name);
            // Bosses share monsterSpriteDict with monsters, so a boss and a monster with the same
            // icon_name share one entry.
            foreach (UIMonsterManual.MonsterInfo m in mgr.boss_manual_list)
                data.monsterSpriteDict[m.icon_name] = Resources.Load<Sprite>("UI/Manual/" + m.icon_name);
            return data.gameObject;
        }

        /// <summary>Registers the resources the option screens load: the manual's icons, and the models
        /// its detail shows of met monsters (display only: the manual strips their behaviours).</summary>
        public static void RegisterOptions()
        {
            // Registered as a factory, not built here, so ManualSpriteData reads the manager's
            // lists only when the resource is made.
            Resources.Register("SpriteData/ManualSpriteData", ManualSpriteData);
            // Each lambda captures its own model, because a foreach variable is new on each pass.
            // The registered object is named after the model and carries only an Animator.
            foreach (string model in new[] { "Slime", "Bat", "Evil_Earl_P3" })
                Resources.Register(model, () => { GameObject m = Obj(model); m.AddComponent<Animator>(); return m; });
        }
    }
}
