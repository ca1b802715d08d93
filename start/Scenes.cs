using System.Collections.Generic;
using Photon;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The scenes of the game as their files would hold them, registered by name with the
    /// engine stand-in, which builds one when it is loaded.
    /// </summary>
    public static partial class Scenes
    {
        public const string First = "Loading";

        /// <summary>Registers the scenes and the prefabs (again after Engine.Reset).</summary>
        public static void Register()
        {
            SceneManager.Register("Loading", Loading);
            SceneManager.Register("Loading2MainMenu", Loading2MainMenu);
            SceneManager.Register("MainMenu", MainMenu);
            SceneManager.Register("LoadData", LoadData);
            SceneManager.Register("chapter0_scene1_dukeSecretRoom", Story1);
            SceneManager.Register("chapter2_scene1_tutor", Tutor);
            SceneManager.Register("LoadProfile", LoadProfile);
            SceneManager.Register("level1_hall_1", Hall);
            SceneManager.Register("GeniusUI", GeniusUI);
            SceneManager.Register("StartStage", StartStage);
            SceneManager.Register("Dev", Dev);
            SceneManager.Register("Support", Support);
            SceneManager.Register("TestLoad", TestLoad);
            SceneManager.Register("Trailer1", Trailer1);
            SceneManager.Register("VideoGoblinTank", VideoGoblinTank);
            SceneManager.Register("VideoPrisoner", VideoPrisoner);
            SceneManager.Register("StatisticUI", Statistics);
            SceneManager.Register("LoadPVPScene", LoadPVPScene);
            SceneManager.Register("pvp_survival_1", SurvivalArena);
            SceneManager.Register("pvp_wealthy_1", WealthyArena);
            SceneManager.Register("pvp_specialstatus_1", SpecialStatusArena);
            SceneManager.Register("LocalPVPStatisticUI", ArenaStatistics);
            SceneManager.Register("ChallengeStage", ChallengeStage);
            RegisterLobby();
            RegisterReconnect();
            RegisterDev();
            RegisterFinal();
            Prefabs.Register();
            SceneManager.Register(GoblinKingStageName, GoblinKingStage);
            SceneManager.Register(CaveStageName, CaveStage);
        }

        /// <summary>The first scene: the loading screen, the camera and the platform and network controllers.</summary>
        static void Loading()
        {
            Camera();

            GameObject lobby = View(Obj("NetworkGameLobbyCtrl"), 4);
            lobby.AddComponent<SteamGameLobbyCtrl>();
            lobby.AddComponent<PunGameLobbyCtrl>();
            lobby.AddComponent<SensitiveWordFilterCtrl>();
            Obj("DiscordController", lobby.transform, typeof(DiscordController));   // kept with the lobby controller
            GameObject play = Obj("TestSetPlay", null, typeof(TestSetPlay));
            Obj("ResolutionMgr", null, typeof(ResolutionMgr));
            // Watches the frame rate of the runs (stage changes start it).
            Obj("FPSChecker", null, typeof(FPSChecker));
            Obj("SteamScript", null, typeof(SteamScript));

            GameObject canvas = Obj("Canvas");
            VersionData version = Prefabs.Version(canvas);
            // The studio logo plays the clip whose end event starts the loading bar.
            GameObject logo = Obj("studio_logo", canvas.transform);
            Anim(logo, "studioLogo@LoadAnimEnd");
            GameObject loading = Obj("loading", canvas.transform);
            Anim(loading, "loading");
            loading.SetActive(false);
            GameObject progress = Obj("progress", canvas.transform);
            SyncSceneLoad load = logo.AddComponent<SyncSceneLoad>();
            load.versionData = version;
            load.loading = loading;
            load.loading_anim = logo;
            load.progress_obj = progress;
            load.progress_text = Obj("progress_text", progress.transform).AddComponent<TextMeshProUGUI>();
            load.progress_iamge = Obj("progress_image", progress.transform).AddComponent<Image>();
        }

        /// <summary>Loaded on top of the loading screen: the persistent system object and the UI texts.</summary>
        static void Loading2MainMenu()
        {
            GameObject ui = Obj("UI_Ctrl", null, typeof(NpcDialogCtrl), typeof(UITextCtrl), typeof(UIChangeLanguageCtrl));
            NpcDialogCtrl dialogs = ui.GetComponent<NpcDialogCtrl>();
            dialogs.start_player_dialog = Lines("Where am I?");
            dialogs.not_enough_money_dialog = Lines("I don't have enough money.");
            Data.Dialogs(dialogs);
            dialogs.wolf_pick_dialog = Lines("These paws can't pick that up.");
            UIChangeLanguageCtrl language = ui.GetComponent<UIChangeLanguageCtrl>();
            language.ui_mainMenu_list = PerLanguage(Prefabs.MainMenuUI());
            language.ui_inGame_list = PerLanguage(Prefabs.InGameUI());

            // Its Start finds the system object.
            View(Obj("CheatChecker"), 3).AddComponent<CheatChecker>();

            System();
            OnlineObjects();
        }

        /// <summary>The system object: DDSystem and the managers its Awake finds under it.</summary>
        static void System()
        {
            GameObject system = View(Obj("system"), 1);
            Transform t = system.transform;
            Stations.Attributes(Obj("AttributesMgr", t, typeof(AttributesMgr)).GetComponent<AttributesMgr>());
            Data.Appearance(Obj("HumanAppearanceDataMgr", t, typeof(HumanAppearanceDataMgr)).GetComponent<HumanAppearanceDataMgr>());
            Data.Coins(Obj("CoinMgr", t, typeof(CoinMgr)).GetComponent<CoinMgr>());
            Data.Supplies(Obj("SuppliesMgr", t, typeof(SuppliesMgr)).GetComponent<SuppliesMgr>());
            Data.Souls(Obj("SoulMgr", t, typeof(SoulMgr)).GetComponent<SoulMgr>());
            Data.Keys(Obj("KeyMgr", t, typeof(KeyMgr)).GetComponent<KeyMgr>());
            Obj("BagMgr", t, typeof(BagMgr)).GetComponent<BagMgr>().bagSystem_prefab = Resources.Load<GameObject>("BagSystem");
            foreach (string layer in new[] { "temp_props_layer", "temp_teammate_layer" })   // found by BagMgr.Start
                Obj(layer, t.Find("BagMgr"));
            ItemDropSys drop = Obj("ItemDropSys", t, typeof(ItemDropSys)).GetComponent<ItemDropSys>();
            drop.equip_dropSys = Obj("EquipmentDropSys", t, typeof(EquipmentDropSys)).GetComponent<EquipmentDropSys>();
            drop.potion_dropSys = Obj("PotionDropSys", t, typeof(PotionDropSys)).GetComponent<PotionDropSys>();
            drop.coin_dropSys = Obj("CoinDropSys", t, typeof(CoinDropSys)).GetComponent<CoinDropSys>();
            drop.props_dropSys = Obj("PropsDropSys", t, typeof(PropsDropSys)).GetComponent<PropsDropSys>();
            drop.supply_dropSys = Obj("SuppliesDropSys", t, typeof(SuppliesDropSys)).GetComponent<SuppliesDropSys>();
            drop.key_DropSys = Obj("KeyDropSys", t, typeof(KeyDropSys)).GetComponent<KeyDropSys>();
            GameObject data = Obj("GameDataMgr", t, typeof(GameDataMgr));
            GameDataMgr gameData = data.GetComponent<GameDataMgr>();
            gameData.recordMgr_prefab = Prefabs.RecordMgr();
            gameData.versionData = Object.FindObjectOfType<VersionData>();
            Obj("ProfileMgr", data.transform, typeof(ProfileMgr));
            Obj("AchievementMgr", t, typeof(AchievementMgr));
            Obj("DamageValueMgr", t, typeof(DamageValueMgr));
            Obj("SceneItemMgr", t, typeof(SceneItemMgr));
            Obj("PVPMgr", t, typeof(PVPMgr));
            // The UI calls sent to every client go through this view; it lives as long as the system.
            View(Obj("UIMessageRpcReceiver", t), 2).AddComponent<UIMessageRpcReceiver>();
            system.AddComponent<DDSystem>();
            system.AddComponent<DontDestroyChangedScene>();
        }

        /// <summary>The main menu: its controller spawns the menu's UI root.</summary>
        static void MainMenu()
        {
            Camera();
            Obj("MainMenuCtrl", null, typeof(MainMenuCtrl));
        }

        /// <summary>The record slots: its controller spawns the record UI root and starts loading the records.</summary>
        static void LoadData()
        {
            Camera();
            Obj("LoadDataCtrl", null, typeof(LoadDataCtrl)).GetComponent<LoadDataCtrl>().ui_record_list = PerLanguage(Prefabs.RecordUI());
        }

        /// <summary>The prologue of a new record (Story_1): the story animation, which can be skipped, then the tutorial.</summary>
        static void Story1()
        {
            Camera();
            Object.Instantiate(Prefabs.InGameUI());
            // The story plays on the object the end-of-story message is sent to.
            GameObject story = Obj("mainMenu", null, typeof(StoryMainMenuAnim));
            Obj("story_text", story.transform).SetActive(false);
            Anim(story, "storyAnim:10@AnimOver");
            Obj("Chapter0_SkipAnim", null, typeof(Chapter0_SkipAnim));
            EvilEarl();
        }

        /// <summary>Where a returning record starts: the first death's animation once, then the genius trees
        /// where the player spends souls and then starts the run.</summary>
        static void GeniusUI()
        {
            Camera();
            Obj("GeniusSceneCtrl", null, typeof(GeniusSceneCtrl)).GetComponent<GeniusSceneCtrl>().ui_genius_list = PerLanguage(Prefabs.GeniusUI());
            FirstDeathAnimCtrl death = Obj("firstDeathAnim", null, typeof(FirstDeathAnimCtrl)).GetComponent<FirstDeathAnimCtrl>();
            Anim(death.gameObject, "firstDeathAnim:3@AnimEnd");
            death.text_list = new List<GameObject>();
            for (int i = 0; i < (int)GameLanguage.None; i++)
            {
                GameObject text = Obj("text_" + (GameLanguage)i, death.transform);
                text.SetActive(false);
                death.text_list.Add(text);
            }
        }

        /// <summary>The first stage of a run: the stage with its entity layers, the controller that
        /// brings the heroes in and opens the gates, and the spawn points the heroes appear at.</summary>
        static void StartStage()
        {
            StageCamera();
            GameStage stage = Stage("StartStage", "Prison");

            // Two rooms, each with its gate and, past it, where the heroes come out in the hall; a
            // hero's shadow in a gate's way (opened once the heroes are up) takes them through.
            StartStageCtrl ctrl = Obj("StartStageCtrl", null, typeof(StartStageCtrl)).GetComponent<StartStageCtrl>();
            ctrl.room1_gate = Gate("room1_gate", stage.transform, new Vector3(8, 0, 0));
            ctrl.room1_gate_exit = Gate("room1_gate_exit", stage.transform, new Vector3(8, 12, 0));
            ctrl.room2_gate = Gate("room2_gate", stage.transform, new Vector3(-8, 0, 0));
            ctrl.room2_gate_exit = Gate("room2_gate_exit", stage.transform, new Vector3(-8, 12, 0));
            ctrl.gate_way_1 = GateWay("gate_way_1", stage.transform, new Vector3(8, 0, 0), ctrl, 1);
            ctrl.gate_way_2 = GateWay("gate_way_2", stage.transform, new Vector3(-8, 0, 0), ctrl, 2);
            // The heroes come into the hall walking up from the gates.
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.transform.position = new Vector3(8, 12, 0);
            entry.inputToMove = DIR.UP;
            stage.entry_way = entry;

            SpawnPoints();
            Stations.StartStage(stage);
            Play.StartStage(stage);
            ChallengeNpc(stage);
        }

        /// <summary>The tutorial a new record plays after the prologue: the heroes spawn with their
        /// weapon and armour, the tutorial's key tip shows, and the gate leads on to the hall.</summary>
        static void Tutor()
        {
            StageCamera();
            Object.Instantiate(Prefabs.InGameUI());
            GameStage stage = Stage("chapter2_scene1_tutor", "Tutorial");
            // The heroes come in walking from the left.
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.inputToMove = DIR.LEFT;
            stage.entry_way = entry;
            Obj("GameSceneChange", null, typeof(GameSceneChange));
            SpawnPoints();

            Chapter2_TutorPart1 tutor = Obj("TutorPart1", null, typeof(Chapter2_TutorPart1)).GetComponent<Chapter2_TutorPart1>();
            tutor.tutor_prefab = PerLanguage(Prefabs.TutorUI());
            tutor.camera_minX = -1000;
            tutor.camera_maxX = 1000;
            tutor.camera_minY = -24;

            Chapter2_StageChangeCtrl change = Obj("StageChangeCtrl", stage.transform, typeof(Chapter2_StageChangeCtrl)).GetComponent<Chapter2_StageChangeCtrl>();
            change.gate = Obj("gate", change.transform).transform;
            change.gate.position = new Vector3(6, 0, 0);
            change.gate_exit = Obj("gate_exit", change.transform).transform;
            change.gate_exit.position = new Vector3(30, 0, 0);
            GameObject way = View(Obj("gate_collider", change.transform), 5);
            way.transform.position = new Vector3(6, 0, 0);
            BoxCollider2D trigger = way.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            trigger.size = new Vector2(1, 4);
            way.AddComponent<Chapter2_StageGateCollider>();
            Stations.TutorStage(stage);
        }

        /// <summary>A stage camera: the camera control follows the heroes, the effects fade it.</summary>
        static GameObject StageCamera()
        {
            GameObject cam = Camera();
            Prefabs.ImageEffects(cam);
            cam.AddComponent<CameraEffectCtrl>();
            cam.AddComponent<CameraCtrl>();
            return cam;
        }

        /// <summary>A playable stage: its layers for heroes, monsters, items and effects.</summary>
        static GameStage Stage(string sceneName, string shownName)
        {
            GameStage stage = Obj("stage").AddComponent<GameStage>();
            stage.stageName = sceneName;
            stage.level = StageLevel.level_1;
            stage.stage_name = Text(shownName);
            stage.camera_min_x = -1000;
            stage.camera_max_x = 1000;
            stage.camera_min_y = -24;
            stage.exit_ways = new List<StageWay>();
            stage.entry_way_objects = new List<StageWayObjects>();
            Transform entity = Obj("entity", stage.transform).transform;
            foreach (string layer in new[] { "hero", "monster", "other", "item", "effect", "props", "temp_objs" })
                Obj(layer, entity);
            return stage;
        }

        /// <summary>The eight points the heroes spawn at, in two rows of four left of the first room's gate (an
        /// online party of two takes the first of each row).</summary>
        static void SpawnPoints()
        {
            Transform spawn = Obj("PlayerSpawnPosition", null, typeof(SpawnPlayer)).transform;
            for (int i = 0; i < 8; i++)
                Obj("spawn_" + i, spawn).transform.position = new Vector3(2 * (i % 4), i < 4 ? 0 : 2, 0);
        }

        static Animator Gate(string name, Transform parent, Vector3 position)
        {
            GameObject gate = Obj(name, parent);
            gate.transform.position = position;
            return Anim(gate, "closed", "open");
        }

        static BoxCollider2D GateWay(string name, Transform parent, Vector3 position, StartStageCtrl ctrl, int room)
        {
            GameObject way = Obj(name, parent);
            way.transform.position = position;
            BoxCollider2D trigger = way.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            trigger.size = new Vector2(1, 4);
            trigger.enabled = false;
            StartStageGateCollide collide = way.AddComponent<StartStageGateCollide>();
            collide.startStageCtrl = ctrl;
            collide.room_index = room;
            return trigger;
        }

        /// <summary>Every scene has its main camera, which the camera control moves.</summary>
        static GameObject Camera()
        {
            GameObject cam = Obj("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<UnityEngine.Camera>().orthographic = true;
            return cam;
        }
    }
}
