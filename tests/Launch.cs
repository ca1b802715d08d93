using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start.Tests
{
    /// <summary>The start as a new process runs it, from a fresh data folder holding a save.</summary>
    static class Launch
    {
        /// <summary>The keys from the main menu, on a returning record, to its run in StartStage.</summary>
        public static readonly string[] ToStartStage = { "frames 600", "press Return", "frames 30", "press Return", "frames 600",
            "press Return", "frames 30", "press Return", "frames 600", "press Escape", "frames 30", "press Return" };

        /// <summary>Resets the engine, copies start/Saves/SAVE into a new data folder and loads the first scene.</summary>
        public static void WithSave(string save)
        {
            string dir = Path.Combine(Path.GetTempPath(), "solvenex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", save, "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
        }

        public static void Run(params string[] commands)
        {
            foreach (string command in commands)
                Program.Run(command);
        }
    }
}
