using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The prefabs the game's code loads or instantiates, as their files would hold them: the
    /// children DDSystem loads from Resources, the UI roots per language, the hero.
    /// </summary>
    public static class Prefabs
    {
        public static void Register()
        {
            Resources.Register("EquipmentMgr", () => Active(Obj("EquipmentMgr", null, typeof(EquipmentMgr))));
            Resources.Register("EffectsMgr", () => Active(Obj("EffectsMgr", null, typeof(EffectsMgr))));
            Resources.Register("PropsMgr", () => Active(Obj("PropsMgr", null, typeof(PropsMgr))));
            Resources.Register("PotionMgr", () => Active(Obj("PotionMgr", null, typeof(PotionMgr))));
            Resources.Register("AudioMgr", () => Active(Obj("AudioMgr", null, typeof(AudioMgr))));
            Resources.Register("ActionMgr", ActionMgr);
            Resources.Register("DailyTaskMgr", () => Active(Obj("DailyTaskMgr", null, typeof(DailyTaskMgr))));
            Resources.Register("SingleSystem", SingleSystem);
        }

        static GameObject ActionMgr()
        {
            GameObject mgr = Obj("ActionMgr", null, typeof(ActionMgr));
            foreach (string group in new[] { "TWO_HANDED_MELEE_Skills", "SINGLE_HANDED_MELEE_Skills", "STAFF_Skills", "GUN_Skills", "SPEAR_Skills", "Dual_Sword_Skills", "Bow_Skills" })
                Obj(group, mgr.transform);
            return Active(mgr);
        }

        static GameObject SingleSystem()
        {
            GameObject single = Obj("SingleSystem", null, typeof(InputController), typeof(MenuInputCtrl), typeof(SortingOrderCtrl),
                typeof(AnimatorCtrlSystem), typeof(BeAttackedColorSystem), typeof(GameStageCtrl), typeof(JoystickCtrl),
                typeof(ManualDataMgr), typeof(InputMapping));
            Obj("DebuffMgr", single.transform, typeof(DebuffMgr));
            Obj("FragmentMgr", single.transform, typeof(FragmentMgr));
            PrefabsInNetwork inNet = Obj("PrefabsInNetwork", single.transform, typeof(PrefabsInNetwork)).GetComponent<PrefabsInNetwork>();
            inNet.character_prefab_name = "Character";
            Obj("PrefabsNotInNetwork", single.transform, typeof(PrefabsNotInNetwork));
            return Active(single);
        }

        public static GameObject BagSystem() => Engine.BuildAsset(() => Active(Obj("BagSystem", null, typeof(BagSystem))));

        public static GameObject RecordMgr() => Engine.BuildAsset(() =>
        {
            GameObject record = Obj("RecordMgr", null, typeof(RecordMgr));
            Obj("GeniusMgr", record.transform, typeof(GeniusMgr));
            return Active(record);
        });

        /// <summary>The UI root of the main menu.</summary>
        public static GameObject MainMenuUI() => Engine.BuildAsset(() =>
        {
            GameObject root = UIRoot(out Transform menu);
            MainMenu mainMenu = Obj("MainMenu", menu, typeof(MainMenu)).GetComponent<MainMenu>();
            Text("versionText", mainMenu.transform);
            Text("press_key_tips", mainMenu.transform).gameObject.AddComponent<TextColorTransition>();
            mainMenu.menuList = new List<GameObject>();
            foreach (string entry in new[] { "continue", "single_player", "start_game", "manual", "options", "exit" })
                mainMenu.menuList.Add(Obj("select", Text(entry, mainMenu.transform).transform));
            mainMenu.move_transform = mainMenu.transform;
            Obj("MainMenuAnim", menu, typeof(MainMenuAnim));
            Anim(menu.Find("MainMenuAnim").gameObject, "mainMenuStartAnim@ShowTips", "mainMenuStartAnim_loop");
            StartGameUI start = Obj("StartGameUI", menu, typeof(StartGameUI)).GetComponent<StartGameUI>();
            Obj("GameModeUI", start.transform, typeof(GameModeUI));
            Obj("menu_list", start.transform);
            start.menuList = new List<GameObject>();
            SettingUI setting = Obj("SettingUI", menu, typeof(SettingUI)).GetComponent<SettingUI>();
            setting.menu_list = new List<GameObject>();
            ManualUI manual = Obj("ManualUI", menu, typeof(ManualUI)).GetComponent<ManualUI>();
            manual.menu_list = new List<GameObject>();
            LocalCoopUI coop = Obj("LocalCoopUI", menu, typeof(LocalCoopUI)).GetComponent<LocalCoopUI>();
            coop.menu_list = new List<GameObject>();
            coop.player_list = new List<UI_ShowJoinedPlayer>();
            return Active(root);
        });

        /// <summary>The UI root of the game scenes.</summary>
        public static GameObject InGameUI() => Engine.BuildAsset(() =>
        {
            GameObject root = UIRoot(out Transform menu);
            return Active(root);
        });

        /// <summary>UI_Root with its canvases and the scene-change cover every root has.</summary>
        static GameObject UIRoot(out Transform menuCanvas)
        {
            GameObject root = Obj("UI_Root");
            Obj("UICamera", root.transform, typeof(Camera));
            Transform forward = Obj("Forward_Canvas", root.transform, typeof(Canvas)).transform;
            menuCanvas = Obj("Menu_Canvas", root.transform, typeof(Canvas)).transform;
            Obj("Game_Canvas", root.transform, typeof(Canvas));
            GameObject cover = Obj("SceneChangeAnim", forward, typeof(SceneChange));
            Anim(cover, "cover@OnCover,LoadStage", "default", "empty", "change");
            Text("TipsText", cover.transform);
            UIMgr mgr = root.AddComponent<UIMgr>();
            mgr.forwardCanvas = forward;
            mgr.menuUICanvas = menuCanvas;
            mgr.loadingIcon = Obj("LoadingIcon", forward);
            return root;
        }

        /// <summary>A prefab's root is active, so its copies are.</summary>
        static GameObject Active(GameObject root)
        {
            root.SetActive(true);
            return root;
        }

        static TextMeshProUGUI Text(string name, Transform parent) => Obj(name, parent).AddComponent<TextMeshProUGUI>();
    }
}
