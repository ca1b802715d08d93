using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The online run of two: this test is one client, as the start runs it; Alice, the room's
    /// master, is a start of its own (OtherStart). The two step in turns, a few frames each.</summary>
    public partial class JobsOnlineTests
    {
        static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>The scene Alice's start printed last.</summary>
        static string aliceScene;

        static List<string> Alice(OtherStart alice, params string[] commands)
        {
            List<string> printed = alice.Run(commands);
            aliceScene = printed.Last().Substring("[scene] ".Length);
            return printed;
        }

        /// <summary>Both starts run a few frames in turn until the condition holds here.</summary>
        static void Together(OtherStart alice, Func<bool> done, string what, int seconds = 60)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what + " (here " + Scene + ", Alice " + aliceScene + ")");
                Alice(alice, "frames 6");
                Run("frames 6");
            }
        }

        /// <summary>Alice makes a room and this start joins it from the list; her menu goes up to start.</summary>
        static OtherStart AliceStartsARoomOfTwo(string save)
        {
            var alice = new OtherStart(2, "Alice", save: save);
            alice.Run(ToMainMenu);
            alice.Run(ToLobby);
            alice.Run(CreateRoomKeys("Room One"));
            OpenLobby(save: save);
            Run("press RightArrow", "press Return", "press Return", "frames 60");
            AliceSeesTheSecondPlayer(alice);
            Alice(alice, "press UpArrow", "press Return");
            return alice;
        }

        /// <summary>The run of two on the returning save: Alice starts it, both go through the genius trees (finish)
        /// to StartStage, where both heroes are up and the keys move them.</summary>
        internal static OtherStart RunOfTwo()
        {
            OtherStart alice = AliceStartsARoomOfTwo("returning");
            Together(alice, () => Scene == "GeniusUI" && aliceScene == "GeniusUI", "the genius trees on both");
            Alice(alice, "press Escape", "frames 30", "press Return");
            Run("press Escape", "frames 30", "press Return");
            Together(alice, () => Scene == "StartStage" && DDSystem.Instance.heros.Count == 2
                && DDSystem.Instance.inputCtrl.inputLayer == InputController.InputLayer.GAME && aliceScene == "StartStage", "both heroes up in StartStage");
            return alice;
        }

        /// <summary>Both heroes walk right out of the start stage; its way out takes both starts to level1_hall_1.</summary>
        static void BothWalkIntoTheHall(OtherStart alice)
        {
            Input.Press(KeyCode.RightArrow);
            for (int i = 0; i < 80 && Scene == "StartStage"; i++)
            {
                Run("frames 6");
                Alice(alice, "press RightArrow 6");
            }
            Input.Release(KeyCode.RightArrow);
            Together(alice, () => Scene == "level1_hall_1" && aliceScene == "level1_hall_1" && DDSystem.Instance.heros.Count == 2
                && DDSystem.Instance.inputCtrl.inputLayer == InputController.InputLayer.GAME, "the next stage on both");
        }

        static Hero Mine => DDSystem.Instance.heros.Single(h => h.IsOwner);
        static Hero Hers => DDSystem.Instance.heros.Single(h => !h.IsOwner);

        /// <summary>Alice's start's "heroes": her own hero's and this start's hero's position as she has them.</summary>
        static (Vector2 own, Vector2 other, List<string> lines) AliceHeroes(OtherStart alice)
        {
            List<string> lines = Alice(alice, "heroes").Where(line => line.StartsWith("[hero] ")).ToList();
            Vector2 At(string whose)
            {
                Match m = Regex.Match(lines.Single(line => line.Contains(whose)), @"at \(([-\d.]+), ([-\d.]+),");
                return new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
            }
            return (At("(own)"), At("(other's)"), lines);
        }

        /// <summary>This start's hero walks (its keys held here) while Alice's start runs the same frames.</summary>
        static void Walk(OtherStart alice, KeyCode key, int steps)
        {
            Input.Press(key);
            for (int i = 0; i < steps; i++)
            {
                Run("frames 6");
                Alice(alice, "frames 6");
            }
            Input.Release(key);
            Turns(alice, 3);
        }

        /// <summary>Both starts run six frames, in turn, n times.</summary>
        static void Turns(OtherStart alice, int n)
        {
            for (int i = 0; i < n; i++)
            {
                Run("frames 6");
                Alice(alice, "frames 6");
            }
        }

        /// <summary>Alice's hero, as this start sees it, walked by her keys to a point.</summary>
        static void AliceWalksTo(OtherStart alice, Vector3 at)
        {
            for (int i = 0; i < 60; i++)
            {
                Vector3 d = at - Hers.transform.position;
                if (Mathf.Abs(d.y) > 0.3f)
                    Alice(alice, d.y > 0 ? "press UpArrow 5" : "press DownArrow 5");
                else if (Mathf.Abs(d.x) > 0.3f)
                    Alice(alice, d.x > 0 ? "press RightArrow 5" : "press LeftArrow 5");
                else
                    return;
                Run("frames 6");
                Alice(alice, "frames 1");
                Run("frames 1");
            }
        }

        /// <summary>This start's hero, walked by its keys towards a point until the condition holds.</summary>
        static void MineWalks(OtherStart alice, Func<Vector3> to, Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Vector3 d = to() - Mine.transform.position;
                Run(Mathf.Abs(d.y) > 0.2f ? (d.y > 0 ? "press UpArrow 3" : "press DownArrow 3") : (d.x > 0 ? "press RightArrow 3" : "press LeftArrow 3"));
                Alice(alice, "frames 4");
            }
        }

        /// <summary>The master starts the game; the records are exchanged (each client holds the party's two
        /// records) and both clients, on new records, load the prologue, then the tutorial with both heroes: each
        /// start's own hero is its own, the other's a copy.</summary>
        [Fact]
        public void TheMasterStartsTheGameAndBothLoadThePrologueWithBothHeroes()
        {
            using OtherStart alice = AliceStartsARoomOfTwo(null);
            Together(alice, () => Scene == "chapter0_scene1_dukeSecretRoom" && aliceScene == "chapter0_scene1_dukeSecretRoom", "the prologue on both");

            Assert.Equal(GameType.OnlineMutilPlayer, GameSettingMgr.singleton.gameType);
            Assert.Equal(new[] { "Steam_1", "Steam_2" }, DDSystem.Instance.gameDataMgr.recordMgr_list.Select(r => r.ownerUniqueId).OrderBy(id => id));
            Together(alice, () => Scene == "chapter2_scene1_tutor" && DDSystem.Instance.heros.Count == 2 && aliceScene == "chapter2_scene1_tutor"
                && Alice(alice, "heroes").Count(line => line.Contains("(own)") || line.Contains("(other's)")) == 2, "the tutorial with both heroes on both");
            Assert.Equal("Steam_1", Mine.UserUniqueID);
            Assert.Equal("Steam_2", Hers.UserUniqueID);
            (Vector2 own, Vector2 other, _) = AliceHeroes(alice);
            Assert.InRange(Vector2.Distance(own, Hers.transform.position), 0f, 0.3f);
            Assert.InRange(Vector2.Distance(other, Mine.transform.position), 0f, 0.3f);
        }

        /// <summary>Each start moves its own hero by its own keys and the other start sees it move and strike;
        /// the hall's slime, killed on the master (by her hero), drops its coins on both and then goes on both.</summary>
        [Fact]
        public void EachStartsHeroMovesAndStrikesOnBothAndAKillDropsForBoth()
        {
            using OtherStart alice = RunOfTwo();
            Vector3 start = Mine.transform.position;

            Walk(alice, KeyCode.RightArrow, 5);
            Assert.True(Mine.transform.position.x > start.x + 1f);
            Assert.InRange(AliceHeroes(alice).other.x - Mine.transform.position.x, -0.3f, 0.3f);

            Vector3 hers = Hers.transform.position;
            for (int i = 0; i < 5; i++)
            {
                Alice(alice, "press DownArrow 5");
                Run("frames 6");
            }
            Together(alice, () => Hers.transform.position.y < hers.y - 0.5f, "her hero walking down");
            Turns(alice, 3);
            Assert.InRange(AliceHeroes(alice).own.y - Hers.transform.position.y, -0.3f, 0.3f);

            Run("press K");
            bool seen = false;
            for (int i = 0; i < 10 && !seen; i++, Run("frames 3"))
                seen = Alice(alice, "frames 3", "heroes").Any(line => line.Contains("(other's)") && line.EndsWith("striking"));
            Assert.True(seen, "Alice saw the blow");
            Alice(alice, "press K");
            Together(alice, () => Hers.GetComponent<HeroAnim>().isCommonAttack(), "her blow");

            // Both through the gate into the hall, where her hero strikes the slime until it dies.
            Input.Press(KeyCode.RightArrow);
            for (int i = 0; i < 40; i++)
            {
                Run("frames 6");
                Alice(alice, "press RightArrow 6");
            }
            Input.Release(KeyCode.RightArrow);
            Monster slime = GameObject.Find("Slime").GetComponent<Monster>();
            Assert.False(slime.IsOwner);
            for (int i = 0; i < 30 && !UnityEngine.Object.FindObjectsOfType<Coin>().Any(); i++)
            {
                AliceWalksTo(alice, slime.transform.position - new Vector3(1f, 0f, 0f));
                Alice(alice, "press RightArrow", "press K");
                Turns(alice, 4);
            }
            // Its coins, made by the master, are here too.
            Coin[] coins = UnityEngine.Object.FindObjectsOfType<Coin>();
            Assert.NotEmpty(coins);
            Assert.All(coins, coin => Assert.Equal(PhotonNetwork.masterClient.ID, coin.photonView.ownerId));
            // Its death played, the master removes it on both.
            Together(alice, () => GameObject.Find("Slime") == null, "the dead slime gone here");
            Assert.Contains("[text] Slime = (not shown)", Alice(alice, "text Slime"));
        }

        /// <summary>The start stage's way out, taken by both heroes, changes the stage on both; there (level1_hall_1)
        /// Alice's hero falls on the spear trap and this start's hero revives her; then both stand on the trap until both
        /// are down (this one struck here, as the trap's strike reaches this start) and the run is over on both: her
        /// confirm takes both to the statistics.</summary>
        [Fact]
        public void TheWayOutTheReviveAndTheGameOverGoOnBothStarts()
        {
            using OtherStart alice = RunOfTwo();
            BothWalkIntoTheHall(alice);

            Vector3 trap = GameObject.Find("spear_trap").transform.position;
            AliceWalksTo(alice, trap);
            Together(alice, () => !Hers.IsAlive, "her hero down");
            Assert.Contains(Alice(alice, "heroes"), line => line.Contains("(own)") && line.EndsWith(" down"));
            MineWalks(alice, () => Hers.transform.position, () => Mine.AnotherDyingHero == Hers);
            Turns(alice, 2);
            Run("press Return");   // the prayer: the master grants it, the revive bar runs
            ReviveUI revive = UIMgr.Instance.reviveUIMgr.GetReviveUI(Hers.name);
            Together(alice, () => revive.GetReveiveResult() > 0.3f, "the marker in the zone");
            Run("press Return");
            Together(alice, () => Hers.IsAlive && Alice(alice, "heroes").Any(line => line.Contains("(own)") && !line.EndsWith(" down")), "her hero up on both");

            // SpearTrap's loop runs on the master; its strike, played here by the trap's PhotonAnimatorView, downs
            // this start's hero here (a blow counts on the struck hero's owner's side).
            AliceWalksTo(alice, trap);
            MineWalks(alice, () => trap, () => Mathf.Abs(trap.x - Mine.transform.position.x) < 0.3f && Mathf.Abs(trap.y - Mine.transform.position.y) < 0.2f);
            Together(alice, () => !Mine.IsAlive && !Hers.IsAlive && UIMgr.Instance.gameOverAnim.gameObject.activeInHierarchy, "the game over here");
            Assert.True(GameSettingMgr.singleton.isGameOver);
            Together(alice, () => Alice(alice, "heroes").Any(line => line.Contains("(other's)") && line.EndsWith(" down")), "this hero down on her start");
            // Her confirm on her game-over menu (pressed until her menu takes it) takes both to the statistics.
            for (int i = 0; i < 100 && Scene != "StatisticUI"; i++)
            {
                Alice(alice, "press Return", "frames 6");
                Run("frames 6");
            }
            Together(alice, () => Scene == "StatisticUI" && aliceScene == "StatisticUI", "the statistics on both");
        }
    }
}
