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

        [Fact]
        public void WhenEveryHeroIsDeadTheStatisticsThenTheTalentsFollow()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", soul: 100)));
            Launch();
            ToTalents();
            Run("press Escape", "press Return", "frames 900");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            DDSystem.Instance.GetLocalPlayer().die();   // (no monster in the start stage yet: the hero dies as a blow would end it)
            Run("frames 600");
            Assert.True(UIMgr.Instance.gameOverMenu.isGameOver);
            Run("press Return", "frames 600");
            Assert.Equal("StatisticUI", SceneManager.GetActiveScene().name);
            Run("frames 120");
            var cards = UIMgr.Instance.statisticsUI.personal_data_list;
            Assert.Equal("0", cards[0].transform.Find("kill_monster/kill_monster").GetComponent<TMPro.TextMeshProUGUI>().text);   // one card: the one player's
            Assert.NotEqual("", cards[0].transform.Find("time/time").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.False(cards[1].gameObject.activeSelf);
            Run("press Return", "frames 600");
            Assert.Equal("GeniusUI", SceneManager.GetActiveScene().name);
        }

        // ---- job: end of a round ----

        [Fact]
        public void FinishingRoundOneRaisesTheRoundAndOpensTheFourthTree()
        {
            WriteLocal(Record("1", Slot("2026/12/10 20:00", soul: 100)));
            Launch();
            ToTalents();
            ForgetObserversOfEndedRuns(GameRoundUpSub.GetInstance());
            GameRoundUpSub.GetInstance().GameRoundUp(1);   // as the final chapter of round 1 does
            DDSystem.Instance.gameDataMgr.SaveData();

            Assert.Equal(2, DDSystem.Instance.gameDataMgr.recordMgr_list[0].gameRound);
            Assert.True(Talents().transform.GetChild(3).gameObject.activeSelf);
            Assert.Equal(2L, SlotOf(GameDataPersistance.GetRecordData(), 0)["gameRound"]);
            GameRoundUpSub.GetInstance().GameRoundUp(1);   // the same round over again (a replayed ending) counts once
            Assert.Equal(2, DDSystem.Instance.gameDataMgr.recordMgr_list[0].gameRound);
        }
    }
}
