using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Json = MiniJSON.Json;

namespace Start.Tests
{
    /// <summary>
    /// Saving, the record slots, the talent tree and the end of a round, run from the start
    /// with keys, on saves written before the run as a previous run would have left them.
    /// </summary>
    public class JobsSaveTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "jobs-save-" + Guid.NewGuid().ToString("N"));

        public JobsSaveTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Environment.SetEnvironmentVariable("STEAM_USER_ID", null);
        }

        public void Dispose()
        {
            Program.Shutdown();
            foreach (InControl.InputDevice pad in InControl.InputManager.Devices.ToArray())
                InControl.InputManager.DetachDevice(pad);
            Environment.SetEnvironmentVariable("STEAM_USER_ID", null);
        }

        // ---- saves as files ----

        static Dictionary<string, object> Slot(string time, int level = 0, int soul = 0, int round = 1, bool first = false) => new Dictionary<string, object>
        {
            ["gameRound"] = round, ["isFirstTime"] = first, ["isGameRoundUp"] = false, ["time"] = time,
            ["unLockEquip"] = new List<object>(), ["unLockProps"] = new List<object>(), ["unLockEntity"] = new List<object>(),
            ["DifficultyMode"] = 0, ["isFirstDeath"] = false,
            ["genius"] = new Dictionary<string, object>
            {
                ["level"] = level, ["soul"] = soul,
                ["tree_list"] = Enumerable.Range(0, 4).Select(i => (object)new Dictionary<string, object> { ["isUnLock"] = i < 3 || round >= 2, ["genius_list"] = new List<object>() }).ToList(),
            },
        };

        static string Record(string account, params Dictionary<string, object>[] slots)
        {
            var list = slots.Cast<object>().ToList();
            while (list.Count < 4)
                list.Add(Slot("1970/01/01 00:00", first: true));
            return Json.Serialize(new Dictionary<string, object> { ["record"] = list, ["playerID"] = "Steam_" + account });
        }

        void WriteLocal(string record) =>
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), Json.Serialize(new Dictionary<string, object>
            {
                ["int"] = new Dictionary<string, object>(), ["float"] = new Dictionary<string, object>(),
                ["string"] = new Dictionary<string, object> { ["data"] = record },
            }));

        string CloudPath(string account) => Path.Combine(dir, "SteamRemoteStorage", account, "lc_game_data");

        void WriteCloud(string account, string record)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CloudPath(account)));
            File.WriteAllText(CloudPath(account), record);
        }

        static List<object> Slots(string record) => (List<object>)((Dictionary<string, object>)Json.Deserialize(record))["record"];
        static Dictionary<string, object> SlotOf(string record, int i) => (Dictionary<string, object>)Slots(record)[i];
        static Dictionary<string, object> GeniusOf(string record, int i) => (Dictionary<string, object>)SlotOf(record, i)["genius"];
        static string PlayerOf(string record) => Convert.ToString(((Dictionary<string, object>)Json.Deserialize(record))["playerID"]);

        string Local() => Json.Deserialize(File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json"))) is Dictionary<string, object> d
            ? Convert.ToString(((Dictionary<string, object>)d["string"])["data"]) : null;
        string Cloud(string account = "1") => File.ReadAllText(CloudPath(account));

        // ---- the run ----

        /// <summary>A new run of the program, as the account given: the loading screen to the title screen.</summary>
        static void Launch(string account = null)
        {
            Program.Shutdown();   // the last run's objects go, as when a run ends
            Environment.SetEnvironmentVariable("STEAM_USER_ID", account);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Run("frames 600");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        static void Run(params string[] commands)
        {
            foreach (string c in commands)
                Program.Run(c);
        }

        /// <summary>Any key, Single player: the record slots.</summary>
        static void ToRecordSlots()
        {
            Run("press Return", "frames 30", "press Return", "frames 600");
            Assert.Equal("LoadData", SceneManager.GetActiveScene().name);
        }

        /// <summary>The first slot, play: a returning record goes to the talent trees.</summary>
        static void ToTalents()
        {
            ToRecordSlots();
            Run("press Return", "frames 30", "press Return", "frames 600");
            Assert.Equal("GeniusUI", SceneManager.GetActiveScene().name);
        }

        /// <summary>Quits as the player would: the system saves on quitting.</summary>
        static void Quit()
        {
            Application.Quit();
            Engine.Step();
            Program.Shutdown();
        }

        /// <summary>Engine.Reset ends other tests' runs without OnDestroy, so their managers stay subscribed
        /// to the game's event hubs; a program's run never leaves them there.</summary>
        static void ForgetObserversOfEndedRuns(Subject subject)
        {
            var observers = (List<Observer>)typeof(Subject).GetField("observers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(subject);
            observers.RemoveAll(o => o is UnityEngine.Object u && u == null);
        }

        static GeniusMgr Talents() => DDSystem.Instance.gameDataMgr.recordMgr_list[0].geniusMgr;

        // ---- job: automatic save (PlayerPrefs and cloud) ----

        [Fact]
        public void PlayingASlotAndQuittingSavesItLocallyAndToTheCloud()
        {
            Launch();
            ToRecordSlots();
            Run("press Return", "frames 30", "press Return", "frames 300");   // a fresh slot: the prologue
            Assert.Equal("chapter0_scene1_dukeSecretRoom", SceneManager.GetActiveScene().name);
            Quit();

            Assert.NotEqual("1970/01/01 00:00", SlotOf(Local(), 0)["time"]);
            Assert.Equal("1970/01/01 00:00", SlotOf(Local(), 1)["time"]);
            Assert.Equal(Local(), Cloud());
            Assert.Equal("Steam_1", PlayerOf(Local()));
        }

        [Fact]
        public void LoadingMergesLocalAndCloudSlotBySlotByDate()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", level: 3), Slot("2026/12/01 09:00", level: 1)));
            WriteCloud("1", Record("1", Slot("2026/12/05 20:00", level: 2), Slot("2026/12/12 09:00", level: 4)));
            Launch();
            ToRecordSlots();
            Quit();

            Assert.Equal(3L, GeniusOf(Local(), 0)["level"]);   // this machine played slot 0 last
            Assert.Equal(4L, GeniusOf(Local(), 1)["level"]);   // the cloud has slot 1 played later elsewhere
            Assert.Equal(Local(), Cloud());
        }

        [Fact]
        public void AnotherAccountNeverOverwritesTheSaveOfTheFirst()
        {
            string mine = Record("1", Slot("2026/12/10 20:00", level: 3, soul: 30));
            WriteLocal(mine);
            WriteCloud("1", mine);

            Launch("2");
            ToRecordSlots();
            Quit();
            Assert.Equal("Steam_2", PlayerOf(Local()));
            Assert.Equal(0L, GeniusOf(Local(), 0)["level"]);     // the second account starts with blank slots
            Assert.Equal(mine, Cloud("1"));                      // and the first account's cloud copy stays

            Launch("1");
            ToRecordSlots();
            Quit();
            Assert.Equal("Steam_1", PlayerOf(Local()));
            Assert.Equal(3L, GeniusOf(Local(), 0)["level"]);     // back from its cloud copy
        }

        [Fact]
        public void ARecordOfAnotherIdInMemoryIsNotSavedOver()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", soul: 100)));
            Launch();
            ToTalents();
            GameDataPersistance.SetRecordData(Record("9", Slot("2026/12/11 20:00", soul: 7)));
            DDSystem.Instance.gameDataMgr.SaveData();

            Assert.Equal(7L, GeniusOf(GameDataPersistance.GetRecordData(), 0)["soul"]);
        }

        // ---- job: record slots ----

        [Fact]
        public void DeletingASlotResetsItInBothCopies()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", level: 3), Slot("2026/12/11 20:00", level: 2)));
            Launch();
            ToRecordSlots();
            // The first slot; from "play" left twice to "delete"; the question, "yes".
            Run("press Return", "frames 10", "press LeftArrow", "press LeftArrow", "press Return", "frames 5", "press RightArrow", "press Return", "frames 30");

            Assert.True((bool)SlotOf(Local(), 0)["isFirstTime"]);
            Assert.Equal(0L, GeniusOf(Local(), 0)["level"]);
            Assert.Equal(2L, GeniusOf(Local(), 1)["level"]);
            Assert.Equal(Local(), Cloud());
        }

        [Fact]
        public void AnsweringNoToTheDeleteQuestionKeepsTheSlot()
        {
            string before = Record("1", Slot("2026/12/10 20:00", level: 3));
            WriteLocal(before);
            Launch();
            ToRecordSlots();
            Run("press Return", "frames 10", "press LeftArrow", "press LeftArrow", "press Return", "frames 5", "press Return", "frames 30");

            Assert.Equal(3L, GeniusOf(GameDataPersistance.GetRecordData(), 0)["level"]);
            Assert.Equal("LoadData", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void WipingEveryRecordFromTheGameSettingsResetsAllFourSlots()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", level: 3), Slot("2026/12/11 20:00", level: 2)));
            Launch();
            // Options, game settings, up to the last row (delete records), "yes".
            Run("press Return", "frames 30", "press DownArrow", "press DownArrow", "press DownArrow", "press Return", "frames 60",
                "press Return", "frames 60", "press UpArrow", "press Return", "frames 10", "press RightArrow", "press Return", "frames 30");

            string wiped = Local().Replace("}}{", "}},{");
            Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(0L, GeniusOf(wiped, i)["level"]));
            Assert.Equal(Local(), Cloud());
        }

        // ---- job: talent tree ----

        [Fact]
        public void SpendingSoulsOnATalentThenSacrificingTheRestStartsTheRun()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", soul: 100)));
            Launch();
            ToTalents();
            Run("press LeftArrow", "press Return", "frames 5", "press Return", "frames 5");   // the first talent, twice: 10, then 20 + 1 x 2
            Assert.Equal(2, Talents().level);
            Assert.Equal(68, Talents().SoulNum);

            Run("press Escape", "press Return", "frames 900");   // finish: the rest is sacrificed
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Assert.Equal(0L, GeniusOf(GameDataPersistance.GetRecordData(), 0)["soul"]);
            Assert.Equal(2L, GeniusOf(GameDataPersistance.GetRecordData(), 0)["level"]);
            // The start stage's checkpoint: a profile saved, not to be continued until the next stage.
            var profile = (Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(PlayerPrefs.GetString("profile")))["profile"];
            Assert.False((bool)profile["isCanLoadProfile"]);
            Assert.NotEqual("1970/01/01 00:00", profile["time"]);
        }

        [Fact]
        public void ATalentIsRefusedWhenSoulsAreShort()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", soul: 9)));
            Launch();
            ToTalents();
            Run("press LeftArrow", "press Return", "frames 5");

            Assert.Equal(0, Talents().level);
            Assert.Equal(9, Talents().SoulNum);
        }

        [Fact]
        public void TheFourthTreeIsOpenInRoundTwoOnly()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", soul: 100, round: 2), Slot("2026/12/10 20:00", soul: 100)));
            Launch();
            ToTalents();
            Run("press Escape", "press RightArrow", "press Return", "frames 5");   // from finish right: the fourth tree
            Assert.Equal(1, Talents().transform.GetChild(3).GetChild(0).GetComponent<Genius>().Level);

            Launch();
            ToRecordSlots();
            Run("press DownArrow", "press Return", "frames 30", "press Return", "frames 600");   // the round-1 slot
            Assert.False(Talents().transform.GetChild(3).gameObject.activeSelf);
            Run("press Escape", "press RightArrow", "press Return", "frames 5");   // right from finish stays in the first trees
            Assert.Equal(0, Talents().level);
        }

        /// <summary>The keyboard and a pad take seats, Start: the record slots for two local players.</summary>
        static void ToRecordSlotsForTwo()
        {
            Run("press Return", "frames 30", "press DownArrow", "frames 10", "press Return", "frames 30", "press Return", "frames 60",
                "press Space", "frames 10", "pad 1 LeftBumper", "frames 10", "press Return", "frames 600");
            Assert.Equal("LoadData", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TwoLocalPlayersClaimDifferentSlotsAndTakeTurnsOnTheTrees()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", soul: 100), Slot("2026/12/10 20:00", soul: 50)));
            Launch();
            ToRecordSlotsForTwo();
            Run("press Return", "frames 30", "press Return", "frames 60");       // the keyboard player plays slot 0
            Run("pad 1 LeftTrigger", "frames 30");                              // slot 0 is taken: no popup for the pad
            Assert.Equal("LoadData", SceneManager.GetActiveScene().name);
            Run("pad 1 DPadDown", "frames 10", "pad 1 LeftTrigger", "frames 30", "pad 1 LeftTrigger", "frames 600");
            Assert.Equal("GeniusUI", SceneManager.GetActiveScene().name);
            var records = DDSystem.Instance.gameDataMgr.recordMgr_list;
            Assert.Equal(new[] { 0, 1 }, records.Select(r => r.record_index).ToArray());

            Run("pad 1 DPadLeft", "frames 5", "pad 1 LeftTrigger", "frames 5");   // not the pad's turn
            Run("press LeftArrow", "press Return", "frames 5", "press Escape", "press Return", "frames 300");
            Assert.Equal((1, 0), (records[0].geniusMgr.level, records[0].geniusMgr.SoulNum));
            Assert.Equal((0, 50), (records[1].geniusMgr.level, records[1].geniusMgr.SoulNum));

            Run("press LeftArrow", "press Return", "frames 5");                  // now the keyboard is ignored
            Run("pad 1 DPadLeft", "frames 5", "pad 1 LeftTrigger", "frames 5");
            Assert.Equal((1, 40), (records[1].geniusMgr.level, records[1].geniusMgr.SoulNum));
        }

        // ---- job: game over and statistics ----

        /// <summary>A returning record's run: from the start stage's hall through its way out into the
        /// next stage, a hall of the first level; what the hero does first in the start stage, if given.</summary>
        static Hero ToTheFirstLevelsHall(Action<Hero> first = null)
        {
            Start.Tests.Launch.WithSave("returning");
            Run(Start.Tests.Launch.ToStartStage);
            Run("frames 900");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Hero hero = DDSystem.Instance.GetLocalPlayer();
            first?.Invoke(hero);
            for (int i = 0; i < 10 && hero.transform.position.y < 10f; i++)
                Run("press RightArrow 20");     // through the first room's gate into the hall
            for (int i = 0; i < 40 && SceneManager.GetActiveScene().name == "StartStage"; i++)
                Run("press RightArrow 20");     // along the hall to its way out
            Run("frames 300");
            Assert.Equal("level1_hall_1", SceneManager.GetActiveScene().name);
            return DDSystem.Instance.GetLocalPlayer();
        }

        static bool CanContinue() =>
            (bool)((Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(GameDataPersistance.GetProfile()))["profile"])["isCanLoadProfile"];

        /// <summary>One step of the arrow keys towards target (depth first); false once the hero stands on it.</summary>
        static bool StepTowards(Hero hero, Transform target)
        {
            Vector3 d = target.position - hero.transform.position;
            if (Mathf.Abs(d.y) > 0.2f)
                Run(d.y > 0 ? "press UpArrow 3" : "press DownArrow 3");
            else if (Mathf.Abs(d.x) > 0.2f)
                Run(d.x > 0 ? "press RightArrow 3" : "press LeftArrow 3");
            else
                return false;
            return true;
        }

        /// <summary>The hero stands over the first level hall's spear trap until its strikes take
        /// all its life; the run goes on while life is left; at zero the game is over: the statistics
        /// card of the one player, then the talents.</summary>
        [Fact]
        public void AHeroKilledByTheHallsSpearTrapEndsTheRunWithItsCardThenTheTalents()
        {
            Hero hero = ToTheFirstLevelsHall();
            Assert.True(CanContinue());                    // the stage's checkpoint: a run to continue
            Transform trap = GameObject.Find("spear_trap").transform;
            bool hurtButGoingOn = false;
            for (int i = 0; i < 400 && hero.IsAlive; i++)
            {
                if (!StepTowards(hero, trap))
                    Run("frames 10");           // standing over it while its spears strike every 3 s
                hurtButGoingOn |= hero.IsAlive && hero.propertiesInspector.CurrentHp < hero.propertiesInspector.maxHp && !UIMgr.Instance.gameOverMenu.isGameOver;
            }
            Assert.True(hurtButGoingOn, "a strike took life and the run went on");
            Assert.False(hero.IsAlive);
            Assert.Equal(0, hero.propertiesInspector.CurrentHp);
            Run("frames 600");
            Assert.True(UIMgr.Instance.gameOverMenu.isGameOver);
            Assert.False(CanContinue());                   // a run that is over can't be continued
            Run("press Return", "frames 600");
            Assert.Equal("StatisticUI", SceneManager.GetActiveScene().name);
            Run("frames 120");
            var cards = UIMgr.Instance.statisticsUI.personal_data_list;
            // One card, the one player's: the life the spears took (counted up to the life left after each blow), the time played.
            Assert.InRange(int.Parse(cards[0].transform.Find("received_damage/received_damage").GetComponent<TMPro.TextMeshProUGUI>().text), 1, hero.propertiesInspector.maxHp);
            Assert.NotEqual("", cards[0].transform.Find("time/time").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.False(cards[1].gameObject.activeSelf);
            Run("press Return", "frames 600");
            Assert.Equal("GeniusUI", SceneManager.GetActiveScene().name);
        }

        /// <summary>The broad sword the hero takes up in the start stage and carries into the next
        /// stage is its weapon again when the saved run is continued from the title menu.</summary>
        [Fact]
        public void TheBroadSwordCarriedIntoTheNextStageIsTheHerosWeaponAfterAContinue()
        {
            ToTheFirstLevelsHall(hero =>
            {
                Transform sword = GameObject.Find("Broad_Sword").transform;
                for (int i = 0; i < 100 && StepTowards(hero, sword); i++) { }
                Run("press Return");
            });
            Assert.Equal("Broad_Sword", DDSystem.Instance.GetLocalPlayer().Weapon.itemName);
            Quit();
            Launch();
            Run("press Return", "frames 30", "press Return", "frames 1200");   // Continue
            Assert.Equal("level1_hall_1", SceneManager.GetActiveScene().name);
            Assert.Equal("Broad_Sword", DDSystem.Instance.GetLocalPlayer().Weapon.itemName);
        }

        /// <summary>A saved run continued in the spider cave: the tumour spider bursts on the hero, who turns
        /// out of the cocoon, walks over the two souls it drops and quits from the pause menu, which saves
        /// the run; the game saves it again as it ends. The cave is not cleared, so the souls go back to the
        /// count saved with the run; those of the stage are not put in the bag again.</summary>
        [Fact]
        public void SoulsPickedUpInAStageNotClearedGoBackToTheSavedCountAtEachSave()
        {
            Start.Tests.Launch.WithSave("cave");
            Run("frames 600", "press Return", "frames 30", "press Return");   // Continue
            for (int i = 0; i < 1200 && !DDSystem.Instance.profileMgr.IsLoadEnd; i++)
                Engine.Step();
            Hero hero = DDSystem.Instance.GetLocalPlayer();
            BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId);
            int saved = bag.GetSoul();
            Monster spider = GameObject.Find("spider_tumour_grume").GetComponent<Monster>();
            for (int i = 0; i < 60 && spider.IsAlive; i++)
                Run("press RightArrow 3", "frames 10");                 // up to the spider: its burst cocoons the hero
            for (int i = 0; i < 30 && UnityEngine.Object.FindObjectOfType<CharacterCocoon>() != null; i++)
                Run("press LeftArrow 20", "press RightArrow 20");       // turning the cocoon breaks it
            foreach (Soul soul in UnityEngine.Object.FindObjectsOfType<Soul>())
                for (int i = 0; i < 100 && soul != null && !soul.isWatingDestroySelf; i++)
                    if (!StepTowards(hero, soul.transform))
                        Run("frames 10");
            Assert.Equal(saved + 2, bag.GetSoul());

            Run("press Escape", "frames 10", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow",
                "press Return", "press RightArrow", "press Return");  // pause, quit, yes: saved
            Engine.RunUntilQuit(300);
            Engine.Step();                                              // the game ends: saved again
            Assert.Equal(saved, bag.GetSoul());
        }

        // ---- job: end of a round ----

        /// <summary>Continue, on a saved run in the last level's boss stage with the boss dead; then the
        /// hero walks right into the way out the boss's death opened.</summary>
        static void OutOfTheLastBossStage(string save = "lastboss", int round = 1)
        {
            Start.Tests.Launch.WithSave(save);
            if (round != 1)
            {
                // The same run on a record of a later round.
                string data = PlayerPrefs.GetString("data").Replace("\"gameRound\":1,\"isFirstTime\":false", "\"gameRound\":" + round + ",\"isFirstTime\":false");
                PlayerPrefs.SetString("data", data);
            }
            Run("frames 600");
            ForgetObserversOfEndedRuns(GameRoundUpSub.GetInstance());
            // The day is one whose only task changes prices (the manager picks the tasks from the date).
            typeof(DailyTaskMgr).GetField("task_list", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(DailyTaskMgr.Instance, new List<int> { (int)DailyTaskMgr.DailyTaskType.KindMerchant });
            Run("press Return", "frames 30", "press Return");
            for (int i = 0; i < 1200 && !DDSystem.Instance.profileMgr.IsLoadEnd; i++)
                Engine.Step();
            Run("frames 60");
            Assert.Equal("level4_boss", SceneManager.GetActiveScene().name);
            for (int i = 0; i < 40 && SceneManager.GetActiveScene().name == "level4_boss"; i++)
                Run("press RightArrow 20");
        }

        static void FramesUntilScene(string scene, int max = 6000)
        {
            for (int i = 0; i < max && SceneManager.GetActiveScene().name != scene; i += 60)
                Run("frames 60");
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
        }

        /// <summary>The last level's way out leads to the first round's secret room, which ends the
        /// round (saved at once); its cutscene, the first round's ending, the statistics; the talents
        /// of round 2 have their fourth tree; the record slot shows round 2.</summary>
        [Fact]
        public void TheLastBossStagesWayOutEndsRoundOneInTheSecretRoomAndTheRoundGoesUp()
        {
            OutOfTheLastBossStage();
            Run("frames 300");
            Assert.Equal("chapterFinal_dukeSecretRoom_firstRound", SceneManager.GetActiveScene().name);
            Assert.Equal(2, DDSystem.Instance.gameDataMgr.recordMgr_list[0].gameRound);
            Assert.Equal(2L, SlotOf(PlayerPrefs.GetString("data"), 0)["gameRound"]);   // saved as the room begins
            Hero hero = DDSystem.Instance.GetLocalPlayer();
            for (int i = 0; i < 6000 && SceneManager.GetActiveScene().name != "chapter3_scene1_imperialWar"; i++)
                Engine.Step();   // the daggers, the earl's words, then the first round's ending
            Assert.Equal("chapter3_scene1_imperialWar", SceneManager.GetActiveScene().name);
            Run("frames 10");    // its words wait until the scene is loaded, not for a load left from the room
            Assert.NotEqual(UITextCtrl.Instance.first_round_over_str[GameLanguage.English], UIMgr.Instance.sceneChange.transform.Find("TipsText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.False(hero.IsAlive);
            FramesUntilScene("StatisticUI");
            Run("frames 120", "press Return", "frames 600");
            Assert.Equal("GeniusUI", SceneManager.GetActiveScene().name);
            Assert.True(Talents().transform.GetChild(3).gameObject.activeSelf);   // round 2: the fourth tree
            Assert.False(DDSystem.Instance.equipMgr.IsUnLock("Challenger Golden Armor"));   // no challenge, no challenger's armour
            Launch();
            ToRecordSlots();
            Assert.Equal("2", UIMgr.Instance.recordUI.item_list[0].GetComponent<RecordUnitUI>().game_round_text.text);   // the slot shows the new round
        }

        /// <summary>The secret room is the round's: a party in round 2 is taken to the second round's room
        /// (not through the first round's ending again), which ends round 2; Death takes the heroes
        /// over, and the statistics follow.</summary>
        [Fact]
        public void ARoundTwoPartyEndsItsRoundInTheSecondRoundsRoom()
        {
            OutOfTheLastBossStage(round: 2);
            Run("frames 300");
            Assert.Equal("chapterFinal_dukeSecretRoom_secondRound", SceneManager.GetActiveScene().name);
            Assert.Equal(3, DDSystem.Instance.gameDataMgr.recordMgr_list[0].gameRound);
            FramesUntilScene("StatisticUI");
        }

        /// <summary>A party in round 3 is taken to the third round's room, which ends round 3 (saved at once);
        /// Death takes the heroes over, and the end film follows.</summary>
        [Fact]
        public void ARoundThreePartyEndsItsRoundInTheThirdRoundsRoomAndSeesTheEndFilm()
        {
            OutOfTheLastBossStage(round: 3);
            Run("frames 300");
            Assert.Equal("chapterFinal_dukeSecretRoom_thirdRound", SceneManager.GetActiveScene().name);
            Assert.Equal(4, DDSystem.Instance.gameDataMgr.recordMgr_list[0].gameRound);
            Assert.Equal(4L, SlotOf(PlayerPrefs.GetString("data"), 0)["gameRound"]);   // saved as the room begins
            FramesUntilScene("chapterFinal_thirdRound_cgEnd");
        }

        /// <summary>The third round's room on Nightmare: a hero holding a souls gem breaks it as the heroes creep
        /// on under Death's hold; Death lets them go, the gem is spent, input comes back and the run goes on
        /// in the room (no end film).</summary>
        [Fact]
        public void OnNightmareASoulsGemWakesTheHeroesInTheThirdRoundsRoomAndTheRunGoesOn()
        {
            OutOfTheLastBossStage("lastbossnightmare");
            Run("frames 300");
            Assert.Equal("chapterFinal_dukeSecretRoom_thirdRound", SceneManager.GetActiveScene().name);
            BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(DDSystem.Instance.GetLocalPlayer().NetId);
            Assert.NotNull(bag.GetTreasureByType(Props.TreasureCategory.SoulsGem));
            for (int i = 0; i < 6000 && DDSystem.Instance.inputCtrl.inputLayer != InputController.InputLayer.GAME; i += 60)
                Run("frames 60");
            Assert.Equal(InputController.InputLayer.GAME, DDSystem.Instance.inputCtrl.inputLayer);
            Assert.NotNull(GameObject.Find("soulsGem_break(Clone)"));   // the gem broke
            Assert.Null(bag.GetTreasureByType(Props.TreasureCategory.SoulsGem));
            Run("frames 3000");
            Assert.Equal("chapterFinal_dukeSecretRoom_thirdRound", SceneManager.GetActiveScene().name);
        }

        /// <summary>A run continued in a daily challenge that ends the round in the secret
        /// room unlocks the challenger's armours, kept in the record.</summary>
        [Fact]
        public void ARoundFinishedInADailyChallengeUnlocksTheChallengersArmours()
        {
            OutOfTheLastBossStage("lastbosschallenge");
            Assert.True(DailyTaskMgr.Instance.IsDailyTask);
            FramesUntilScene("chapter3_scene1_imperialWar");
            Assert.True(DDSystem.Instance.equipMgr.IsUnLock("Challenger Armor"));
            Assert.True(DDSystem.Instance.equipMgr.IsUnLock("Challenger Golden Armor"));
            Quit();   // the record is saved on quitting
            Assert.Contains("Challenger Golden Armor", ((List<object>)SlotOf(PlayerPrefs.GetString("data"), 0)["unLockEquip"]).Select(Convert.ToString));
        }

        /// <summary>The end of a round raises only the records that have not passed that round yet:
        /// a record of round 2 seeing the first round's ending again stays in round 2.</summary>
        [Fact]
        public void ARoundAlreadyPassedIsNotCountedAgain()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", round: 2)));
            Launch();
            ToTalents();
            ForgetObserversOfEndedRuns(GameRoundUpSub.GetInstance());
            GameRoundUpSub.GetInstance().GameRoundUp(1);   // what the first round's secret room sends
            Assert.Equal(2, DDSystem.Instance.gameDataMgr.recordMgr_list[0].gameRound);
            GameRoundUpSub.GetInstance().GameRoundUp(2);   // the second round's room
            Assert.Equal(3, DDSystem.Instance.gameDataMgr.recordMgr_list[0].gameRound);
        }
    }
}
