using System.Collections.Generic;
using Solvenex;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The developers' scene, loaded on top of a running game (`load Dev`) as the editor adds a test
    /// scene: the hotkeys, the cheat codes, the stage jump, the frame-rate readout and the save
    /// restore. None of it is on the player's path.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The stage jump's list: the stages the start has.</summary>
        static readonly string[] DevStages = { "level1_hall_1", "StartStage" };

        static void Dev()
        {
            Obj("testThings", null, typeof(TestThings));

            TestScene jump = View(Obj("Test_Scene"), 5).AddComponent<TestScene>();
            jump.isTestScene = true;
            jump.test_scene = DevStages[0];
            jump.gameLevel = StageLevel.level_1;
            jump.gameType = StageType.Normal;

            TestCheat cheat = Obj("TestCheat", null, typeof(TestCheat)).GetComponent<TestCheat>();
            cheat.lockEntityList = new List<string> { "Slime" };

            Obj("ShowFPS", null, typeof(ShowFPS));

            // The test start's settings: Debug output back on (the loading screen turns it off), and
            // its file writer aimed at a folder of this run instead of the project's Assets.
            TestGameSetting setting = Obj("TestGameSetting", null, typeof(TestGameSetting)).GetComponent<TestGameSetting>();
            setting.isEnableLog = true;
            setting.isTest = false;   // loaded over a run: its test settings are not applied
            setting.file_path = global::System.IO.Path.Combine(Application.persistentDataPath, "Assets", "Sources", "test");
            global::System.IO.Directory.CreateDirectory(setting.file_path);   // the project's folder existed

            // The other helpers a test scene holds: the scene walker, the show join, the old UNet
            // stage jump, the layer setter (aimed at the hero), and the editor's markers.
            Obj("TestSceneBatch", null, typeof(TestSceneBatch));
            // The scene walker's test scene holds a football (`socker`, the ball a child) that its start
            // hands to the first hero; it lies below the hall, off every path, until then.
            GameObject socker = Obj("socker");
            socker.transform.position = new Vector3(0f, -30f, 0f);
            Obj("football", socker.transform, typeof(Football), typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().isTrigger = true;
            Obj("TestJoinPlayerForShow", null, typeof(TestJoinPlayerForShow));
            Obj("TestSceneInNet", null, typeof(TestSceneInNet)).GetComponent<TestSceneInNet>().isTestScene = true;
            TestSetEntityLayer layer = Obj("TestSetEntityLayer", null, typeof(TestSetEntityLayer)).GetComponent<TestSetEntityLayer>();
            layer.target = DDSystem.Instance.GetLocalPlayer()?.gameObject;
            layer.layer_name = "Entity";
            Obj("TestInitialStageLib", null, typeof(TestInitialStageLib));
            Obj("TestInitialStageListFile", null, typeof(TestInitialStageListFile));
            Obj("TestSetStagePrefab", null, typeof(TestSetStagePrefab));
            Obj("TestRebindPrefab", null, typeof(TestRebindPrefab));
            Obj("GamePlayTimeChecker", null, typeof(GamePlayTimeChecker));

            // A test stage's way out, which the stage jump sends the heroes through (the start's
            // stages have none of their own yet).
            GameStage stage = Object.FindObjectOfType<GameStage>();
            if (stage != null && stage.exit_ways.Count == 0)
            {
                StageWay exit = Obj("dev_exit_way", null, typeof(StageWay)).GetComponent<StageWay>();
                exit.inputToMove = DIR.RIGHT;
                stage.exit_ways.Add(exit);
            }
        }

        /// <summary>The test start's loader (`load TestLoad`): the master counts the loaded clients, loads
        /// the records for the test and then the scene the editor's picker stored under
        /// "Test_SceneName" (StartStage here).</summary>
        static void TestLoad()
        {
            PlayerPrefs.SetString("Test_SceneName", "StartStage");
            TestGameSetting setting = Obj("TestGameSetting", null, typeof(TestGameSetting)).GetComponent<TestGameSetting>();
            setting.file_path = global::System.IO.Path.Combine(Application.persistentDataPath, "Assets", "Sources", "test");
            // The test run its Awake sets: one player on the keyboard, the first record, PVE.
            setting.gameType = GameType.SingelPlayer;
            setting.gameMode = GameMode.PVE;
            setting.player_num = 1;
            setting.type_list = new List<ControllerType> { ControllerType.Controller_1 };
            setting.player_record_index = new List<int> { 0 };
            View(Obj("TestLoadScene"), 6).AddComponent<TestLoadScene>();
        }

        /// <summary>The support scene (`load Support`): the save restore for the accounts support listed,
        /// here account 1 (76561197960265729, the stand-in's Steam user unless STEAM_USER_ID names another), whose first record it restores
        /// to round 3 with the souls of level 10 and the whole manual.</summary>
        static void Support()
        {
            RecoverRecord recover = Obj("RecoverRecord", null, typeof(RecoverRecord)).GetComponent<RecoverRecord>();
            recover.lockEntityList = new List<string> { "Slime" };
            recover.recoverRecordData_list = new List<RecoverRecordData>
            {
                new RecoverRecordData { steam_id = 76561197960265729UL, record_index = 1, gameRound = 3, nightmare_gameRound = 0, level = 10, isUnlockAllManual = true },
            };
        }

        /// <summary>The developers' prefabs the dev objects load (registered before the game's prefabs, which
        /// take the place of the item prefab here once it is made there).</summary>
        internal static void RegisterDev()
        {
            Resources.Register("UI/Game/CheatInput", () => Obj("CheatInput", null, typeof(RectTransform), typeof(InputField)));
            Resources.Register("UI/TestSceneUI", TestSceneUI);
            // The treasure the F7 key spawns (the start's props data; F10's active prop is Play's hunter trap).
            Resources.Register(Props.TreasureCategory.ShieldArmlet.ToString(), () => DevProp(Props.TreasureCategory.ShieldArmlet.ToString(), Props.PropsType.Passive));
        }

        static GameObject DevProp(string name, Props.PropsType type)
        {
            GameObject go = Obj(name, null, typeof(PhotonView));
            Obj("noumenon", go.transform, typeof(SpriteRenderer), typeof(BoxCollider2D));
            Obj("shadow", go.transform, typeof(BoxCollider2D));
            Props props = go.AddComponent<Props>();
            props.itemName = name;
            props.index_str = name;
            props.props_type = type;
            props.itemNameForShow = Text(name);
            props.intro = Text(name);
            props.icon = Resources.Load<Sprite>("Props/" + name);
            return go;
        }

        /// <summary>The stage picker: the stage, level and type lists, the boss and level filters and the round field.</summary>
        static GameObject TestSceneUI()
        {
            GameObject root = Obj("TestSceneUI", null, typeof(RectTransform));
            TestSceneUI ui = root.AddComponent<TestSceneUI>();
            ui.scenedropDown = DevDropdown("scene", root.transform);
            ui.leveldropDown = DevDropdown("level", root.transform);
            ui.typedropDown = DevDropdown("type", root.transform);
            ui.isBossToggle = Obj("isBoss", root.transform, typeof(Toggle)).GetComponent<Toggle>();
            ui.isLevelToggle = Obj("isLevel", root.transform, typeof(Toggle)).GetComponent<Toggle>();
            ui.gameRoundText = Obj("gameRound", root.transform, typeof(InputField)).GetComponent<InputField>();
            ui.scene_name_list = new List<TestSceneUI.SceneData>();
            foreach (string stage in DevStages)
                ui.scene_name_list.Add(new TestSceneUI.SceneData { scene_name = stage, level = StageLevel.level_1, type = StageType.Normal });
            return root;
        }

        static Dropdown DevDropdown(string name, Transform parent)
        {
            Dropdown dropdown = Obj(name, parent, typeof(Dropdown)).GetComponent<Dropdown>();
            dropdown.captionText = Obj("Label", dropdown.transform, typeof(Text)).GetComponent<Text>();
            return dropdown;
        }
    }
}
