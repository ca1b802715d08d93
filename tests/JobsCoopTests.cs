using System;
using System.IO;
using System.Linq;
using InControl;
using Solvenex;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Local co-op and the local arena, from the start's main menu through the game's own screens.</summary>
    public class JobsCoopTests : IDisposable
    {
        /// <summary>Boots the start on a copy of one of its saves and opens the start-game menu's entry
        /// (0 local co-op, 1 local arena), which shows the seats screen.</summary>
        static void OpenSeats(int entry, int pads = 0, string save = "coop")
        {
            string dir = Path.Combine(Path.GetTempPath(), "coop-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", save, "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Run("pad " + pads);
            Run("frames 600", "press Return", "frames 30", "press DownArrow", "frames 10", "press Return", "frames 30");
            for (int i = 0; i < entry; i++)
                Run("press DownArrow", "frames 10");
            Run("press Return", "frames 60");
        }

        static void Run(params string[] commands)
        {
            foreach (string command in commands)
                Program.Run(command);
        }

        static LocalCoopUI Seats => UIMgr.Instance.localCoopUI;

        static int Seated()
        {
            int n = 0;
            foreach (UI_ShowJoinedPlayer seat in Seats.player_list)
                if (seat.IsHadPlayer())
                    n++;
            return n;
        }

        public void Dispose()
        {
            foreach (InputDevice pad in InputManager.Devices.ToArray())
                InputManager.DetachDevice(pad);
        }

        /// <summary>
        /// The keyboard (attack: Space) and a pad (attack: LeftBumper) join, each rerolls its face,
        /// Start; each claims a record, the genius trees, the start stage: two heroes, the second
        /// driven by the pad's keys that InputMapping gives its controller.
        /// </summary>
        [Fact]
        public void TwoPlayersJoinAndStartTheRunWithAHeroEach()
        {
            OpenSeats(0);
            Run("press Space", "frames 10", "pad 1 LeftBumper", "frames 10");
            Assert.Equal(2, Seated());
            int seed = GameSettingMgr.singleton.player_seed_list[0];
            Run("press Tab", "frames 10");
            Assert.NotEqual(seed, GameSettingMgr.singleton.player_seed_list[0]);

            Run("press Return", "frames 600");
            Assert.Equal("LoadData", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { ControllerType.KeyBoard, ControllerType.Controller_1 }, GameSettingMgr.singleton.type_list.ToArray());
            Run("press Return", "frames 30", "press Return", "frames 60",
                "pad 1 DPadDown", "frames 10", "pad 1 LeftTrigger", "frames 30", "pad 1 LeftTrigger", "frames 600");
            Assert.Equal("GeniusUI", SceneManager.GetActiveScene().name);
            Run("press Escape", "frames 30", "press Return", "frames 60", "pad 1 RightTrigger", "frames 30", "pad 1 LeftTrigger", "frames 900");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);

            Assert.Equal(2, DDSystem.Instance.heros.Count);
            Hero first = DDSystem.Instance.heros[0], second = DDSystem.Instance.heros[1];
            float x = second.transform.position.x, firstX = first.transform.position.x;
            Run("pad 1 DPadRight 60");
            Assert.True(second.transform.position.x > x + 1, "the second hero walked from " + x + " to " + second.transform.position.x);
            Assert.Equal(firstX, first.transform.position.x);
        }
        /// <summary>The back key leaves: the other player moves down to the first seat; when the
        /// last one leaves, the screen closes back to the start-game menu.</summary>
        [Fact]
        public void BackKeyLeavesAndTheLastToLeaveClosesTheScreen()
        {
            OpenSeats(0);
            Run("press Space", "frames 10", "pad 1 LeftBumper", "frames 10");
            Run("press Escape", "frames 10");
            Assert.Equal(1, Seated());
            Assert.True(Seats.player_list[0].IsHadPlayer());
            Run("pad 1 RightTrigger", "frames 30");
            Assert.Equal(0, Seated());
            Assert.Equal(new Vector3(-10000, -10000, 0), Seats.transform.localPosition);
            Assert.Equal(Vector3.zero, UIMgr.Instance.starGameUI.transform.localPosition);
        }

        /// <summary>Four seats: the keyboard and three pads fill them; a fifth device finds none, and
        /// Start takes the four devices in seat order.</summary>
        [Fact]
        public void FourSeatsAndNoFifth()
        {
            OpenSeats(0, 4);
            Run("press Space", "frames 10");
            for (int i = 1; i <= 4; i++)
                Run("pad " + i + " LeftBumper", "frames 10");
            Assert.Equal(4, Seated());
            Run("press Return", "frames 600");
            Assert.Equal(new[] { ControllerType.KeyBoard, ControllerType.Controller_1, ControllerType.Controller_2, ControllerType.Controller_3 },
                GameSettingMgr.singleton.type_list.ToArray());
            Assert.Equal(4, GameSettingMgr.singleton.player_num);
        }

        /// <summary>The arena needs two players: with one seated, Start does nothing.</summary>
        [Fact]
        public void ArenaWithOnePlayerDoesNotStart()
        {
            OpenSeats(1);
            Assert.Equal(GameMode.PVP_Butcher, GameSettingMgr.singleton.gameMode);
            Run("press Space", "frames 10", "press Return", "frames 300");
            Assert.Equal(1, Seated());
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        /// <summary>Seats the keyboard and that many pads in the arena's seats screen and starts:
        /// the loading scene draws the order of the matches and loads the first arena.</summary>
        static PVPMode StartArena(int pads)
        {
            OpenSeats(1, pads);
            Run("press Space", "frames 10");
            for (int i = 1; i <= pads; i++)
                Run("pad " + i + " LeftBumper", "frames 10");
            Run("press Return", "frames 900");
            Assert.StartsWith("pvp_", SceneManager.GetActiveScene().name);
            return DDSystem.Instance.pvpMgr.pvpMode;
        }

        /// <summary>
        /// Two players start the arena: each has a hero on his own team in the first match, armed by
        /// the match's rules and moved by his own keys; the last
        /// hero standing wins it and the end-of-match screen waits for Continue or Back; the records
        /// are not saved, and no achievement progress is kept.
        /// </summary>
        [Fact]
        public void ArenaMatchIsWonByTheLastHeroStandingAndNothingIsSaved()
        {
            PVPMode mode = StartArena(1);
            string records = PlayerPrefs.GetString("data");
            Assert.True(mode.IsStartMode);
            Assert.Equal(2, DDSystem.Instance.heros.Count);
            Hero first = DDSystem.Instance.heros[0], second = DDSystem.Instance.heros[1];
            Assert.NotEqual(first.MyTeamType, second.MyTeamType);
            Assert.Equal(InputController.InputLayer.GAME, DDSystem.Instance.inputCtrl.inputLayer);
            Assert.NotNull(first.Weapon);
            Assert.NotNull(second.Weapon);
            float x = second.transform.position.x;
            Run("pad 1 DPadLeft 30");   // the second player's hero walks towards the first
            Assert.True(second.transform.position.x < x - 1);

            second.die();
            Run("frames 600");
            Assert.True(mode.IsEndMode);
            Assert.Equal(first.MyTeamType, DDSystem.Instance.pvpMgr.GetWinnerTeam());
            Assert.Equal(InputController.InputLayer.Listener, DDSystem.Instance.inputCtrl.inputLayer);

            DDSystem.Instance.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Rescue_Expert, 1);
            Assert.Equal(0, PlayerPrefs.GetInt(AchievementType.Rescue_Expert + "_progress", 0));
            Run("press Return", "frames 900");   // Continue: the next match
            Assert.StartsWith("pvp_", SceneManager.GetActiveScene().name);
            Assert.NotSame(mode, DDSystem.Instance.pvpMgr.pvpMode);
            Assert.True(DDSystem.Instance.pvpMgr.pvpMode.IsStartMode);
            Assert.Equal(records, PlayerPrefs.GetString("data"));
        }

        /// <summary>The arena statistics (the scene SceneChange's LocalPVPStaticsUI loads; no screen of
        /// the game asks for it) shows the statistics once the master counts every client loaded.</summary>
        [Fact]
        public void ArenaStatisticsAreShown()
        {
            StartArena(1);
            UIMgr.Instance.sceneChange.ChangeSceneOnServer(SceneChange.LoadScene.LocalPVPStaticsUI);
            Run("frames 300");
            Assert.Equal("LocalPVPStatisticUI", SceneManager.GetActiveScene().name);
            Assert.Equal(Vector3.zero, UIMgr.Instance.statisticsUI.transform.localPosition);
        }

        /// <summary>When the clock runs out before anyone has won, the match ends with no winner;
        /// Back (right, then confirm) on the end-of-match screen returns to the main menu.</summary>
        [Fact]
        public void ArenaMatchEndsWithNoWinnerWhenTheClockRunsOutAndBackLeaves()
        {
            PVPMode mode = StartArena(1);
            Run("frames " + (int)(mode.game_time * 60 + 600));
            Assert.True(mode.IsEndMode);
            Assert.Equal(Creature.TeamType.Enemy, DDSystem.Instance.pvpMgr.GetWinnerTeam());
            Run("press RightArrow", "frames 10", "press Return", "frames 600");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Null(DDSystem.Instance.pvpMgr.pvpMode);
        }

        /// <summary>The wealth arena: a hero who falls while others stand drops half his gold as
        /// coins and the match goes on; the last one standing wins.</summary>
        [Fact]
        public void WealthArenaFallenHeroDropsHalfHisGold()
        {
            PVPMode mode = StartArena(2);
            if (!(mode is PVPWealthyMode))
            {
                UIMgr.Instance.sceneChange.ChangeSceneOnServer(SceneChange.LoadScene.LoadPVPScene);   // the next match
                Run("frames 900");
                mode = DDSystem.Instance.pvpMgr.pvpMode;
            }
            Assert.IsType<PVPWealthyMode>(mode);
            Assert.Equal(3, DDSystem.Instance.heros.Count);
            Hero fallen = DDSystem.Instance.heros[2];
            BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(fallen.NetId);
            bag.AddMoneyOnServer(7 - bag.GetMoney(), true);

            fallen.die();
            Run("frames 60");
            Assert.Equal(4, bag.GetMoney());
            Assert.False(mode.IsEndMode);
            DDSystem.Instance.heros[1].die();
            Run("frames 60");
            Assert.True(mode.IsEndMode);
            Assert.Equal(DDSystem.Instance.heros[0].MyTeamType, DDSystem.Instance.pvpMgr.GetWinnerTeam());
        }
    }
}
