using System;
using System.IO;
using System.Linq;
using Solvenex;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Start.Tests;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The developers' and support tools, run as the start runs them: a returning record's run in
    /// StartStage, then the dev scene (or the support scene) loaded on top.
    /// </summary>
    public class JobsToolsTests
    {
        /// <summary>A fresh data folder with the returning save, and the start up to the hero in StartStage.</summary>
        static void ToStartStage()
        {
            Launch.WithSave("returning");
            Launch.Run(Launch.ToStartStage);
            Launch.Run("frames 900");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
        }

        /// <summary>Runs a test in StartStage with the given scene loaded on top; the world goes at the end.</summary>
        static void InStage(string scene, Action test, Action before = null)
        {
            ToStartStage();
            try
            {
                before?.Invoke();
                Program.Run("load " + scene);
                Program.Run("frames 10");
                test();
            }
            finally
            {
                foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
                    UnityEngine.Object.Destroy(go);
                Engine.Step();
            }
        }

        static DDSystem System => DDSystem.Instance;

        static int Count<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;

        /// <summary>F1 money, F2 souls, F7, F9, F10 item spawns, F4 a daily task, Alpha0 the DLC readout, F5 the stage picker.</summary>
        [Fact]
        public void HotkeysGiveMoneySoulsItemsAndTheReadout() => InStage("Dev", () =>
        {
            Hero hero = System.GetLocalPlayer();
            BagSystem bag = System.bagMgr.GetBagSystem(hero.NetId);
            int money = bag.GetMoney(), souls = bag.GetSoul();
            Program.Run("press F1");
            Program.Run("press F2");
            Assert.Equal(money + 100, bag.GetMoney());
            Assert.Equal(souls + 1000, bag.GetSoul());

            int props = Count<Props>(), equips = Count<Equipment>();
            Program.Run("press F7");    // a treasure
            Program.Run("press F9");    // a weapon
            Program.Run("press F10");   // an active prop
            Assert.Equal(props + 2, Count<Props>());
            Assert.Equal(equips + 1, Count<Equipment>());

            Program.Run("press F4");
            Assert.NotEmpty(DailyTaskMgr.Instance.GetLocalTaskList());

            Program.Run("press Alpha0");
            Assert.Contains("Owner DLC: False", GUI.drawn);
            Assert.Contains("DLC: Close", GUI.drawn);

            // The stage picker shows; the hotkeys' object is hidden while it is open.
            Program.Run("press F5");
            Assert.Equal(Vector3.zero, GameObject.Find("UI_Root/TestSceneUI(Clone)").transform.localPosition);
            Assert.Null(GameObject.Find("testThings"));
        });

        /// <summary>F3 kills every monster of the stage.</summary>
        [Fact]
        public void F3KillsTheStagesMonsters() => InStage("Dev", () =>
        {
            Monster[] monsters = System.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<Monster>();
            Assert.NotEmpty(monsters);
            Assert.All(monsters, m => Assert.True(m.IsAlive));
            Program.Run("press F3");
            Assert.All(monsters, m => Assert.False(m.IsAlive));
        });

        /// <summary>F11 and F12 switch the game's own DLC flag; the platform still answers not owned.</summary>
        [Fact]
        public void DlcSwitchKeysLeaveThePlatformAnswerNotOwned() => InStage("Dev", () =>
        {
            Program.Run("press F11");
            Assert.True(ContentUnlockCtrl.Instance.isCanPlayDLC);
            Assert.False(NetworkMgr.gameLobbyCtrl.IsCanPlayDLC);
            Program.Run("press F12");
            Assert.False(ContentUnlockCtrl.Instance.isCanPlayDLC);
            Assert.False(NetworkMgr.gameLobbyCtrl.IsCanPlayDLC);
        });

        /// <summary>The stage picker's confirm hands its stage to the stage jump, which sends the heroes through
        /// the stage's way out to it.</summary>
        [Fact]
        public void StagePickerJumpsThroughTheExitWay() => InStage("Dev", () =>
        {
            GameStage before = System.stageCtrl.cur_stage;
            Program.Run("press F5");
            Program.Run("send UI_Root/TestSceneUI(Clone) Comfirm");
            Program.Run("frames 14");   // the picker's and the jump's delays, a tenth of a second each
            Assert.Equal("level1_hall_1", before.exit_ways[0].to_scene_name);   // the way out leads to the chosen stage
            Program.Run("frames 300");
            Assert.Equal("level1_hall_1", SceneManager.GetActiveScene().name);
            Assert.Equal("level1_hall_1", System.stageCtrl.cur_stage.stageName);
            Assert.NotNull(System.GetLocalPlayer());
            Assert.Equal(60f, FPSChecker.Instance.AverageFPS, 1);   // the new stage starts the frame-rate checker
        });

        /// <summary>The picker's round field sets the game round only when it holds a number.</summary>
        [Fact]
        public void StagePickerSetsTheRoundOnlyForANumber() => InStage("Dev", () =>
        {
            int round = System.gameDataMgr.GetGameRound();
            Program.Run("press F5");
            Program.Run("enter UI_Root/TestSceneUI(Clone)/gameRound five");
            Program.Run("send UI_Root/TestSceneUI(Clone) SetGameMode");
            Assert.Equal(round, System.gameDataMgr.GetGameRound());
            Program.Run("enter UI_Root/TestSceneUI(Clone)/gameRound 5");
            Program.Run("send UI_Root/TestSceneUI(Clone) SetGameMode");
            Assert.Equal(5, System.gameDataMgr.GetGameRound());
        });

        static Genius[] ActiveGenius(RecordMgr record) =>
            Enumerable.Range(0, record.geniusMgr.transform.childCount).Select(i => record.geniusMgr.transform.GetChild(i))
                .Where(t => t.gameObject.activeSelf).SelectMany(t => t.GetComponentsInChildren<Genius>()).ToArray();

        static void TypeCode(string code)
        {
            Program.Run("send TestCheat ShowChestUI");
            Program.Run("enter UI_Root/CheatInput(Clone) " + code);
            Program.Run("send TestCheat CheckCode");
            Program.Run("send TestCheat HideChestUI");
        }

        /// <summary>"DontCheatMe" fills every talent, unlocks the locked items and fills the manual.</summary>
        [Fact]
        public void CheatCodeFillsTalentsItemsAndManual() => InStage("Dev", () =>
        {
            RecordMgr record = System.gameDataMgr.recordMgr_list[0];
            Assert.Contains(ActiveGenius(record), g => g.Level < g.MaxLevel);
            TypeCode("DontCheatMe");
            Assert.All(ActiveGenius(record), g => Assert.Equal(g.MaxLevel, g.Level));
            Assert.True(System.gameDataMgr.GetIsHadUnLockEntity("Slime"));
            Assert.True(System.manualDataMgr.monster_list["Slime"] > 0);
            Assert.True(System.manualDataMgr.boss_list["Evil_Earl_P3"] > 0);
            Assert.Contains("Short_Sword", System.manualDataMgr.equip_list);
        });

        /// <summary>A code is matched exactly: other text (here the right code in lower case) does nothing.</summary>
        [Fact]
        public void WrongCheatCodeDoesNothing() => InStage("Dev", () =>
        {
            RecordMgr record = System.gameDataMgr.recordMgr_list[0];
            int[] levels = ActiveGenius(record).Select(g => g.Level).ToArray();
            TypeCode("dontcheatme");
            Assert.Equal(levels, ActiveGenius(record).Select(g => g.Level).ToArray());
            Assert.False(System.gameDataMgr.GetIsHadUnLockEntity("Slime"));
            Assert.False(System.manualDataMgr.monster_list?.ContainsKey("Slime") == true);
        });

        /// <summary>"UnLockItem" unlocks the items alone, "FullLevel" fills the talents alone; the hotkeys are
        /// hidden while the code field is open.</summary>
        [Fact]
        public void EachCheatCodeDoesItsOwnPart() => InStage("Dev", () =>
        {
            RecordMgr record = System.gameDataMgr.recordMgr_list[0];
            Assert.False(System.gameDataMgr.GetIsHadUnLockEntity("Slime"));
            Program.Run("send TestCheat ShowChestUI");
            Assert.Null(GameObject.Find("testThings"));
            Program.Run("enter UI_Root/CheatInput(Clone) UnLockItem");
            Program.Run("send TestCheat CheckCode");
            Assert.True(System.gameDataMgr.GetIsHadUnLockEntity("Slime"));   // the scene's locked entity list
            Assert.Contains(ActiveGenius(record), g => g.Level < g.MaxLevel);
            Program.Run("enter UI_Root/CheatInput(Clone) FullLevel");
            Program.Run("send TestCheat CheckCode");
            Assert.All(ActiveGenius(record), g => Assert.Equal(g.MaxLevel, g.Level));
            Assert.False(System.manualDataMgr.monster_list?.ContainsKey("Slime") == true);
            Program.Run("send TestCheat HideChestUI");
            Assert.NotNull(GameObject.Find("testThings"));
        });

        /// <summary>F12 held for three seconds unlocks as the code does; released earlier, nothing.</summary>
        [Fact]
        public void HoldingF12MoreThanThreeSecondsUnlocks() => InStage("Dev", () =>
        {
            RecordMgr record = System.gameDataMgr.recordMgr_list[0];
            Program.Run("press F12 170");
            Assert.Contains(ActiveGenius(record), g => g.Level < g.MaxLevel);
            Program.Run("press F12 190");
            Assert.All(ActiveGenius(record), g => Assert.Equal(g.MaxLevel, g.Level));
        });

        /// <summary>The readout of the frames a second, drawn on the screen.</summary>
        [Fact]
        public void ShowFpsDrawsTheFrameRate() => InStage("Dev", () =>
        {
            Program.Run("frames 60");
            Assert.Contains("FPS: 60.00", GUI.drawn);
        });

        /// <summary>The support restore: the listed account's first record gets the listed round, the souls of its
        /// level and the whole manual, once.</summary>
        [Fact]
        public void RecoverRecordRestoresTheListedAccount() => InStage("Support", () =>
        {
            Assert.Equal(1, PlayerPrefs.GetInt("isHadRecoverRecord"));
            var record = SavedRecord();
            Assert.Equal(3L, Convert.ToInt64(record["gameRound"]));
            var genius = (System.Collections.Generic.Dictionary<string, object>)record["genius"];
            Assert.Equal(610L, Convert.ToInt64(genius["soul"]));   // level 10: 50*10 + 11*5*2
            Assert.True(System.manualDataMgr.monster_list["Slime"] > 0);
        });

        static System.Collections.Generic.Dictionary<string, object> SavedRecord() =>
            ((System.Collections.Generic.List<object>)((System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(GameDataPersistance.GetRecordData()))["record"])[0] as System.Collections.Generic.Dictionary<string, object>;

        /// <summary>A save that was restored once is not restored again.</summary>
        [Fact]
        public void RecoverRecordRestoresOnlyOnce() => InStage("Support",
            () => Assert.Equal(1L, Convert.ToInt64(SavedRecord()["gameRound"])),
            before: () => PlayerPrefs.SetInt("isHadRecoverRecord", 1));

        /// <summary>Another account is not in the list: nothing is restored and the flag stays unset.</summary>
        [Fact]
        public void RecoverRecordLeavesOtherAccounts()
        {
            Environment.SetEnvironmentVariable("STEAM_USER_ID", "2");
            try
            {
                InStage("Support", () => Assert.Equal(0, PlayerPrefs.GetInt("isHadRecoverRecord")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("STEAM_USER_ID", null);
            }
        }

        /// <summary>The trailer: the camera zooms in from 12 and shakes once under 5; then the monsters charge,
        /// the middle one at the heroes' middle, the others at the topmost and the lowest hero, and come near them.</summary>
        [Fact]
        public void TrailerZoomsInThenTheMonstersCharge() => InStage("Trailer1", () =>
        {
            Camera cam = Camera.main;
            Program.Run("frames 60");
            Assert.True(cam.orthographicSize < 12);
            Program.Run("frames 120");
            Assert.True(cam.orthographicSize < 5);
            Transform hero = System.GetLocalPlayer().transform;
            Transform middle = GameObject.Find("middle_monster_target").transform;
            Assert.Equal(hero.position.x, middle.position.x, 3);
            Assert.Same(hero, GameObject.Find("stage/entity/monster/trailer_monster_0").GetComponent<MonsterAI>().getAttackTarget());
            Assert.Same(middle, GameObject.Find("stage/entity/monster/trailer_monster_1").GetComponent<MonsterAI>().getAttackTarget());
            var monsters = new Transform[3];
            var far = new float[3];
            for (int i = 0; i < 3; i++)
            {
                monsters[i] = GameObject.Find("stage/entity/monster/trailer_monster_" + i).transform;
                far[i] = Vector2.Distance(monsters[i].position, monsters[i].GetComponent<MonsterAI>().getAttackTarget().position);
            }
            // A slime jumps back and forth as it goes: its nearest approach in the next 10 s counts.
            var near = (float[])far.Clone();
            for (int step = 0; step < 20; step++)
            {
                Program.Run("frames 30");
                for (int i = 0; i < 3; i++)
                    near[i] = Math.Min(near[i], Vector2.Distance(monsters[i].position, monsters[i].GetComponent<MonsterAI>().getAttackTarget().position));
            }
            for (int i = 0; i < 3; i++)
                Assert.True(near[i] < far[i] - 3f, "trailer_monster_" + i + " charges");
        });

        /// <summary>The goblin tank fires, waits a second, then is pushed left at 3.5 a second by the pushing goblins.</summary>
        [Fact]
        public void GoblinTankVideoPushesTheTankLeft() => InStage("VideoGoblinTank", () =>
        {
            Transform tank = GameObject.Find("goblin_tank").transform;
            Program.Run("frames 50");
            Assert.Equal(20f, tank.localPosition.x);
            Program.Run("frames 120");
            Assert.Equal(20f - 3.5f * 2, tank.localPosition.x, 0);
            Assert.True(GameObject.Find("goblin_tank/goblin_1").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("pushHeavily"));
        });

        /// <summary>The prisoners walk their scripted way, then are handed to their wandering AI.</summary>
        [Fact]
        public void PrisonerVideoHandsThePrisonersToTheirAi() => InStage("VideoPrisoner", () =>
        {
            NpcMoveAI first = GameObject.Find("prisoner_first").GetComponent<NpcMoveAI>();
            NpcMoveAI follow = GameObject.Find("prisoner_follow").GetComponent<NpcMoveAI>();
            Program.Run("frames 240");   // the first falls and slides back, the follower walks left
            Assert.True(first.transform.localPosition.x < 6 - 2);
            Assert.True(follow.transform.localPosition.x < 9 - 1.3f * 3);
            Program.Run("frames 480");   // the first: 0.5 + 1.5 + 6 + 3 s; the follower: 8.5 + 3 s
            Assert.True(first.enabled);
            Assert.True(follow.enabled);
        });

        /// <summary>The test start's loader, at the record slots (the run reset): its settings make a test run,
        /// the master counts this client's report, loads the first record and then the scene stored under
        /// "Test_SceneName", whose hero walks with the camera after him.</summary>
        [Fact]
        public void TestLoaderStartsATestRunInTheStoredScene()
        {
            Launch.WithSave("returning");
            Launch.Run(Launch.ToStartStage.Take(5).ToArray());   // the main menu, then Single player: the slots
            Program.Run("load TestLoad");
            Program.Run("frames 1200");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Assert.True(GameSettingMgr.singleton.isTest);
            Assert.Single(System.gameDataMgr.recordMgr_list);
            Transform hero = System.GetLocalPlayer().transform;
            float x = hero.position.x;
            Program.Run("press RightArrow 60");
            Program.Run("frames 60");
            Assert.True(hero.position.x > x + 2);
            Assert.Equal(hero.position.x, Camera.main.transform.position.x, 0);
        }

        /// <summary>The test settings turn the Debug output back on (the loading screen turns it off); the layer
        /// setter puts the hero's sprites on the entities' sorting layer; the file
        /// writer writes into the run's folder.</summary>
        [Fact]
        public void TestSettingsLogAndTheLayerSetter() => InStage("Dev", () =>
        {
            Assert.True(Debug.unityLogger.logEnabled);
            Assert.NotNull(GameObject.Find("TestGameSetting").GetComponent<MyDebugLogger>());
            Transform hero = System.GetLocalPlayer().transform;
            Assert.NotEqual("Entity", hero.Find("noumenon/body").GetComponent<SpriteRenderer>().sortingLayerName);
            Program.Run("send TestSetEntityLayer setEntityLayerForTarget");
            Assert.Equal("Entity", hero.Find("noumenon/body").GetComponent<SpriteRenderer>().sortingLayerName);
            // The file writer writes into this run's data folder, not the project's Assets.
            Program.Run("send TestGameSetting FileWirte");
            Assert.Contains("class TestFile", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Assets", "Sources", "test", "TestFile.cs")));
        });

        /// <summary>The scene walker's start hands its scene's football to the first hero, who keeps it at his
        /// feet until his attack kicks it away the way he faces.</summary>
        [Fact]
        public void SceneBatchStartHandsTheBallToTheFirstHero() => InStage("Dev", () =>
        {
            Hero hero = System.heros[0];
            Football ball = GameObject.Find("socker").GetComponentInChildren<Football>();
            Program.Run("send TestSceneBatch startTestBatch");
            Program.Run("frames 2");
            Assert.Same(ball, hero.football);
            Assert.Equal(hero.transform.position.x + 0.4f * hero.getDir(), ball.transform.position.x, 2);
            float dir = hero.getDir(), kept = ball.transform.position.x;
            Program.Run("press K");
            Program.Run("frames 120");
            Assert.False(hero.isKeepFootball);
            Assert.True((ball.transform.position.x - kept) * dir > 4f);   // 8 a second, slowing by 6 a second
        });

        /// <summary>The show join, from pads (pad 1 is the first hero's controller): two of the three buttons on a
        /// free pad do nothing; all three (X, Y, LB) join a hero on that pad with the next record; the same pad's
        /// A, B, LB take it out again, back to single player.</summary>
        [Fact]
        public void ShowJoinAddsAndRemovesAPadsHero() => InStage("Dev", () =>
        {
            try
            {
                Program.Run("pad 2 Action3+Action4");
                Program.Run("frames 10");
                Assert.Single(System.heros);
                Program.Run("pad 2 Action3+Action4+LeftBumper");
                Program.Run("frames 90");
                Assert.Equal(2, System.heros.Count);
                Assert.Equal(2, System.gameDataMgr.recordMgr_list.Count);
                Assert.Equal(2, GameSettingMgr.singleton.player_num);
                Assert.Equal(GameType.LocalMutilPlayer, GameSettingMgr.singleton.gameType);
                Assert.Equal(ControllerType.Controller_2, System.inputCtrl.input_map[1]);

                Program.Run("pad 2 Action1+Action2+LeftBumper");
                Program.Run("frames 10");
                Assert.Single(System.heros);
                Assert.Single(System.gameDataMgr.recordMgr_list);
                Assert.Equal(1, GameSettingMgr.singleton.player_num);
                Assert.Equal(GameType.SingelPlayer, GameSettingMgr.singleton.gameType);
                Assert.DoesNotContain(ControllerType.Controller_2, System.inputCtrl.input_map);
            }
            finally
            {
                foreach (InControl.InputDevice pad in InControl.InputManager.Devices.ToArray())
                    InControl.InputManager.DetachDevice(pad);
            }
        });

        /// <summary>Online, in a run of two starts (the other start's hero in the room): a local hero whose attack keeps
        /// being raised past what its gear and talents give is counted once a second; the red tip shows after the
        /// 100th mismatch, in Chinese only. Gives the tip shown after each number of seconds.</summary>
        static string[] CheatTipsAfter(GameLanguage language, bool online, params int[] seconds)
        {
            OtherStart other = online ? JobsOnlineTests.RunOfTwo() : null;
            if (!online)
                ToStartStage();
            try
            {
                GameSettingMgr.singleton.SpecialSetLanguage(language);   // as set in the main menu before the run
                Hero hero = System.GetLocalPlayer();
                var tips = new string[seconds.Length];
                for (int i = 0, second = 0; i < seconds.Length; i++)
                {
                    for (; second < seconds[i]; second++)
                    {
                        hero.PickUpRectfyProper();
                        hero.propertiesInspector.attack += 50;   // a memory editor raises the attack again
                        Program.Run("frames 60");
                    }
                    GameObject tip = UIMgr.Instance.sceneChange.transform.Find("TipsText").gameObject;
                    tips[i] = tip.activeInHierarchy ? tip.GetComponent<TMPro.TextMeshProUGUI>().text : "";
                }
                return tips;
            }
            finally
            {
                other?.Dispose();
                GameSettingMgr.singleton.SpecialSetLanguage(GameLanguage.English);
                foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
                    UnityEngine.Object.Destroy(go);
                Engine.Step();
            }
        }

        [Fact]
        public void CheatCheckerTipsAfterAHundredMismatches() =>
            Assert.Equal(new[] { "", "Cheating detected" }, CheatTipsAfter(GameLanguage.SimplifiedChinese, true, 98, 101));

        [Fact]
        public void CheatCheckerShowsNoTipOutsideChinese() => Assert.Equal(new[] { "" }, CheatTipsAfter(GameLanguage.English, true, 101));

        /// <summary>A hero alone (single player) is not checked.</summary>
        [Fact]
        public void CheatCheckerLeavesSinglePlayerAlone() => Assert.Equal(new[] { "" }, CheatTipsAfter(GameLanguage.SimplifiedChinese, false, 101));
    }
}
