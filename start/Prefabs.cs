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
            RegisterTipBoxes();
            RegisterOptions();
            RegisterOnline();
            Resources.Register("EquipmentMgr", () => Mgr<EquipmentMgr>(Data.Equipment));
            Resources.Register("EffectsMgr", () => Mgr<EffectsMgr>(Data.Effects));
            Resources.Register("PropsMgr", () => Mgr<PropsMgr>(Data.Props));
            Resources.Register("PotionMgr", () => Mgr<PotionMgr>(Data.Potions));
            Resources.Register("AudioMgr", () => Mgr<AudioMgr>(Data.Audio));
            Resources.Register("ActionMgr", ActionMgr);
            Resources.Register("DailyTaskMgr", () => Obj("DailyTaskMgr", null, typeof(DailyTaskMgr)));
            Resources.Register("SingleSystem", SingleSystem);
            Resources.Register("Audio/AudioSyncLoad_level_1_Normal", () => Music("AudioSyncLoad_level_1_Normal", AudioCategory.sceneBGM_goblinTower));
            // What PhotonNetwork.Instantiate makes, by name.
            Resources.Register("Character", Character);
            Resources.Register("BagSystem", BagSystem);
            Resources.Register("PVP_GodOfWealthy", GodOfWealthy);
            Resources.Register("Character_Werewolf", WereWolf);
            Resources.Register("UI/MoneyEffect", MoneyEffect);
            Resources.Register("COIN", CoinPrefab);
            Resources.Register("Short_Sword", () => Equip("Short_Sword", Solvenex.Equipment.EquipType.WEAPON, Solvenex.Equipment.EquipCategory.SINGLE_HANDED_MELEE));
            Resources.Register("Leather_Armor", () => Equip("Leather_Armor", Solvenex.Equipment.EquipType.ARMOR, Solvenex.Equipment.EquipCategory.LIGHT));
            Hud.Register();
            Play.Register();
            Loot.Register();
            Stations.Register();
            Scenes.RegisterChallenge();
            for (int i = 0; i < (int)GameLanguage.None; i++)
                Resources.Register("UI/DialogBox_" + (GameLanguage)i, DialogBox);
            // The advertisement the title screen shows under its tips.
            Resources.Register("UI/DMR/DMR_AD", WishlistBanner);
        }

        /// <summary>A manager prefab: an object of the manager's name with it and its inspector data.</summary>
        static GameObject Mgr<T>(System.Action<T> data) where T : Component
        {
            T mgr = Obj(typeof(T).Name).AddComponent<T>();
            data(mgr);
            return mgr.gameObject;
        }

        /// <summary>The actions of each weapon category (the hero's animator with that category's
        /// attack clips, and each attack's action) and the skill groups.</summary>
        static GameObject ActionMgr()
        {
            GameObject mgr = Obj("ActionMgr", null, typeof(ActionMgr));
            foreach (string group in new[] { "TWO_HANDED_MELEE_Skills", "SINGLE_HANDED_MELEE_Skills", "STAFF_Skills", "GUN_Skills", "SPEAR_Skills", "Dual_Sword_Skills", "Bow_Skills" })
                Obj(group, mgr.transform);
            CategoryInfo melee = Obj(Solvenex.Equipment.EquipCategory.SINGLE_HANDED_MELEE.ToString(), mgr.transform, typeof(CategoryInfo)).GetComponent<CategoryInfo>();
            melee.ovrdCtrl = new AnimatorOverrideController(HeroController()) { name = "SINGLE_HANDED_MELEE" };
            float[] damage = { 10f, 10f, 12f, 15f };
            string[] attacks = { "attackA", "attackAA", "attackAAA", "attackAAAA" };
            for (int i = 0; i < attacks.Length; i++)
            {
                ActionInfo action = Obj(attacks[i], melee.transform, typeof(ActionInfo)).GetComponent<ActionInfo>();
                action.anim_clip_name = attacks[i];
                action.damage_size = new Vector2(1.5f, 1f);
                action.skillName = Build.Text(attacks[i]);
                action.icon = Resources.Load<Sprite>("Actions/" + attacks[i]);
                action.Damage = damage[i];
                action.Damage_Factor = 1f;
                action.attack_effect = string.Empty;   // no effect of its own: what is hit shows its plain one
            }
            Play.EmptyHand(mgr.transform);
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
            Play.Remains(Obj("FragmentMgr", single.transform, typeof(FragmentMgr)).GetComponent<FragmentMgr>());
            PrefabsInNetwork inNet = Obj("PrefabsInNetwork", single.transform, typeof(PrefabsInNetwork)).GetComponent<PrefabsInNetwork>();
            inNet.character_prefab_name = "Character";
            Play.InNetwork(inNet);
            Stations.NotInNetwork(Obj("PrefabsNotInNetwork", single.transform, typeof(PrefabsNotInNetwork)).GetComponent<PrefabsNotInNetwork>());
            return single;
        }

        /// <summary>The hero's animator states (idle the default): moving, falling and getting up, and the
        /// combo attacks of the "attack" state machine, each of which strikes with its action partway
        /// through and switches the body's hit box on for the swing. Getting up, being hit, an attack
        /// and rising from a revive go back to idle when their clips end.</summary>
        public static RuntimeAnimatorController HeroController()
        {
            var clips = new List<AnimationClip>();
            foreach (string state in new[] { "idle", "move", "run", "jump", "die", "revive" })
                clips.Add(new AnimationClip { name = state, length = 0.5f });
            foreach (string state in new[] { "fellDown:1", "beAttackedA:0.3", "beAttackedB:0.3" })
            {
                string[] named = state.Split(':');
                clips.Add(new AnimationClip { name = named[0], length = float.Parse(named[1], System.Globalization.CultureInfo.InvariantCulture) });
            }
            foreach (string attack in new[] { "attackA", "attackAA", "attackAAA", "attackAAAA" })
            {
                AnimationClip clip = new AnimationClip { name = "attack." + attack, length = 0.4f };
                clip.AddEvent(new AnimationEvent { functionName = "HeroDoAction", stringParameter = attack, time = 0.15f });
                clip.SetCurve("noumenon/damageObject", typeof(BoxCollider2D), "m_Enabled", Switch(0.15f, 0.3f));
                clips.Add(clip);
            }
            clips.AddRange(Play.HeroClips());
            var controller = new RuntimeAnimatorController("Character", clips.ToArray());
            foreach (string state in new[] { "fellDown", "beAttackedA", "beAttackedB", "attackA", "attackAA", "attackAAA", "attackAAAA", "drinkPotion", "activeItem", "trapped", "skill", "revive" })
                controller.AddTransition(state, "idle");
            return controller;
        }

        /// <summary>The hero: its body (with the hit box and dialog box), the shadow its feet stand on,
        /// and the parts of its appearance; it starts with the weapon and armour named here.</summary>
        static GameObject Character()
        {
            GameObject hero = Obj("Character", null, typeof(PhotonView), typeof(Rigidbody2D), typeof(Animator));
            hero.GetComponent<Animator>().runtimeAnimatorController = HeroController();
            hero.GetComponent<Rigidbody2D>().gravityScale = 0;
            // The body that is hit, and the hit box its attacks strike with.
            Transform noumenon = Obj("noumenon", hero.transform, typeof(BoxCollider2D), typeof(BodyCollideDetector)).transform;
            noumenon.GetComponent<BodyCollideDetector>().special_beAtkEffect = string.Empty;
            BoxCollider2D hitBox = Obj("damageObject", noumenon, typeof(BoxCollider2D), typeof(DamageInfo)).GetComponent<BoxCollider2D>();
            hitBox.isTrigger = true;
            hitBox.tag = "mDamage_collider";   // what enemies are hit by
            // Off but while an attack clip's curve switches it on.
            hitBox.enabled = false;
            hitBox.gameObject.tag = "mDamage_collider";
            hitBox.size = new Vector2(1.5f, 1f);
            hitBox.offset = new Vector2(0.75f, 0f);
            // Where its dialog box is shown.
            Obj("dialogBox", noumenon);
            Transform body = Obj("body", noumenon, typeof(SpriteRenderer)).transform;
            Transform head = Obj("head", body, typeof(SpriteRenderer)).transform;
            foreach (string part in new[] { "eyes", "faceFeature", "hair", "helmet" })
                Obj(part, head, typeof(SpriteRenderer));
            Obj("shoulderArmor", body, typeof(SpriteRenderer));
            Obj("clothes", body, typeof(SpriteRenderer));
            Obj("Lweapon", Obj("Lhand", noumenon, typeof(SpriteRenderer)).transform);
            Obj("Rweapon", Obj("Rhand", noumenon, typeof(SpriteRenderer)).transform);
            Obj("Lfoot", noumenon, typeof(SpriteRenderer));
            Obj("Rfoot", noumenon, typeof(SpriteRenderer));
            GameObject shadow = Obj("shadow", hero.transform, typeof(BoxCollider2D), typeof(MoveCollideDetector));
            shadow.tag = "hero_shadow";
            // The reach in which it finds a fallen teammate to revive.
            BoxCollider2D reach = Obj("checkAnotherHero", hero.transform, typeof(BoxCollider2D), typeof(HeroCheckAnotherHero)).GetComponent<BoxCollider2D>();
            reach.isTrigger = true;
            reach.size = new Vector2(2f, 1f);
            Hero h = hero.AddComponent<Hero>();
            hero.AddComponent<HeroAnim>();
            hero.AddComponent<HumanAppearance>();
            hero.AddComponent<Extra_DamageObject>();
            h.initial_hp_min = 100;
            h.initial_hp_max = 120;
            h.initial_attack = 10;
            h.initial_defence = 5;
            h.character_saving_effect_prefab = Play.SavingEffect();
            h.initialWeaponList = new List<string> { "Short_Sword" };
            h.initialArmorList = new List<string> { "Leather_Armor" };
            return hero;
        }

        /// <summary>A level's music, loaded when the level starts.</summary>
        static GameObject Music(string name, AudioCategory category)
        {
            AudioSyncLoad load = Obj(name).AddComponent<AudioSyncLoad>();
            load.aduioCategory_list = new List<AudioCategory> { category };
            load.audioClip_list = new List<AudioClip> { Resources.Load<AudioClip>("Audio/" + category) };
            return load.gameObject;
        }

        /// <summary>A weapon or armour lying in the stage: its body to pick it up by, its shadow, and
        /// what it puts on the hero who wears it.</summary>
        internal static GameObject Equip(string name, Equipment.EquipType type, Equipment.EquipCategory category)
        {
            GameObject go = Obj(name, null, typeof(PhotonView), typeof(DropEntity), typeof(Rigidbody2D));
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            Obj("noumenon", go.transform, typeof(SpriteRenderer), typeof(BoxCollider2D));
            // A hero standing on it may pick it up with the key.
            Obj("shadow", go.transform, typeof(BoxCollider2D), typeof(ItemCollideConfirmPickup)).GetComponent<BoxCollider2D>().isTrigger = true;
            Obj("item_effect", go.transform);   // the glow of an item lying in the stage (off in a bag)
            Equipment equip = go.AddComponent<Equipment>();
            equip.itemName = name;
            equip.index_str = name;
            equip.icon = Resources.Load<Sprite>("Equipment/" + name);
            equip.type = type;
            equip.category = category;
            equip.manual_intor = Build.Text(name.Replace('_', ' '));
            equip.itemNameForShow = Build.Text(name.Replace('_', ' '));
            equip.intro = Build.Text(name.Replace('_', ' '));
            equip.basicAttributes = new List<Solvenex.Equipment.EquipAttribute>
            {
                new Solvenex.Equipment.EquipAttribute { type = type == Solvenex.Equipment.EquipType.WEAPON ? Solvenex.Equipment.EquipAttributeType.ATTACK : Solvenex.Equipment.EquipAttributeType.DEFENCE, value = 5 },
            };
            equip.weaponAdditionAttributes = new List<Solvenex.Equipment.EquipAttribute>();
            equip.weaponCategory_of_additionAttributes = new List<Solvenex.Equipment.EquipCategory>();
            Stations.Item(go);
            if (type == Solvenex.Equipment.EquipType.WEAPON)
                equip.main_hand_prefab = Obj(name + "_hand", null, typeof(SpriteRenderer));
            else
                equip.clothes_sprite = Resources.Load<Sprite>("Equipment/" + name + "_clothes");
            return go;
        }

        static GameObject BagSystem() => Obj("BagSystem", null, typeof(PhotonView), typeof(BagSystem));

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
                tree.gameObject.SetActive(i < 3);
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
            Stations.Geniuses(mgr);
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
            LocalCoop(coop);
            Options(menu);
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
            record.player_sprite = new List<Sprite> { Resources.Load<Sprite>("UI/Record/player_1"), Resources.Load<Sprite>("UI/Record/player_2"), Resources.Load<Sprite>("UI/Record/player_3"), Resources.Load<Sprite>("UI/Record/player_4") };
            record.player_name = Obj("player_name", t).AddComponent<Image>();
            record.key_tips_ui_list = new List<KeyTipsUI> { KeyTips("confirm_tips", t, InputController.KeyType.PickUp), KeyTips("back_tips", t, InputController.KeyType.EXIT) };
            SelectedRecordUI selected = Obj("SelectedRecordUI", t, typeof(SelectedRecordUI)).GetComponent<SelectedRecordUI>();
            record.selectedUI = selected;
            Text("tips_str", selected.transform);
            selected.menu_list = new List<GameObject>();
            foreach (string entry in new[] { "delete", "back", "play" })
                selected.menu_list.Add(Obj("select", Text(entry, selected.transform).transform));
            selected.sameKeyTips = YesNo("SameKeyTips", selected.transform);
            return record;
        }

        /// <summary>The UI root of the genius scene: a grid for each genius tree, the 31 genius cells the
        /// keys move through (cell 31 is the finish entry), the texts and the death spirit's talk.</summary>
        public static GameObject GeniusUI() => Engine.BuildAsset(() =>
        {
            GameObject root = UIRoot(out Transform menu);
            // Its RPCs address it as UI_Root/GeniusUI.
            GeniusUI genius = Obj("GeniusUI", root.transform, typeof(GeniusUI)).GetComponent<GeniusUI>();
            Transform t = genius.transform;
            Text("soul", Obj("soul_text", t).transform);
            Text("level", Obj("level_text", t).transform);
            Transform intro = Obj("intro", t).transform;
            foreach (string name in new[] { "name", "intro", "price_text", "price" })
                Text(name, intro);
            Text("countdown_text", t);
            Obj("player_name", t).AddComponent<Image>();
            Transform ready = Obj("ReadyPlayerList", t).transform;
            for (int i = 0; i < 4; i++)
                Text("ready_text", Obj("player_" + i, ready).transform);
            genius.player_sprite_list = new List<Sprite> { Resources.Load<Sprite>("UI/Genius/player_1"), Resources.Load<Sprite>("UI/Genius/player_2"), Resources.Load<Sprite>("UI/Genius/player_3"), Resources.Load<Sprite>("UI/Genius/player_4") };
            Transform grids = Obj("genius_list", t).transform;
            genius.menu_list = new List<GameObject>();
            int[] firstCellOfGrid = { 0, 6, 18, 27, 31 };
            for (int g = 0; g < 4; g++)
            {
                Transform grid = Obj("tree_" + g, grids).transform;
                Obj("title", grid);
                for (int i = firstCellOfGrid[g]; i < firstCellOfGrid[g + 1]; i++)
                {
                    GeniusUnitUI cell = Obj("genius_" + i, grid, typeof(GeniusUnitUI)).GetComponent<GeniusUnitUI>();
                    cell.icon = Obj("icon", cell.transform).AddComponent<Image>();
                    cell.bg = Obj("bg", cell.transform).AddComponent<Image>();
                    cell.line = Obj("line", cell.transform).AddComponent<Image>();
                    cell.level_text = Text("level", cell.transform);
                    cell.icon_sprite = Resources.Load<Sprite>("UI/Genius/genius_" + i);
                    cell.question_sprite = Resources.Load<Sprite>("UI/Genius/question");
                    genius.menu_list.Add(cell.gameObject);
                }
            }
            GameObject finish = Obj("finish", t);
            finish.AddComponent<Image>();
            genius.menu_list.Add(Obj("select", finish.transform));
            genius.evilTalk = Obj("EvilTalk", t, typeof(EvilTalk)).GetComponent<EvilTalk>();
            Text("Text", genius.evilTalk.transform);
            genius.key_tips_ui_list = new List<KeyTipsUI> { KeyTips("confirm_tips", t, InputController.KeyType.PickUp), KeyTips("finish_tips", t, InputController.KeyType.EXIT) };
            genius.ready_tips_obj = Obj("ready_tips", t);
            Text("tips_text", genius.ready_tips_obj.transform);
            Text("countdown_text", genius.ready_tips_obj.transform);
            return root;
        });

        /// <summary>The tutorial's tip: the key and pad button for an action, and what it does.</summary>
        public static GameObject TutorUI() => Engine.BuildAsset(() =>
        {
            TutorUI tutor = Obj("TutorUI", null, typeof(RectTransform), typeof(TutorUI)).GetComponent<TutorUI>();
            GameObject key = Obj("keyboard_buttom", tutor.transform);
            Text("keyboard_text", key.transform);
            tutor.keyboard_image = key.AddComponent<Image>();
            tutor.joystick_image = Obj("joystick_buttom", tutor.transform).AddComponent<Image>();
            Text("do_text", tutor.transform);
            return tutor.gameObject;
        });

        /// <summary>The speech bubble a creature talks in, with the key that goes on.</summary>
        public static GameObject DialogBox()
        {
            DialogBox box = Obj("DialogBox", null, typeof(RectTransform), typeof(DialogBox)).GetComponent<DialogBox>();
            box.bgTransform = Obj("bg", box.transform, typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            Obj("content", box.transform, typeof(RectTransform), typeof(UnityEngine.UI.Text));
            KeyTips("KeyTips", box.transform, InputController.KeyType.PickUp).gameObject.AddComponent<RectTransform>();
            return box.gameObject;
        }

        /// <summary>A key tip: the key's icon and name, and what it does.</summary>
        public static KeyTipsUI KeyTips(string name, Transform parent, InputController.KeyType key)
        {
            KeyTipsUI tips = Obj(name, parent, typeof(KeyTipsUI)).GetComponent<KeyTipsUI>();
            tips.key = key;
            Text("tips_text", tips.transform);
            tips.keySpriteUI = Obj("key", tips.transform, typeof(KeySpriteUI)).GetComponent<KeySpriteUI>();
            tips.keySpriteUI.key_image = tips.keySpriteUI.gameObject.AddComponent<Image>();
            Text("key_name", tips.keySpriteUI.transform);
            return tips;
        }

        /// <summary>The UI root of the game scenes: the heroes' status panels, their revive overlays,
        /// the boss status, the stage name and the dialog layer.</summary>
        public static GameObject InGameUI() => Engine.BuildAsset(() =>
        {
            GameObject root = UIRoot(out Transform menu);
            // It stays from stage to stage until the next UI root takes its place (UIMgr.Awake).
            root.AddComponent<DontDestroyChangedScene>();
            UIMgr mgr = root.GetComponent<UIMgr>();
            Transform game = root.transform.Find("Game_Canvas");
            mgr.gameUICanvas = game;
            mgr.otherUICanvas = Obj("Other_Canvas", root.transform, typeof(Canvas)).transform;
            mgr.dialog_layer = Obj("dialog_layer", game).transform;
            Obj("character_info", Obj("GameUI", game, typeof(GameUI)).transform);
            Obj("ReviveUIMgr", game, typeof(ReviveUIMgr));
            GameObject boss = Obj("BossUICtrl", game, typeof(BossUICtrl));
            Anim(boss, "default");
            Obj("SkipTips", boss.transform, typeof(AnimSkip));
            Play.BossUI(boss);
            Obj("StageName", game, typeof(TextMeshProUGUI), typeof(StageName));
            Play.GameUI(game);
            Pause(menu);
            GameOver(menu, game);
            Stations.InGameUI(game);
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
            // It plays on unscaled time: a paused game (time stopped) still covers the screen to leave.
            Anim(cover, "empty", "cover>default@OnCover,LoadStage", "default", "change").updateMode = AnimatorUpdateMode.UnscaledTime;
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
