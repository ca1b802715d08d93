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

        /// <summary>From the records screen of a run of the keyboard and pad 1: each claims a record,
        /// then the genius trees, and the run starts in the start stage with a hero each.</summary>
        static void ToTheStartStage()
        {
            Run("press Return", "frames 30", "press Return", "frames 60",
                "pad 1 DPadDown", "frames 10", "pad 1 LeftTrigger", "frames 30", "pad 1 LeftTrigger", "frames 600");
            Assert.Equal("GeniusUI", SceneManager.GetActiveScene().name);
            Run("press Escape", "frames 30", "press Return", "frames 60", "pad 1 RightTrigger", "frames 30", "pad 1 LeftTrigger", "frames 900");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Assert.Equal(2, DDSystem.Instance.heros.Count);
        }

        /// <summary>
        /// The keyboard (attack: Space) and a pad (attack: LeftBumper) join, each rerolls its face,
        /// Start; each claims a record, the genius trees, the start stage: two heroes, the second
        /// driven by the pad's keys that InputMapping gives its controller, and shown the tip of an
        /// item it stands on in a tip box of its own.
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
            ToTheStartStage();
            Hero first = DDSystem.Instance.heros[0], second = DDSystem.Instance.heros[1];
            float x = second.transform.position.x, firstX = first.transform.position.x;
            Run("pad 1 DPadRight 60");
            Assert.True(second.transform.position.x > x + 1, "the second hero walked from " + x + " to " + second.transform.position.x);
            Assert.Equal(firstX, first.transform.position.x);

            // The second player's hero walks onto the sword on the floor: its tip shows in his own
            // box (the right one), with his number.
            Equipment sword = GameObject.Find("Broad_Sword").GetComponent<Equipment>();
            for (int i = 0; i < 100 && second.FocusItemOnGround != sword; i++)
            {
                Vector3 d = sword.transform.position - second.transform.position;
                Run(Mathf.Abs(d.y) > 0.2f ? (d.y > 0 ? "pad 1 DPadUp 3" : "pad 1 DPadDown 3") : (d.x > 0 ? "pad 1 DPadRight 3" : "pad 1 DPadLeft 3"));
            }
            Assert.Same(sword, second.FocusItemOnGround);
            Transform box = UnityEngine.Object.FindObjectOfType<TipBoxMgr>().transform.GetChild(second.PlayerIndex);
            Assert.Equal(new Vector3(400, -391, 0), box.localPosition);
            Assert.Equal(sword.GetItemName(), box.Find("name").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("index_2", box.Find("index_image").GetComponent<UnityEngine.UI.Image>().sprite.name);
        }

        /// <summary>Holds the keyboard's key and pad 1's control together for that many frames: both heroes move.</summary>
        static void Together(KeyCode key, InputControlType control, int frames)
        {
            Input.Press(key);
            InputManager.Devices[0].Press(control);
            Engine.Step(frames);
            Input.Release(key);
            InputManager.Devices[0].Release(control);
            Engine.Step();
        }

        /// <summary>Walks the hero (0: the keyboard's, 1: pad 1's) onto the target and stands there
        /// until it is dead.</summary>
        static void StandOnUntilDead(Hero hero, Transform target, int pad)
        {
            for (int i = 0; i < 400 && hero.IsAlive; i++)
            {
                Vector3 d = target.position - hero.transform.position;
                string step = Mathf.Abs(d.y) > 0.2f ? (d.y > 0 ? "Up" : "Down") : Mathf.Abs(d.x) > 0.2f ? (d.x > 0 ? "Right" : "Left") : null;
                Run(step == null ? "frames 10" : pad == 0 ? "press " + step + "Arrow 3" : "pad 1 DPad" + step + " 3");
            }
            Assert.True(hero.IsDie);
        }

        /// <summary>The spear trap with two heroes: both walk out of the start stage into the first level's
        /// hall; the keyboard's hero stands over its spear trap until the strikes kill it, and the run
        /// goes on for the other; when the pad's hero dies on it too, the game is over.</summary>
        [Fact]
        public void OneOfTwoHeroesDeadIsNoGameOverTheSecondDeathIs()
        {
            OpenSeats(0);
            Run("press Space", "frames 10", "pad 1 LeftBumper", "frames 10", "press Return", "frames 600");
            ToTheStartStage();
            for (int i = 0; i < 60 && SceneManager.GetActiveScene().name == "StartStage"; i++)
                Together(KeyCode.RightArrow, InputControlType.DPadRight, 20);
            Run("frames 300");
            Assert.Equal("level1_hall_1", SceneManager.GetActiveScene().name);
            Hero first = DDSystem.Instance.heros[0], second = DDSystem.Instance.heros[1];
            Transform trap = GameObject.Find("spear_trap").transform;

            StandOnUntilDead(first, trap, 0);
            Run("frames 600");
            Assert.False(UIMgr.Instance.gameOverMenu.isGameOver);
            Assert.True(second.IsAlive);
            float x = second.transform.position.x;
            Run("pad 1 DPadRight 30");
            Assert.True(second.transform.position.x > x + 0.5f, "the other hero still plays");

            StandOnUntilDead(second, trap, 1);
            Run("frames 600");
            Assert.True(UIMgr.Instance.gameOverMenu.isGameOver);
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

        /// <summary>Starts the arena with the keyboard and that many pads and goes on to the next match
        /// of the drawn order (SceneChange's LoadPVPScene) until the match is one of mode T.</summary>
        static T ArenaMatch<T>(int pads) where T : PVPMode
        {
            PVPMode mode = StartArena(pads);
            for (int i = 0; i < 4 && !(mode is T); i++)
            {
                UIMgr.Instance.sceneChange.ChangeSceneOnServer(SceneChange.LoadScene.LoadPVPScene);
                Run("frames 900");
                mode = DDSystem.Instance.pvpMgr.pvpMode;
            }
            return Assert.IsType<T>(mode);
        }

        /// <summary>The attacker (0: the keyboard's hero, N: pad N's) walks up to the target by the
        /// live positions and strikes with its player's attack until the target is down.</summary>
        static void StrikeUntilDown(Hero attacker, Hero target, int pad)
        {
            string p = "pad " + pad + " ";
            string left = pad == 0 ? "press LeftArrow" : p + "DPadLeft", right = pad == 0 ? "press RightArrow" : p + "DPadRight";
            string up = pad == 0 ? "press UpArrow" : p + "DPadUp", down = pad == 0 ? "press DownArrow" : p + "DPadDown";
            for (int i = 0; i < 300 && target.IsAlive; i++)
            {
                Vector3 d = target.transform.position - attacker.transform.position;
                if (Mathf.Abs(d.y) > 0.3f)
                    Run((d.y > 0 ? up : down) + " 3");
                else if (Mathf.Abs(d.x) > 1.2f || Mathf.Abs(d.x) < 0.3f)
                    Run((d.x > 0 ? right : left) + " 3");
                else
                {
                    if (attacker.getDir() != (d.x > 0 ? 1 : -1))
                        Run(d.x > 0 ? right : left);
                    Run(pad == 0 ? "press K" : p + "LeftBumper", "frames 30");
                }
            }
        }

        /// <summary>
        /// Two players start the arena: each has a hero on his own team in the first match, armed by
        /// the match's rules and moved by his own keys; the second player's hero strikes the first's
        /// down with its attack key, so the last hero standing wins the match and the end-of-match screen
        /// waits for Continue or Back; the records are not saved, and no achievement progress is kept.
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

            StrikeUntilDown(second, first, 1);
            Assert.True(first.IsDie);
            Assert.Equal(0, first.propertiesInspector.CurrentHp);
            Run("frames 600");
            Assert.True(mode.IsEndMode);
            Assert.Equal(second.MyTeamType, DDSystem.Instance.pvpMgr.GetWinnerTeam());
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

        /// <summary>The wealth arena: a hero struck down while others stand drops half his gold as
        /// coins and the match goes on; the last one standing wins.</summary>
        [Fact]
        public void WealthArenaFallenHeroDropsHalfHisGold()
        {
            PVPWealthyMode mode = ArenaMatch<PVPWealthyMode>(2);
            Assert.Equal(3, DDSystem.Instance.heros.Count);
            Hero fallen = DDSystem.Instance.heros[2];
            BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(fallen.NetId);
            bag.AddMoneyOnServer(7 - bag.GetMoney(), true);

            StrikeUntilDown(DDSystem.Instance.heros[1], fallen, 1);
            Assert.Equal(4, bag.GetMoney());
            Assert.False(mode.IsEndMode);
            StrikeUntilDown(DDSystem.Instance.heros[0], DDSystem.Instance.heros[1], 0);
            Run("frames 60");
            Assert.True(mode.IsEndMode);
            Assert.Equal(DDSystem.Instance.heros[0].MyTeamType, DDSystem.Instance.pvpMgr.GetWinnerTeam());
        }

        /// <summary>The special-status arena: as the match starts every hero turns werewolf for the
        /// whole match, in the dark of a blind room; the werewolves' claws strike heroes down, the
        /// last one standing wins, and the dark lifts.</summary>
        [Fact]
        public void SpecialStatusArenaTurnsEveryHeroWerewolfAndTheLastStandingWins()
        {
            PVPSpecialStatusMode mode = ArenaMatch<PVPSpecialStatusMode>(2);
            Hero first = DDSystem.Instance.heros[0], second = DDSystem.Instance.heros[1], third = DDSystem.Instance.heros[2];
            Assert.Equal(PVPSpecialStatusMode.StatusType.Wolf, mode.GetStatusType());
            Assert.All(DDSystem.Instance.heros, hero => Assert.True(hero.isBecomeWolf()));
            BlindCoverCtrl dark = UnityEngine.Object.FindObjectOfType<BlindCoverCtrl>();   // the blind room's dark, on the local player
            Assert.Equal(first.transform.position, dark.transform.position);

            StrikeUntilDown(second, third, 1);
            Assert.True(third.IsDie);
            Assert.False(mode.IsEndMode);
            StrikeUntilDown(first, second, 0);
            Assert.True(second.IsDie);
            Run("frames 60");
            Assert.True(mode.IsEndMode);
            Assert.Equal(first.MyTeamType, DDSystem.Instance.pvpMgr.GetWinnerTeam());
            Assert.True(dark == null);   // it lifts as the match ends
        }

        /// <summary>The survival arena's room hands every hero its weapon once the match is set.</summary>
        [Fact]
        public void SurvivalArenaRoomHandsEveryHeroItsWeapon()
        {
            ArenaMatch<PVPSurvivalMode>(1);
            Assert.All(DDSystem.Instance.heros, hero => Assert.Equal("Broad_Sword", hero.Weapon.itemName));
        }

        /// <summary>The wealth arena's Gods of Wealth: one that has come into the match drops gold
        /// (new coins on the ground, or gold already picked up) and leaves when its time is up.</summary>
        [Fact]
        public void WealthArenaGodOfWealthDropsGoldAndLeavesWhenItsTimeIsUp()
        {
            ArenaMatch<PVPWealthyMode>(1);
            PVP_GodOFWealthyCtrl god = null;
            for (int i = 0; i < 40 * 60 && god == null; i++)
            {
                Run("frames 1");
                god = UnityEngine.Object.FindObjectsOfType<PVP_GodOFWealthyCtrl>().FirstOrDefault(g => g.duration > 4);
            }
            Assert.NotNull(god);
            var coins = new System.Collections.Generic.HashSet<Coin>(UnityEngine.Object.FindObjectsOfType<Coin>());
            int money = Money();
            Run("frames 150");   // it drops every one to two seconds
            Assert.True(UnityEngine.Object.FindObjectsOfType<Coin>().Any(c => !coins.Contains(c)) || Money() > money);
            Run("frames " + (int)((god.duration + 4) * 60));   // its time, its going and the removal after it
            Assert.True(god == null);
        }

        /// <summary>The gold in the heroes' bags.</summary>
        static int Money() => DDSystem.Instance.heros.Sum(h => DDSystem.Instance.bagMgr.GetBagSystem(h.NetId).GetMoney());
    }
}
