using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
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
    public static partial class Prefabs
    {
        public static void Register()
        {
            Resources.Register("EquipmentMgr", () => Mgr<EquipmentMgr>(Data.Equipment));
            Resources.Register("EffectsMgr", () => Mgr<EffectsMgr>(Data.Effects));
            Resources.Register("PropsMgr", () => Mgr<PropsMgr>(Data.Props));
            Resources.Register("PotionMgr", () => Mgr<PotionMgr>(Data.Potions));
            Resources.Register("AudioMgr", () => Mgr<AudioMgr>(Data.Audio));
            Resources.Register("ActionMgr", ActionMgr);
            Resources.Register("DailyTaskMgr", () => Obj("DailyTaskMgr", null, typeof(DailyTaskMgr)));
            Resources.Register("SingleSystem", SingleSystem);
            // The advertisement the title screen shows under its tips.
            Resources.Register("UI/DMR/DMR_AD", () => Obj("DMR_AD", null, typeof(RectTransform)));
        }

        /// <summary>A manager prefab: an object of the manager's name with it and its inspector data.</summary>
        static GameObject Mgr<T>(System.Action<T> data) where T : Component
        {
            T mgr = Obj(typeof(T).Name).AddComponent<T>();
            data(mgr);
            return mgr.gameObject;
        }

        static GameObject ActionMgr()
        {
            GameObject mgr = Obj("ActionMgr", null, typeof(ActionMgr));
            foreach (string group in new[] { "TWO_HANDED_MELEE_Skills", "SINGLE_HANDED_MELEE_Skills", "STAFF_Skills", "GUN_Skills", "SPEAR_Skills", "Dual_Sword_Skills", "Bow_Skills" })
                Obj(group, mgr.transform);
            return mgr;
        }

        static GameObject SingleSystem()
        {
            // InputMapping reads the key bindings that InputController's Start binds.
            GameObject single = Obj("SingleSystem", null, typeof(InputMapping), typeof(InputController), typeof(MenuInputCtrl), typeof(SortingOrderCtrl),
                typeof(AnimatorCtrlSystem), typeof(BeAttackedColorSystem), typeof(GameStageCtrl), typeof(JoystickCtrl),
                typeof(ManualDataMgr));
            Data.InputIcons(single.GetComponent<InputMapping>());
            Data.Manual(single.GetComponent<ManualDataMgr>());
            Obj("DebuffMgr", single.transform, typeof(DebuffMgr));
            Obj("FragmentMgr", single.transform, typeof(FragmentMgr));
            PrefabsInNetwork inNet = Obj("PrefabsInNetwork", single.transform, typeof(PrefabsInNetwork)).GetComponent<PrefabsInNetwork>();
            inNet.character_prefab_name = "Character";
            Obj("PrefabsNotInNetwork", single.transform, typeof(PrefabsNotInNetwork));
            return single;
        }

        public static GameObject BagSystem() => Engine.BuildAsset(() => Obj("BagSystem", null, typeof(BagSystem)));

        /// <summary>A player's record: its genius manager holds four genius trees (the fourth opens in
        /// the second round), each with one genius.</summary>
        public static GameObject RecordMgr() => Engine.BuildAsset(() =>
        {
            GameObject record = Obj("RecordMgr", null, typeof(RecordMgr));
            GeniusMgr mgr = Obj("GeniusMgr", record.transform, typeof(GeniusMgr)).GetComponent<GeniusMgr>();
            mgr.sync_genius_list = new List<Genius>();
            Equipment.EquipAttributeType[] types = { Equipment.EquipAttributeType.HP, Equipment.EquipAttributeType.ATTACK, Equipment.EquipAttributeType.DEFENCE, Equipment.EquipAttributeType.HP };
            for (int i = 0; i < 4; i++)
            {
                Transform tree = Obj("GeniusTree_" + i, mgr.transform, typeof(GeniusTree)).transform;
                AttributeGenius genius = Obj(types[i] + "_Genius", tree, typeof(AttributeGenius)).GetComponent<AttributeGenius>();
                genius.genius_name = Build.Text(types[i] + " Up");
                genius.genius_intro = Build.Text(types[i] + " +{0}\\n+{1}");
                genius.type = types[i];
                genius.value = 10;
                Set(genius, "max_level", (ObscuredInt)5);
                Set(genius, "levelup_soul_num", new List<ObscuredInt> { 10, 20, 30, 40, 50 });
                genius.parent_list = new List<Genius>();
                genius.child_list = new List<Genius>();
                mgr.sync_genius_list.Add(genius);
            }
            return record;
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
            mainMenu.versionData = Version(mainMenu.gameObject);
            Obj("MainMenuAnim", menu, typeof(MainMenuAnim));
            Anim(menu.Find("MainMenuAnim").gameObject, "mainMenuStartAnim@ShowTips", "mainMenuStartAnim_loop");
            StartGameUI start = Obj("StartGameUI", menu, typeof(StartGameUI)).GetComponent<StartGameUI>();
            Obj("GameModeUI", start.transform, typeof(GameModeUI));
            Transform startList = Obj("menu_list", start.transform).transform;
            start.menuList = new List<GameObject>();
            foreach (string entry in new[] { "local_coop", "local_arena", "online_coop", "back" })
                start.menuList.Add(Obj("select", Text(entry, startList).transform));
            LocalCoopUI coop = Obj("LocalCoopUI", menu, typeof(LocalCoopUI)).GetComponent<LocalCoopUI>();
            coop.menu_list = new List<GameObject>();
            coop.player_list = new List<UI_ShowJoinedPlayer>();
            return root;
        });

        /// <summary>The UI root of the record scene: four record slots, back, key tips and the slot popup.</summary>
        public static GameObject RecordUI() => Engine.BuildAsset(() =>
        {
            GameObject root = UIRoot(out Transform menu);
            RecordPanel(menu);
            return root;
        });

        /// <summary>The record slots panel, in the record scene's root and the lobby's.</summary>
        static RecordUI RecordPanel(Transform menu)
        {
            RecordUI record = Obj("RecordUI", menu, typeof(RecordUI)).GetComponent<RecordUI>();
            Transform t = record.transform;
            record.item_list = new List<GameObject>();
            for (int i = 0; i < 4; i++)
            {
                RecordUnitUI unit = Obj("record_" + i, t, typeof(RecordUnitUI)).GetComponent<RecordUnitUI>();
                Text("name", unit.transform).gameObject.AddComponent<TextColorTransition>();
                Text("round", Text("round_text", unit.transform).transform);
                Text("Text", Text("level_text", unit.transform).transform);
                Text("time", unit.transform);
                Text("round", Obj("nightmareRound_text", unit.transform).transform);
                unit.nightmare_game_round_menu_text = unit.transform.Find("nightmareRound_text").gameObject.AddComponent<Image>();
                Text("Text", unit.transform);
                unit.selected_img = Obj("selected", unit.transform).AddComponent<Image>();
                record.item_list.Add(unit.gameObject);
            }
            record.item_list.Add(Obj("select", Text("back", t).transform));
            record.player_sprite = new List<Sprite> { Resources.Load<Sprite>("UI/Record/player_1") };
            record.player_name = Obj("player_name", t).AddComponent<Image>();
            record.key_tips_ui_list = new List<KeyTipsUI> { KeyTips("confirm_tips", t, InputController.KeyType.PickUp), KeyTips("back_tips", t, InputController.KeyType.EXIT) };
            SelectedRecordUI selected = Obj("SelectedRecordUI", t, typeof(SelectedRecordUI)).GetComponent<SelectedRecordUI>();
            record.selectedUI = selected;
            Text("tips_str", selected.transform);
            selected.menu_list = new List<GameObject>();
            foreach (string entry in new[] { "delete", "back", "play" })
                selected.menu_list.Add(Obj("select", Text(entry, selected.transform).transform));
            selected.sameKeyTips = Obj("SameKeyTips", selected.transform, typeof(SameKeyTips)).GetComponent<SameKeyTips>();
            return record;
        }

        /// <summary>A key tip: the key's icon and name, and what it does.</summary>
        static KeyTipsUI KeyTips(string name, Transform parent, InputController.KeyType key)
        {
            KeyTipsUI tips = Obj(name, parent, typeof(KeyTipsUI)).GetComponent<KeyTipsUI>();
            tips.key = key;
            Text("tips_text", tips.transform);
            tips.keySpriteUI = Obj("key", tips.transform, typeof(KeySpriteUI)).GetComponent<KeySpriteUI>();
            tips.keySpriteUI.key_image = tips.keySpriteUI.gameObject.AddComponent<Image>();
            Text("key_name", tips.keySpriteUI.transform);
            return tips;
        }

        /// <summary>The UI root of the game scenes.</summary>
        public static GameObject InGameUI() => Engine.BuildAsset(() =>
        {
            GameObject root = UIRoot(out Transform menu);
            return root;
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


        /// <summary>The version numbers the menus show and compare saves with.</summary>
        public static VersionData Version(GameObject go)
        {
            VersionData version = go.AddComponent<VersionData>();
            Set(version, "m_version", "1.0.0");
            Set(version, "m_profile_version", "1.0");
            Set(version, "m_pun_version", "1.0");
            return version;
        }

        static TextMeshProUGUI Text(string name, Transform parent) => Obj(name, parent).AddComponent<TextMeshProUGUI>();
    }
}
