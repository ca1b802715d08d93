using System;
using System.IO;
using System.Linq;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Start.Tests
{
    /// <summary>Jobs of issue 14 (shops, NPCs, chests and scene machines), from the start to the start
    /// stage, where the start places an NPC, a chest and the shop left of the spawn points.</summary>
    public class JobsNpcTests
    {
        readonly ITestOutputHelper output;
        public JobsNpcTests(ITestOutputHelper output) { this.output = output; }

        /// <summary>The start's way from the main menu to the start stage, on a returning record.</summary>
        static Hero ToStartStage()
        {
            string dir = Path.Combine(Path.GetTempPath(), "npc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", "returning", "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            foreach (string c in new[] { "frames 600", "press Return", "frames 30", "press Return", "frames 600", "press Return", "frames 30", "press Return", "frames 600", "press Escape", "frames 30", "press Return", "frames 900" })
                Program.Run(c);
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            return DDSystem.Instance.GetLocalPlayer();
        }

        [Fact]
        public void Explore()
        {
            Hero hero = ToStartStage();
            output.WriteLine("hero at " + hero.transform.position);
            for (int i = 0; i < 12; i++)
            {
                Program.Run("press LeftArrow 30");
                output.WriteLine($"hero at {hero.transform.position} npc={hero.FocusNpc?.name} scene={hero.FocusSceneItem?.name} item={hero.FocusItemOnGround?.name}");
            }
            foreach (var p in UnityEngine.Object.FindObjectsOfType<ShopItemPedestal>())
                output.WriteLine(p.name + " " + p.transform.position + " " + p.priceText.text + " child=" + p.GetComponentInChildren<Item>()?.name);
        }
    }
}
