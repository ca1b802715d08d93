using System;
using System.Collections.Generic;
using System.IO;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The game's managers through the game's own code: the stage sequence (GameStageCtrl with
/// DDSystem, GameStage and StageWay), the UI texts (UITextCtrl read by RecordUnitUI) and the
/// daily tasks (DailyTaskMgr checked by SuppliesDropSys).
/// </summary>
public class ManagersTests
{
    /// <summary>
    /// The persistent part of a game the way the first scene holds it: the main camera, the
    /// "system" object (DDSystem with its SingleSystem child and the stage controller) and the
    /// FPS checker, in an offline Photon room.
    /// </summary>
    static DDSystem BuildSystem()
    {
        Engine.Reset();
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("LocalRoom1");

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        GameObject system = new GameObject("system");
        GameObject single = new GameObject("SingleSystem");
        single.transform.SetParent(system.transform);
        single.AddComponent<GameStageCtrl>();
        system.AddComponent<PhotonView>().viewID = 1;
        DDSystem ddSystem = system.AddComponent<DDSystem>();
        UnityEngine.Object.DontDestroyOnLoad(system);
        UnityEngine.Object.DontDestroyOnLoad(cam);

        GameObject checker = new GameObject("FPSChecker");
        checker.AddComponent<FPSChecker>();
        Engine.Step(1);
        return ddSystem;
    }

    static StageWay AddWay(Transform parent, string name, DIR dir)
    {
        GameObject way = new GameObject(name);
        way.transform.SetParent(parent);
        StageWay stageWay = way.AddComponent<StageWay>();
        stageWay.inputToMove = dir;
        return stageWay;
    }

    /// <summary>
    /// A stage as a scene holds it: "stage" with its entity layers, an entry on the left and an
    /// exit on the right.
    /// </summary>
    static void BuildStage()
    {
        GameObject stage = new GameObject("stage");
        GameObject entity = new GameObject("entity");
        entity.transform.SetParent(stage.transform);
        foreach (string layer in new[] { "hero", "monster", "other", "item", "effect", "props", "temp_objs" })
        {
            new GameObject(layer).transform.SetParent(entity.transform);
        }
        GameStage gameStage = stage.AddComponent<GameStage>();
        gameStage.entry_way = AddWay(stage.transform, "entry_left", DIR.LEFT);
        gameStage.exit_ways = new List<StageWay> { AddWay(stage.transform, "exit_right", DIR.RIGHT) };
    }

    [Fact]
    public void StageSequenceGoesFromTheStartStageToANextStageOfTheFirstLevel()
    {
        DDSystem ddSystem = BuildSystem();
        SceneManager.Register("StartStage", BuildStage);
        SceneManager.Register("Level1_hall_LEFT", BuildStage);
        SceneManager.Register("Level1_cave_LEFT", BuildStage);
        GameStageCtrl stageCtrl = ddSystem.stageCtrl;
        Assert.NotNull(stageCtrl);

        // A new run (DDSystem.ResetData in the adventure).
        stageCtrl.setupGameScenesHolder();
        stageCtrl.RestartGame();

        // The start stage (as StartStageCtrl does on Awake and Start).
        SceneManager.LoadScene("StartStage");
        Engine.Step(2);
        GameStage startStage = GameObject.Find("stage").GetComponent<GameStage>();
        stageCtrl.setCurrentStage(startStage);
        stageCtrl.ConfirmNextStage();
        StageWay exit = startStage.exit_ways[0];
        Assert.StartsWith("Level1_", exit.to_scene_name);

        // Every hero stands in the exit: the way sends the party on.
        exit.RpcToNextStage();
        Engine.Step(3);

        Assert.Equal(exit.to_scene_name, SceneManager.GetActiveScene().name);
        Assert.Equal(1, stageCtrl.stageIndex);
        Assert.Equal(StageLevel.level_1, stageCtrl.level);
        Assert.True(stageCtrl.IsStageChanging);
        Assert.Same(startStage.gameObject, stageCtrl.LastStageObj);
        Assert.Equal("stage_toDelete", startStage.name);

        // The new stage takes over once everyone has loaded (as GameSceneChange does).
        GameStage nextStage = GameObject.Find("stage").GetComponent<GameStage>();
        Assert.NotSame(startStage, nextStage);
        stageCtrl.setCurrentStage(nextStage);
        stageCtrl.EveryClientsLoadSceneOver();
        stageCtrl.SceneChangeCallBack();
        Engine.Step(90);

        Assert.False(stageCtrl.IsStageChanging);
        Assert.Same(nextStage, stageCtrl.cur_stage);
        Assert.True(startStage == null);
        // The stage just played is not chosen again: the other hall is next.
        string played = SceneManager.GetActiveScene().name;
        Assert.StartsWith("Level1_", nextStage.exit_ways[0].to_scene_name);
        Assert.NotEqual(played, nextStage.exit_ways[0].to_scene_name);
    }

    [Fact]
    public void RecordSlotLabelsComeFromUITextInTheLanguageOfTheSettings()
    {
        BuildSystem();
        GameObject texts = new GameObject("UITextCtrl");
        texts.AddComponent<UITextCtrl>();

        // Engine.Reset drops the last world without messages, so the game's static subjects still
        // hold its observers (e.g. an earlier run's UIChangeLanguageCtrl): this world starts without them.
        var observers = (System.Collections.IList)typeof(Subject).GetField("observers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(GameLanguageChangeSub.GetInstance());
        observers.Clear();
        GameSettingMgr.singleton.language = GameLanguage.Japanese;
        try
        {
            GameObject unit = new GameObject("RecordUnit");
            foreach (string path in new[] { "round_text", "round_text/round", "level_text", "level_text/Text", "time", "nightmareRound_text", "nightmareRound_text/round", "Text" })
            {
                string[] parts = path.Split('/');
                Transform parent = parts.Length == 1 ? unit.transform : unit.transform.Find(parts[0]);
                GameObject child = new GameObject(parts[parts.Length - 1]);
                child.transform.SetParent(parent);
                child.AddComponent<TextMeshProUGUI>();
            }
            RecordUnitUI record = unit.AddComponent<RecordUnitUI>();
            Engine.Step(1);

            // Japanese has no text of its own for these: the English one stands for it.
            Assert.Equal("Round", record.game_round_menu_text.text);
            Assert.Equal("Level", record.level_menu_text.text);
            Assert.Equal("New Record", record.new_record_text.text);
            // The language names are each in their own language.
            Assert.Equal("日本語", UITextCtrl.Instance.japanese_str[GameSettingMgr.singleton.language]);
            Assert.Equal("Japanese", UITextCtrl.Instance.japanese_str[GameLanguage.English]);
        }
        finally
        {
            GameSettingMgr.singleton.language = GameLanguage.English;
        }
    }

    [Fact]
    public void TheVampireDailyTaskStopsSupplyDropsUntilTheRunEnds()
    {
        BuildSystem();
        GameObject tasks = new GameObject("DailyTaskMgr");
        tasks.AddComponent<DailyTaskMgr>();
        GameObject dropObj = new GameObject("SuppliesDropSys");
        SuppliesDropSys drops = dropObj.AddComponent<SuppliesDropSys>();
        // No chance left to drop, so a drop is never made here; what tells is the task's check.
        drops.supply_drop_prob_forEnemy = -1;
        Engine.Step(1);

        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            DailyTaskMgr.Instance.SetDailyTask(DailyTaskMgr.DailyTaskType.IamVampair, true);
            Assert.True(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.IamVampair));
            Assert.Null(drops.EnemyKilled(new MonsterValue()));
            Assert.Contains("IamVampair   don't drop supply", output.ToString());

            // The end of the run (DDSystem.RestartGame and EndGame) ends the tasks.
            DailyTaskMgr.Instance.StopDailyTask();
            output.GetStringBuilder().Clear();
            Assert.Null(drops.EnemyKilled(new MonsterValue()));
            Assert.DoesNotContain("IamVampair", output.ToString());
        }
        finally
        {
            Console.SetOut(console);
        }
    }
}
