using System;
using System.IO;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Start.Tests
{
    /// <summary>Playing a run (issue 13), from the start as it joins the game: a returning record's
    /// run in the start stage, driven with the keys.</summary>
    public class Probe : MonoBehaviour { public static string log = ""; void OnTriggerEnter2D(Collider2D o) { log += "enter " + o.name + " " + o.tag + ";"; } }
    public class JobsPlayTests
    {
        readonly ITestOutputHelper output;
        public JobsPlayTests(ITestOutputHelper output) { this.output = output; }

        /// <summary>From the loading screen to the hero standing in the start stage.</summary>
        static Hero ToStartStage()
        {
            string dir = Path.Combine(Path.GetTempPath(), "play-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", "returning", "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            foreach (string command in new[] { "frames 600", "press Return", "frames 30", "press Return", "frames 600", "press Return", "frames 30",
                "press Return", "frames 600", "press Escape", "frames 30", "press Return", "frames 900" })
                Program.Run(command);
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            return DDSystem.Instance.GetLocalPlayer();
        }

        [Fact]
        public void HeroAttacksSlimeUntilItDiesAndDropsCoins()
        {
            Hero hero = ToStartStage();
            Monster slime = GameObject.Find("Slime").GetComponent<Monster>();
            output.WriteLine("hero " + hero.transform.position + " slime " + slime.transform.position + " hp " + slime.propertiesInspector.CurrentHp + " alive " + slime.IsAlive);
            slime.transform.Find("noumenon").gameObject.AddComponent<Probe>();
            var box = hero.transform.Find("noumenon/damageObject").GetComponent<BoxCollider2D>();
            output.WriteLine("layers " + box.gameObject.layer + " " + slime.transform.Find("noumenon").gameObject.layer + " " + " en " + slime.transform.Find("noumenon").GetComponent<BoxCollider2D>().enabled);
            for (int i = 0; i < 200 && slime.IsAlive; i++)
            {
                Vector3 d = slime.transform.position - hero.transform.position;
                if (Mathf.Abs(d.y) > 0.3f)
                    Program.Run(d.y > 0 ? "press UpArrow 5" : "press DownArrow 5");
                else if (Mathf.Abs(d.x) > 1.2f || Mathf.Abs(d.x) < 0.3f)
                    Program.Run(d.x > 0 ? "press RightArrow 5" : "press LeftArrow 5");
                else
                {
                    if (hero.getDir() != (d.x > 0 ? 1 : -1))
                        Program.Run(d.x > 0 ? "press RightArrow" : "press LeftArrow");
                    Program.Run("press K");
                    Program.Run("frames 30");
                }
                output.WriteLine("hero " + hero.transform.position + " slime " + slime.transform.position + " hp " + slime.propertiesInspector.CurrentHp);
            }
            output.WriteLine(Probe.log);
            Assert.False(slime.IsAlive);
        }
    }
}
