using System;
using System.Collections.Generic;
using System.IO;
using InControl;
using MiniJSON;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The input, save and JSON stand-ins under the game's own persistence and input code.</summary>
    public class LibsTests
    {
        private static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "libs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A run of the program on the save folder: the first scene, then frames until the system's input is set up.</summary>
        private static DDSystem StartRun(string dataDir)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            Engine.Reset();
            Start.Scenes.Register();
            SceneManager.LoadScene(Start.Scenes.First);
            for (int i = 0; i < 3000; i++)
            {
                Engine.Step();
                DDSystem system = DDSystem.Instance;
                if (system != null && system.inputMapping != null && system.inputMapping.menu_key_mapping != null
                    && SceneManager.GetActiveScene().name == "MainMenu")
                {
                    Engine.Step(10);
                    return system;
                }
            }
            throw new Exception("the main menu was not reached");
        }

        /// <summary>Takes the presses the input controller reports while it listens, as the game's menus do.</summary>
        private class PressListener : Observer
        {
            public readonly List<InputController.KeyType> pressed = new List<InputController.KeyType>();

            public void onNotify(ObEvent obEvent)
            {
                if (obEvent.type == ObEventType.ButtomWasPressed)
                    pressed.Add(((InputListeningData)obEvent.obj).input_key);
            }
        }

        [Fact]
        public void ReboundKeyIsSavedReadBackAndSeenPressed()
        {
            string dir = NewDataDir();
            DDSystem system = StartRun(dir);
            // The binding screen's save: the keyboard's voice chat key (31 + Voice_Chat), which the
            // menus use too, goes from T to F.
            int index = 31 + (int)InputController.KeyType.Voice_Chat;
            var changed = new List<BindingKey>(system.inputMapping.key_mapping);
            changed[index] = new BindingKey((int)Key.F);
            system.inputMapping.SaveKeyMapping(changed);

            system = StartRun(dir);
            Assert.Equal(new[] { (int)Key.F }, system.inputMapping.key_mapping[index].bindings);
            var listener = new PressListener();
            InputListeningSub.GetInstance().addObserver(listener);
            system.inputCtrl.inputLayer = InputController.InputLayer.Listener;
            try
            {
                Start.Program.Run("press T");
                Assert.DoesNotContain(InputController.KeyType.Voice_Chat, listener.pressed);
                Start.Program.Run("press F");
                Assert.Contains(InputController.KeyType.Voice_Chat, listener.pressed);
            }
            finally
            {
                InputListeningSub.GetInstance().removeObserver(listener);
            }
        }

        [Fact]
        public void GameRecordIsSavedWithMiniJsonAndReadBack()
        {
            string dir = NewDataDir();
            // The first run reads the built-in default record (its slots not comma-separated) and
            // the game writes it back stamped with the player's id.
            StartRun(dir);
            var record = (Dictionary<string, object>)Json.Deserialize(GameDataPersistance.GetRecordData());
            var slots = (List<object>)record["record"];
            Assert.Equal(4, slots.Count);
            var slot = (Dictionary<string, object>)slots[2];
            Assert.Equal(1L, slot["gameRound"]);
            Assert.Equal("1970/01/01 00:00", slot["time"]);
            var trees = (List<object>)((Dictionary<string, object>)slot["genius"])["tree_list"];
            Assert.Equal(false, ((Dictionary<string, object>)trees[3])["isUnLock"]);

            slot["gameRound"] = 3;
            slot["time"] = "2026/12/14 01:00";
            ((List<object>)slot["unLockEquip"]).Add("Sword");
            GameDataPersistance.SetRecordData(Json.Serialize(record));
            GameDataPersistance.SaveData();

            StartRun(dir);
            var back = (Dictionary<string, object>)Json.Deserialize(GameDataPersistance.GetRecordData());
            var backSlots = (List<object>)back["record"];
            var backSlot = (Dictionary<string, object>)backSlots[2];
            Assert.Equal(3L, backSlot["gameRound"]);
            Assert.Equal("2026/12/14 01:00", backSlot["time"]);
            Assert.Equal(new List<object> { "Sword" }, backSlot["unLockEquip"]);
            Assert.Equal(1L, ((Dictionary<string, object>)backSlots[0])["gameRound"]);
            Assert.Equal(record["playerID"], back["playerID"]);
        }
    }
}
