using System;
using System.IO;
using Solvenex;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The title jobs run as the start runs them: the title screen and main menu, continuing the
    /// last run, a new single-player run, and a new record's prologue and tutorial.
    /// </summary>
    public class JobsTitleTests : IDisposable
    {
        /// <summary>
        /// The start, as a new process, up to the title screen, with the data folder given (else a
        /// fresh one) and the platform language given.
        /// </summary>
        static string Launch(string dir = null, string platformLanguage = "english")
        {
            typeof(GameSettingMgr).GetField("m_singleton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            if (dir == null)
            {
                dir = Path.Combine(Path.GetTempPath(), "jobs-title-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
            }
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Environment.SetEnvironmentVariable("STEAM_LANGUAGE", platformLanguage);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Program.Run("frames 300");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            return dir;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STEAM_LANGUAGE", null);
            // The game's singletons outlive Engine.Reset: its objects go with their OnDestroy.
            foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
                Object.Destroy(go);
            Engine.Step();
            typeof(GameSettingMgr).GetField("m_singleton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        static MainMenu Menu => UIMgr.Instance.mainMenu;
        static bool ContinueShown => Menu.menuList[0].transform.parent.gameObject.activeSelf;
        static bool Selected(int entry) => Menu.menuList[entry].activeSelf;
        static DMR_AD Banner => Menu.GetComponentInChildren<DMR_AD>(true);

        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        /// <summary>The first launch takes the platform's language; the title shows the version
        /// and the wishlist banner in that language; any key opens the menu, on Single player when
        /// there is no run to continue.</summary>
        [Fact]
        public void FirstLaunchTitleScreenInThePlatformLanguageThenAnyKeyOpensTheMenu()
        {
            Launch(platformLanguage: "schinese");

            Assert.Equal(GameLanguage.SimplifiedChinese, GameSettingMgr.singleton.language);
            Assert.Equal("1.0.0", Menu.transform.Find("versionText").GetComponent<TextMeshProUGUI>().text);
            Assert.True(Banner.gameObject.activeInHierarchy);
            Assert.Equal("添加我们的新游戏进愿望单吧!!", Banner.transform.Find("ad/tips_text").GetComponent<TextMeshProUGUI>().text);

            Program.Run("press Return");
            Program.Run("frames 30");
            Assert.False(ContinueShown);
            Assert.True(Selected(1));
            Assert.Equal(InputController.InputLayer.MainMenu, DDSystem.Instance.inputCtrl.inputLayer);
        }

        /// <summary>The platform's language is taken on the first launch only: a language the player
        /// chose stays on the next launch while the platform's stays the same.</summary>
        [Fact]
        public void LaterLaunchKeepsThePlayersLanguage()
        {
            string dir = Launch();
            // As the game settings do: the language set, the settings saved and written.
            GameSettingMgr.singleton.language = GameLanguage.German;
            GameSettingMgr.singleton.Save();
            GameDataPersistance.SaveData();

            Launch(dir);
            Assert.Equal(GameLanguage.German, GameSettingMgr.singleton.language);
        }

        /// <summary>The banner hides itself for good once closed three times (one close a launch).</summary>
        [Fact]
        public void WishlistBannerGoneAfterThreeCloses()
        {
            string dir = null;
            for (int i = 0; i < 3; i++)
            {
                dir = Launch(dir);
                Assert.True(Banner.gameObject.activeInHierarchy, "shown on launch " + (i + 1));
                Program.Run("click " + PathOf(Banner.transform) + "/ad/close_btn");
                Assert.False(Banner.gameObject.activeSelf);
            }
            Launch(dir);
            Assert.False(Banner.gameObject.activeSelf);
        }

        /// <summary>A loadable saved run is not offered when it was saved under another profile
        /// version; the new version is recorded.</summary>
        [Fact]
        public void ContinueHiddenWhenTheProfileVersionDiffers()
        {
            string dir = Launch();
            PlayerPrefs.SetString("profile", "{\"profile\":{\"isCanLoadProfile\":true,\"curStage\":\"level1_hall_1\"}}");
            PlayerPrefs.SetString("profile_version", "0.9");
            PlayerPrefs.Save();

            Launch(dir);
            Program.Run("press Return");
            Program.Run("frames 30");
            Assert.False(ContinueShown);
            Assert.True(Selected(1));
            Assert.Equal("1.0", GameDataPersistance.GetProfileVersionInfo());
        }

        /// <summary>The launch argument of a Steam invitation, "+connect_lobby &lt;lobby id&gt;", read by the
        /// main menu once: the game tries to join that lobby, which is not here, and says so. (The start
        /// is run as its own process: the menu reads the process's command line.)</summary>
        [Fact]
        public void ConnectLobbyArgumentJoinsTheLobbyGiven()
        {
            string dir = Path.Combine(Path.GetTempPath(), "jobs-title-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var start = new System.Diagnostics.ProcessStartInfo("dotnet", "Start.dll +connect_lobby 104145741382942727")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["GAME_DATA_DIR"] = dir;
            using var process = System.Diagnostics.Process.Start(start);
            process.StandardInput.Write("frames 180\ntext UI_Root/Forward_Canvas/SceneChangeAnim/TipsText\nquit\n");
            process.StandardInput.Close();
            string log = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Contains("[text] UI_Root/Forward_Canvas/SceneChangeAnim/TipsText = Could not join the room", log);
        }

        /// <summary>A data folder with the start's save of a run to continue (start/Saves/continue),
        /// its profile changed by the edit given.</summary>
        static string ContinueSave(Action<System.Text.Json.Nodes.JsonObject> edit = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "jobs-title-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var prefs = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Saves", "continue", "PlayerPrefs.json")));
            var profile = System.Text.Json.Nodes.JsonNode.Parse((string)prefs["string"]["profile"]).AsObject();
            edit?.Invoke(profile["profile"].AsObject());
            prefs["string"]["profile"] = profile.ToJsonString();
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), prefs.ToJsonString());
            return dir;
        }

        /// <summary>The title menu opened on Continue, then Continue chosen.</summary>
        static void Continue()
        {
            Program.Run("press Return");
            Program.Run("frames 30");
            Assert.True(ContinueShown);
            Assert.True(Selected(0));
            Program.Run("press Return");
        }

        /// <summary>Continue loads the saved run: the party is rebuilt from the profile (health,
        /// weapon and armour, money) in the saved stage, whose chest the run had opened stands open;
        /// the stage's NPC states are back.</summary>
        [Fact]
        public void ContinueRestoresThePartyInTheSavedStage()
        {
            Launch(ContinueSave());
            Continue();
            for (int i = 0; i < 1200 && !DDSystem.Instance.profileMgr.IsLoadEnd; i++)
                Engine.Step();
            Program.Run("frames 60");

            Assert.True(DDSystem.Instance.profileMgr.IsLoadEnd);
            Assert.Equal("level1_hall_1", SceneManager.GetActiveScene().name);
            Assert.Equal("level1_hall_1", DDSystem.Instance.stageCtrl.cur_stage.stageName);
            Hero hero = Assert.Single(DDSystem.Instance.heros);
            Assert.Equal(130, hero.propertiesInspector.maxHp);
            Assert.Equal(77, hero.propertiesInspector.CurrentHp);
            Assert.Equal("Short_Sword", hero.Weapon.itemName);
            Assert.Equal(11, hero.Weapon.Sync_Seed);
            Assert.Equal("Leather_Armor", hero.Armor.itemName);
            Assert.Equal(150, DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).GetMoney());
            // The chest the run had opened stands open.
            Chest chest = Object.FindObjectOfType<Chest>();
            Assert.Equal("chest_0_level_1_1", chest.name);
            Assert.True(chest.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("opened"));
            Assert.Equal(2, DDSystem.Instance.profileMgr.profileHolder.GetCurStageNPCState("smith"));
            Assert.Equal(InputController.InputLayer.GAME, DDSystem.Instance.inputCtrl.inputLayer);
        }

        /// <summary>A profile the menu takes for loadable but that can't be read (no stage seed) shows
        /// the load error and goes back to the main menu.</summary>
        [Fact]
        public void UnreadableProfileBackToTheMenu()
        {
            Launch(ContinueSave(p => p.Remove("stageSeed")));
            Continue();
            Program.Run("frames 120");
            Assert.Equal("Could not load the saved game", UIMgr.Instance.sceneChange.transform.Find("TipsText").GetComponent<TextMeshProUGUI>().text);
            Program.Run("frames 300");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        /// <summary>A load that never ends (the saved armour is no item) is given up by the watchdog
        /// after 25 seconds: back to the main menu.</summary>
        [Fact]
        public void StuckProfileLoadBackToTheMenuAfterTheWatchdog()
        {
            Launch(ContinueSave(p => p["hero_list"][0]["armor"]["name"] = "No_Such_Armor"));
            Continue();
            Program.Run("frames 1200");
            Assert.False(DDSystem.Instance.profileMgr.IsLoadEnd);
            Assert.NotEqual("MainMenu", SceneManager.GetActiveScene().name);
            Program.Run("frames 600");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        /// <summary>Single player sets up a one-player PVE run and the record slots load
        /// inside Photon's offline room.</summary>
        [Fact]
        public void SinglePlayerStartsInTheOfflineRoom()
        {
            Launch();
            Program.Run("press Return");
            Program.Run("frames 30");
            Program.Run("press Return");   // Single player
            Program.Run("frames 300");

            Assert.Equal("LoadData", SceneManager.GetActiveScene().name);
            Assert.Equal(1, GameSettingMgr.singleton.player_num);
            Assert.Equal(GameMode.PVE, GameSettingMgr.singleton.gameMode);
            Assert.Equal(GameType.SingelPlayer, GameSettingMgr.singleton.gameType);
            Assert.True(PhotonNetwork.offlineMode);
            Assert.True(PhotonNetwork.inRoom);
            Assert.StartsWith("LocalRoom", PhotonNetwork.room.Name);
            Assert.True(PhotonNetwork.isMasterClient);
        }

        /// <summary>From the title to a fresh record's slot: the prologue starts.</summary>
        static void NewRecordToPrologue()
        {
            Launch();
            Program.Run("press Return");
            Program.Run("frames 30");
            Program.Run("press Return");   // Single player
            Program.Run("frames 300");
            Program.Run("press Return");   // the first slot
            Program.Run("frames 30");
            Program.Run("press Return");   // play
            Program.Run("frames 120");
            Assert.Equal("chapter0_scene1_dukeSecretRoom", SceneManager.GetActiveScene().name);
        }

        /// <summary>A fresh record plays the prologue to its end, then the tutorial: the hero
        /// comes in with its first weapon and armour, the pick-up key is shown, and walking into the
        /// gate takes the hero on to the hall.</summary>
        [Fact]
        public void FreshRecordPlaysThePrologueThenTheTutorial()
        {
            NewRecordToPrologue();
            Program.Run("frames 660");     // the story's ten seconds
            Assert.Equal("chapter2_scene1_tutor", SceneManager.GetActiveScene().name);
            Program.Run("frames 480");

            Hero hero = DDSystem.Instance.GetLocalPlayer();
            Assert.NotNull(hero.Weapon);
            Assert.NotNull(hero.Armor);
            TutorUI tutor = Object.FindObjectOfType<TutorUI>();
            Assert.NotNull(tutor);
            Assert.Equal(DDSystem.Instance.inputMapping.GetKeyInfo(InputController.KeyType.PickUp).name, tutor.transform.Find("keyboard_buttom/keyboard_text").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Talk with the others", tutor.transform.Find("do_text").GetComponent<TextMeshProUGUI>().text);

            Program.Run("press RightArrow 240");
            Program.Run("frames 120");
            Assert.True(hero.transform.position.x > 25, "the hero is in the hall: " + hero.transform.position);
            Assert.Null(Object.FindObjectOfType<TutorUI>());
        }

        /// <summary>The prologue can be skipped, but only after its first two seconds; then one
        /// player's skip (everyone, offline) goes straight to the tutorial.</summary>
        [Fact]
        public void PrologueSkippedOnlyAfterTwoSeconds()
        {
            NewRecordToPrologue();
            Program.Run("press Escape");
            Program.Run("frames 60");
            Assert.Equal("chapter0_scene1_dukeSecretRoom", SceneManager.GetActiveScene().name);

            Program.Run("frames 60");
            Program.Run("press Escape");
            Program.Run("frames 120");
            Assert.Equal("chapter2_scene1_tutor", SceneManager.GetActiveScene().name);
        }
    }
}
