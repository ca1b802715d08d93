using System;
using System.IO;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Start.Tests
{
    /// <summary>The start path through the start's own builders and commands.</summary>
    public class StartTests
    {
        /// <summary>
        /// From the loading screen to the main menu; Single player; a record slot of a returning
        /// player (a new record goes to the prologue instead); the genius trees; the start stage,
        /// where the hero is spawned, walks right with the arrow key and through the gate into the hall.
        /// </summary>
        [Fact]
        public void MainMenuToNewRunToHeroMovingInStartStage()
        {
            string dir = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", "returning", "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            // As in a new process: the local Photon server starts afresh before the scene views register.
            Assert.False(PhotonNetwork.connected);
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            try
            {
                Run();
            }
            finally
            {
                // The game's singletons outlive Engine.Reset: its objects go with their OnDestroy, which
                // takes them out of the game's subjects.
                foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
                    UnityEngine.Object.Destroy(go);
                Engine.Step();
            }
        }

        static void Run()
        {

            Program.Run("frames 600");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.NotNull(UIMgr.Instance.mainMenu);

            Program.Run("press Return");   // any key shows the menu, on Single player
            Program.Run("frames 30");
            Program.Run("press Return");   // Single player
            Program.Run("frames 600");
            Assert.Equal("LoadData", SceneManager.GetActiveScene().name);

            Program.Run("press Return");   // the first slot
            Program.Run("frames 30");
            Program.Run("press Return");   // play
            Program.Run("frames 600");
            Assert.Equal("GeniusUI", SceneManager.GetActiveScene().name);

            Program.Run("press Escape");   // to the finish entry
            Program.Run("frames 30");
            Program.Run("press Return");   // finish: the run starts
            Program.Run("frames 900");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);

            Hero hero = DDSystem.Instance.GetLocalPlayer();
            Assert.NotNull(hero);
            Assert.NotNull(hero.Weapon);
            float x = hero.transform.position.x;
            Program.Run("press RightArrow 60");
            Assert.True(hero.transform.position.x > x + 1, "the hero walked from " + x + " to " + hero.transform.position.x);

            Program.Run("press RightArrow 90");   // on through the first room's gate, into the hall
            Program.Run("frames 180");
            Assert.Equal(UITextCtrl.Instance.prison_str[GameSettingMgr.singleton.language], UIMgr.Instance.stageName.GetComponent<TMPro.TextMeshProUGUI>().text);
        }
    }
}
