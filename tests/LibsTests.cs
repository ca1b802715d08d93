// Enabled once the game's files these tests go through are in the build (InputMapping,
// InputController, DDSystem, GameDataPersistance, NetworkMgr and the lobby controllers): they wait
// on the cluster around DDSystem/UIMgr. Then delete this #if and its #endif.
#if LIBS_GAME_FILES_IN_BUILD
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using InControl;
using MiniJSON;
using Solvenex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LibsTests
    {
        /// <summary>A new run: an empty world, the game data folder given, the saved data read as LoadData reads it.</summary>
        private static void StartRun(string dataDir)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            Engine.Reset();
            var net = new GameObject("NetworkCtrl");
            net.AddComponent<DiscordController>();
            net.AddComponent<SteamGameLobbyCtrl>();
            net.AddComponent<PunGameLobbyCtrl>();
            GameDataPersistance.gameData_persistence = new GameDataPersistance.GameData();
            GameDataPersistance.LoadData();
        }

        private static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "libs-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>"system/SingleSystem" with the input components, as DDSystem finds them; the
        /// inspector's key icon lists are empty.</summary>
        private static InputController BuildInput(out InputMapping mapping)
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var system = new GameObject("system");
            var single = new GameObject("SingleSystem");
            single.transform.SetParent(system.transform);
            mapping = single.AddComponent<InputMapping>();
            foreach (string field in new[] { "keyBoard_list", "keyBoardInfo_list", "joystick_list", "joystickSprite_list" })
            {
                FieldInfo f = typeof(InputMapping).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
                f.SetValue(mapping, Activator.CreateInstance(f.FieldType));
            }
            var input = single.AddComponent<InputController>();
            system.AddComponent<DDSystem>();
            Engine.Step(1);
            return input;
        }

        [Fact]
        public void Rebound_key_is_saved_read_back_and_seen_pressed()
        {
            string dir = NewDataDir();
            StartRun(dir);
            BuildInput(out InputMapping mapping);
            // The rebinding menu's save: the keyboard Jump (31 + Jump) moves from Space to F.
            var changed = new List<BindingKey>(mapping.key_mapping);
            changed[31 + (int)InputController.KeyType.Jump] = new BindingKey((int)Key.F);
            mapping.SaveKeyMapping(changed);

            StartRun(dir);
            InputController input = BuildInput(out mapping);
            Assert.Equal(new[] { (int)Key.F }, mapping.key_mapping[31 + (int)InputController.KeyType.Jump].bindings);
            Input.Press(KeyCode.F);
            Engine.Step(1);
            Assert.True(input.GetKeyDown(InputController.KeyType.Jump));
            Input.Release(KeyCode.F);
            Input.Press(KeyCode.Space);
            Engine.Step(1);
            Assert.False(input.GetKeyDown(InputController.KeyType.Jump));
        }

        [Fact]
        public void Game_record_is_saved_with_minijson_and_read_back()
        {
            string dir = NewDataDir();
            // A first run reads the built-in default record (its slots not comma-separated) and
            // writes it back stamped with the player's id.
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
            var backSlot = (Dictionary<string, object>)((List<object>)back["record"])[2];
            Assert.Equal(3L, backSlot["gameRound"]);
            Assert.Equal("2026/12/14 01:00", backSlot["time"]);
            Assert.Equal(new List<object> { "Sword" }, backSlot["unLockEquip"]);
            Assert.Equal(record["playerID"], back["playerID"]);
            Assert.Equal(1L, ((Dictionary<string, object>)((List<object>)back["record"])[0])["gameRound"]);
        }
    }
}
#endif
