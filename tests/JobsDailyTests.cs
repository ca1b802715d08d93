using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Start.Tests
{
    /// <summary>The daily challenge: from the start to the challenge NPC in the
    /// start stage's hall, its choice screen, the challenge stage and the day's tasks in force there.</summary>
    public class JobsDailyTests
    {
        /// <summary>The start's way from the main menu into the start stage's hall on a returning
        /// record, then right to the challenge NPC; the talk runs up to the choice screen.</summary>
        static NpcChallengeIntroUI ToChoice(params DailyTaskMgr.DailyTaskType[] today)
        {
            Launch.WithSave("returning");
            Launch.Run(Launch.ToStartStage);
            Launch.Run("frames 900", "press RightArrow 150", "frames 180");
            if (today.Length > 0)
                // The day is one whose tasks are these (the manager picks them from the date).
                typeof(DailyTaskMgr).GetField("task_list", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(DailyTaskMgr.Instance, today.Select(t => (int)t).ToList());
            Program.Run("press RightArrow 60");
            Assert.Equal("ChallengeNpc", DDSystem.Instance.GetLocalPlayer().FocusNpc?.name);
            foreach (string c in new[] { "frames 10", "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 60" })
                Program.Run(c);
            NpcChallengeIntroUI ui = UnityEngine.Object.FindObjectOfType<NpcChallengeIntroUI>();
            Assert.True(ui != null && ui.gameObject.activeInHierarchy, "the choice screen is up");
            return ui;
        }

        /// <summary>The choice screen lists the day's tasks; agreeing takes the party through the
        /// hall's way to the challenge stage, where the tasks come into force and their icons show.</summary>
        [Fact]
        public void AgreedChallengeStartsTheDaysTasks()
        {
            // A day of two tasks that change only prices, so no date's tasks can hurt the walk there.
            NpcChallengeIntroUI ui = ToChoice(DailyTaskMgr.DailyTaskType.KindMerchant, DailyTaskMgr.DailyTaskType.PriceFluctuation);
            List<int> tasks = DailyTaskMgr.Instance.GetLocalTaskList();
            Assert.Equal(DailyTaskMgr.Instance.dailyTaskInfoList[tasks[0]].intro[GameLanguage.English], Shown(ui, "intro/intro/intro_1/intro_text"));
            Assert.Equal("Accept", Shown(ui, "Save/action_name"));
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 600" })
                Program.Run(c);
            Assert.Equal("ChallengeStage", SceneManager.GetActiveScene().name);
            Assert.True(DailyTaskMgr.Instance.IsDailyTask);
            Assert.All(tasks, t => Assert.True(DailyTaskMgr.Instance.CheckDailyTask((DailyTaskMgr.DailyTaskType)t)));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<ChallengeTipsUI>());
        }

        /// <summary>Back on the choice screen refuses: the NPC says so, the party stays in the start
        /// stage and no task is in force.</summary>
        [Fact]
        public void RefusedChallengeLeavesTheRunAsItIs()
        {
            ToChoice(DailyTaskMgr.DailyTaskType.IamVampair);
            foreach (string c in new[] { "press RightArrow", "frames 10", "press Return", "frames 120" })
                Program.Run(c);
            Solvenex.Npc npc = DDSystem.Instance.GetLocalPlayer().FocusNpc;
            Assert.Equal("Another time, then.", npc.dialogBox.transform.Find("content").GetComponent<UnityEngine.UI.Text>().text);
            foreach (string c in new[] { "press Return", "frames 30", "press Return", "frames 600" })
                Program.Run(c);
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Assert.False(DailyTaskMgr.Instance.IsAgree);
            Assert.False(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.IamVampair));
        }

        /// <summary>A task's rule is in force in the challenge stage: on a day of "I am a vampire" the
        /// heroes' health drains down to half.</summary>
        [Fact]
        public void TaskRuleInForceInTheChallengeStage()
        {
            ToChoice(DailyTaskMgr.DailyTaskType.IamVampair);
            Hero hero = DDSystem.Instance.GetLocalPlayer();
            int full = hero.propertiesInspector.CurrentHp;
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 600" })
                Program.Run(c);
            Assert.Equal("ChallengeStage", SceneManager.GetActiveScene().name);
            hero = DDSystem.Instance.GetLocalPlayer();
            Program.Run("frames 600");
            Assert.True(hero.propertiesInspector.CurrentHp < full, hero.propertiesInspector.CurrentHp + " of " + full);
            Assert.True(hero.propertiesInspector.CurrentHp >= hero.propertiesInspector.maxHp / 2);
        }

        /// <summary>In the challenge stage the NPC offers to give the challenge up: choosing that ends
        /// it and the run starts again from the start stage, with no task in force.</summary>
        [Fact]
        public void ChallengeGivenUpRestartsTheRun()
        {
            ToChoice(DailyTaskMgr.DailyTaskType.IamVampair);
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 600" })
                Program.Run(c);
            Hero hero = DDSystem.Instance.GetLocalPlayer();
            Program.Run("press RightArrow 60");
            Assert.Equal("ChallengeNpc", hero.FocusNpc?.name);
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 60" })
                Program.Run(c);
            NpcChallengeIntroUI ui = UnityEngine.Object.FindObjectOfType<NpcChallengeIntroUI>();
            Assert.Equal("Refuse", Shown(ui, "Save/action_name"));
            foreach (string c in new[] { "press LeftArrow", "frames 10", "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 900" })
                Program.Run(c);
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Assert.False(DailyTaskMgr.Instance.IsDailyTask);
            Assert.False(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.IamVampair));
        }

        /// <summary>The player hears the challenge NPC's intro, jumps out of the talk at its question,
        /// picks the next language in the pause menu's settings (the game UI, speech boxes too, is built
        /// again) and talks to the NPC again: it starts over with the intro's first line.</summary>
        [Fact]
        public void ChallengeTalkCutAtTheQuestionStartsOverAfterALanguageChange()
        {
            Launch.WithSave("returning");
            Launch.Run(Launch.ToStartStage);
            Launch.Run("frames 900", "press RightArrow 150", "frames 180", "press RightArrow 60",
                "frames 10", "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 120");
            Solvenex.Npc npc = DDSystem.Instance.GetLocalPlayer().FocusNpc;
            Assert.Equal("Will you take today's challenge?", npc.dialogBox.transform.Find("content").GetComponent<UnityEngine.UI.Text>().text);
            Launch.Run("press Space", "frames 120",                                          // the jump cuts the talk
                "press Escape", "frames 10", "press DownArrow", "press DownArrow", "press DownArrow", "press Return", "frames 10",
                "press Return", "press UpArrow", "press UpArrow", "press UpArrow", "press RightArrow", "press Return", "press Return",
                "frames 90", "press Escape", "frames 10", "press Escape", "frames 10",           // next language, saved; back to the game
                "press Return", "frames 120");
            Assert.True(npc.dialogBox != null, "the NPC talks again");
            Assert.Equal("Every day brings its own trial.", npc.dialogBox.transform.Find("content").GetComponent<UnityEngine.UI.Text>().text);
        }

        static string Shown(Component ui, string path) => ui.transform.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }
}
