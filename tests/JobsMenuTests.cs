using System.Linq;
using System;
using System.IO;
using InControl;
using Solvenex;
using Start;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The option jobs of the main menu, run as the start runs them: settings, key bindings, the
    /// manual, achievements and quitting.
    /// </summary>
    public class JobsMenuTests
    {
        /// <summary>
        /// A fresh data folder (or the one given, for a restart) and the start up to the title menu.
        /// A new process also starts with no settings loaded; else the settings in memory stay.
        /// </summary>
        static string Launch(string dir = null, bool newProcess = true)
        {
            if (newProcess)
                typeof(GameSettingMgr).GetField("m_singleton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            if (dir == null)
            {
                dir = Path.Combine(Path.GetTempPath(), "jobs-menu-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
            }
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Program.Run("frames 300");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Program.Run("press Return");   // any key: the menu opens on Single player (no save to continue)
            Program.Run("frames 30");
            return dir;
        }

        static void Keys(params string[] keys)
        {
            foreach (string key in keys)
                Program.Run("press " + key);
        }

        /// <summary>Main menu, entry 4 (options), entry 0 (game settings).</summary>
        static void OpenGameSettings()
        {
            Keys("DownArrow", "DownArrow", "DownArrow", "Return");
            Program.Run("frames 10");
            Keys("Return");
            Program.Run("frames 5");
        }

        static GameSettingUI GameSettings => UIMgr.Instance.settingUI.transform.Find("gameSetting").GetComponent<GameSettingUI>();

        /// <summary>
        /// Music up, mic on, vsync on, the next language, save: the settings apply, the UI root is
        /// built again for the new language, and after a restart the same values are loaded.
        /// </summary>
        [Fact]
        public void SettingsApplyAndAreKeptAcrossARestart()
        {
            string dir = Launch();
            UIMgr before = UIMgr.Instance;
            OpenGameSettings();
            Program.Run("press RightArrow 30");                          // music slider up
            Keys("DownArrow", "DownArrow", "DownArrow", "Return");     // open mic
            Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Return"); // vsync
            Keys("DownArrow", "RightArrow", "Return", "Return");       // next language, to save, save
            Program.Run("frames 90");

            Assert.True(GameSettingMgr.singleton.bg_music_value > 0.55f);
            Assert.True(GameSettingMgr.singleton.isOpenMic);
            Assert.True(GameSettingMgr.singleton.isReceiveVoiceChat);   // the mic needs voice received
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal(GameLanguage.SimplifiedChinese, GameSettingMgr.singleton.language);
            Assert.NotSame(before, UIMgr.Instance);                      // the per-language UI root was built again
            Assert.Equal(InputController.InputLayer.Setting, DDSystem.Instance.inputCtrl.inputLayer);

            Launch(dir);
            Assert.Equal(GameLanguage.SimplifiedChinese, GameSettingMgr.singleton.language);
            Assert.True(GameSettingMgr.singleton.isOpenSync);
            OpenGameSettings();
            Assert.True(GameSettings.openMic_toggle.isOn);
            Assert.True(GameSettings.music_slider.value > 0.55f);
        }

        /// <summary>Leaving the game settings without saving puts the volumes back as they were,
        /// the sound effects heard too.</summary>
        [Fact]
        public void SettingsLeftWithoutSavingAreDropped()
        {
            Launch();
            OpenGameSettings();
            float music = GameSettingMgr.singleton.bg_music_value, sound = GameSettingMgr.singleton.sound_value;
            Program.Run("press RightArrow 30");
            Keys("DownArrow");
            Program.Run("press RightArrow 30");                          // sound slider up, heard at once
            Keys("Escape");
            Program.Run("frames 5");
            Assert.Equal(music, GameSettingMgr.singleton.bg_music_value);
            Assert.Equal(sound, GameSettingMgr.singleton.sound_value);
            var sources = (System.Collections.Generic.List<AudioSource>)typeof(AudioMgr).GetField("sources", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(DDSystem.Instance.audioMgr);
            Assert.NotEmpty(sources);
            Assert.All(sources, s => Assert.Equal(sound * 0.9f, s.volume, 3));
            Assert.False(GameSettings.gameObject.activeSelf);
            Assert.False(UIMgr.Instance.settingUI.isOtherCtrl);
        }

        /// <summary>Full screen (resolution 0) is asked of the screen when saved; vsync off caps the frame rate;
        /// the mic volume saved stays once the menu has closed.</summary>
        [Fact]
        public void ResolutionAndVsyncAreApplied()
        {
            Launch();
            OpenGameSettings();
            Keys("DownArrow", "DownArrow");
            Program.Run("press RightArrow 30");                          // mic volume up
            Keys("UpArrow", "UpArrow", "UpArrow", "LeftArrow", "LeftArrow", "Return");   // to save, save
            Program.Run("frames 10");
            Assert.True(Screen.fullScreen);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(58, Application.targetFrameRate);
            Program.Run("frames 90");
            Assert.False(GameSettings.gameObject.activeSelf);                 // closed
            Assert.True(GameSettingMgr.singleton.mic_volume > 0.55f);
        }

        /// <summary>Credits open from the settings menu with their texts and close with the back key.</summary>
        [Fact]
        public void CreditsShowAndClose()
        {
            Launch();
            Keys("DownArrow", "DownArrow", "DownArrow", "Return");
            Program.Run("frames 10");
            Keys("DownArrow", "DownArrow", "DownArrow", "Return");
            StaffUI staff = UIMgr.Instance.settingUI.GetComponentInChildren<StaffUI>();
            Assert.NotNull(staff);
            Assert.Equal(UITextCtrl.Instance.STAFF_str[GameLanguage.English], staff.staff_name_text.text);
            Keys("Escape");
            Assert.False(staff.gameObject.activeSelf);
            Assert.False(UIMgr.Instance.settingUI.isOtherCtrl);
        }

        static void OpenKeyboardBindings()
        {
            Keys("DownArrow", "DownArrow", "DownArrow", "Return");
            Program.Run("frames 10");
            Keys("DownArrow", "Return");                                   // keyboard
            Program.Run("frames 5");
        }

        /// <summary>
        /// Attack bound to J, which special attack uses: the key in use is asked about, yes moves it
        /// (special attack is left unbound), save stores it under Bindings, and after a restart the
        /// game's controls take J as attack.
        /// </summary>
        [Fact]
        public void KeyRebindReportsAKeyInUseAndIsInForceAfterARestart()
        {
            string dir = Launch();
            OpenKeyboardBindings();
            Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Return"); // row 4: attack
            Program.Run("frames 5");
            Keys("J");
            Program.Run("frames 5");
            SameKeyTips asked = UIMgr.Instance.settingUI.transform.Find("keyboard_control/sameKey_tips").GetComponent<SameKeyTips>();
            Assert.True(asked.gameObject.activeSelf);                        // the key in use is reported
            Keys("RightArrow", "Return");                                    // yes
            Program.Run("frames 5");
            Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "RightArrow", "Return"); // save
            Program.Run("frames 5");
            Assert.Contains("[45],[0]", PlayerPrefs.GetString("Bindings"));   // attack J, special attack none

            Launch(dir);
            InputMapping mapping = DDSystem.Instance.inputMapping;
            Assert.Equal((int)Key.J, mapping.key_mapping[31 + (int)InputController.KeyType.Attack].bindings[0]);
            GameSettingMgr.singleton.type_list = new System.Collections.Generic.List<ControllerType> { ControllerType.Controller_1 }; // as Single player sets it
            DDSystem.Instance.menuInputCtrl.SetGameButtom();                  // as a stage starts
            Input.Press(KeyCode.J);
            Engine.Step();
            Assert.True(DDSystem.Instance.inputCtrl.GetKeyDown(InputController.KeyType.Attack));
            Input.ReleaseAll();
        }

        /// <summary>No to the key-in-use question leaves both bindings as they were.</summary>
        [Fact]
        public void KeyInUseRefusedKeepsTheBindings()
        {
            Launch();
            string saved = PlayerPrefs.GetString("Bindings");
            OpenKeyboardBindings();
            Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Return");
            Program.Run("frames 5");
            Keys("J");
            Program.Run("frames 5");
            Keys("Return");                                                  // no
            Program.Run("frames 5");
            Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "RightArrow", "Return"); // save
            Program.Run("frames 5");
            Assert.Equal(saved, PlayerPrefs.GetString("Bindings"));
        }

        /// <summary>Reset to default puts a rebound key back before saving.</summary>
        [Fact]
        public void KeyResetToDefault()
        {
            Launch();
            string saved = PlayerPrefs.GetString("Bindings");
            OpenKeyboardBindings();
            Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Return");
            Program.Run("frames 5");
            Keys("Z");                                                       // a free key: bound at once
            Program.Run("frames 5");
            Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "Return"); // reset
            Keys("RightArrow", "Return");                                    // save
            Program.Run("frames 5");
            Assert.Equal(saved, PlayerPrefs.GetString("Bindings"));
        }

        /// <summary>With no gamepad attached, choosing a gamepad action listens for nothing.</summary>
        [Fact]
        public void GamepadRebindNeedsAPad()
        {
            Launch();
            Keys("DownArrow", "DownArrow", "DownArrow", "Return");
            Program.Run("frames 10");
            Keys("DownArrow", "DownArrow", "Return");                        // gamepad
            Keys("DownArrow", "Return");                                     // from back to the first action
            Program.Run("frames 10");
            Transform pad = UIMgr.Instance.settingUI.transform.Find("joystick_control");
            Assert.True(pad.gameObject.activeSelf);
            Assert.False(pad.Find("tips").gameObject.activeSelf);
        }

        /// <summary>
        /// With a pad in, up is bound to the left stick alone, then attack to the d-pad's up: the
        /// second choice is taken too, and save keeps both.
        /// </summary>
        [Fact]
        public void GamepadDPadBoundAfterADirectionRebindIsSaved()
        {
            try
            {
                Launch();
                Program.Run("pad 1");
                Keys("DownArrow", "DownArrow", "DownArrow", "Return");
                Program.Run("frames 10");
                Keys("DownArrow", "DownArrow", "Return");                    // gamepad
                Keys("DownArrow", "Return");                                 // up
                Program.Run("frames 10");
                Program.Run("pad 1 LeftStickUp");                            // up: the stick alone
                Program.Run("frames 5");
                Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "Return"); // attack
                Program.Run("frames 10");
                Program.Run("pad 1 DPadUp");
                Program.Run("frames 5");
                Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "RightArrow", "Return"); // save
                Program.Run("frames 5");
                Assert.Equal(new[] { (int)InputControlType.DPadUp }, DDSystem.Instance.inputMapping.key_mapping[(int)InputController.KeyType.Attack].bindings);
                Assert.Equal(new[] { (int)InputControlType.LeftStickUp }, DDSystem.Instance.inputMapping.key_mapping[0].bindings);
            }
            finally
            {
                foreach (InputDevice pad in InputManager.Devices.ToArray())
                    InputManager.DetachDevice(pad);
            }
        }

        /// <summary>The manual shows what was found or killed, and "???" for the rest.</summary>
        [Fact]
        public void ManualShowsWhatWasMetAndHidesTheRest()
        {
            Launch();
            DDSystem.Instance.manualDataMgr.AddKilledMonster("Slime");       // as a slime dies
            DDSystem.Instance.manualDataMgr.AddPickupEquip("Short_Sword");   // as the sword is picked up
            Keys("DownArrow", "DownArrow", "Return");                        // manual
            Program.Run("frames 60");
            Transform manual = UIMgr.Instance.manualUI.transform;
            string Shown(string path) => manual.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
            Assert.Equal("1 / " + DDSystem.Instance.manualDataMgr.equip_manual_list.Count, Shown("Equipment_Manual/Canvas/progress_text"));
            var cells = manual.Find("Equipment_Manual/Scroll View/Grid").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Where(t => t.name == "name_text").Select(t => t.text).ToList();
            Assert.Single(cells, "Short Sword");
            Assert.Contains("???", cells);
            Keys("DownArrow", "DownArrow");                                  // the monsters' page
            Assert.Equal("Slime", Shown("Monster_Manual/Scroll View/Grid/cell_0/name_text"));
            Assert.Equal("???", Shown("Monster_Manual/Scroll View/Grid/cell_1/name_text"));
            Keys("RightArrow");
            Assert.Equal(string.Format(UITextCtrl.Instance.kill_str[GameLanguage.English], 1), Shown("Monster_Manual/Intro/Statistics"));
            Keys("DownArrow");
            Assert.Equal("???", Shown("Monster_Manual/Intro/Name"));
            Keys("Escape", "Escape");
            Assert.False(manual.gameObject.activeSelf);
            Assert.Equal(InputController.InputLayer.MainMenu, DDSystem.Instance.inputCtrl.inputLayer);

            // A hidden treasure found since: the manual, opened again, lists it, and its items'
            // page scrolls over the longer list.
            DDSystem.Instance.manualDataMgr.AddPickupItem("GoldTooth");
            Keys("Return");
            Program.Run("frames 60");
            Keys("UpArrow");                                                 // the items' page
            UIItemManual items = manual.Find("Item_Manual").GetComponent<UIItemManual>();
            Assert.Contains(items.item_list, i => i.itemName == "GoldTooth");
            Assert.Equal(items.item_list.Count * 110f, manual.Find("Item_Manual/Scroll View/Grid").GetComponent<RectTransform>().sizeDelta.y);
            Assert.Equal(items.item_list.Count, manual.Find("Item_Manual/Scroll View/Grid").GetComponent<GridAndLoop>().maxIndex);
        }

        /// <summary>
        /// Through play: a record with nine talent levels (start/Saves/talents) buys
        /// its tenth in the talent trees on the way to a run. Rookie Treasure Hunter (ten levels) is
        /// reached: its progress is kept locally and sent to the platform's stats; Senior Treasure
        /// Hunter (thirty) keeps its progress locally only, until a stage change sends it.
        /// </summary>
        [Fact]
        public void TenthTalentLevelReachesRookieTreasureHunter()
        {
            Launch(SaveDir("talents"));
            Keys("Return");                                                   // single player
            Program.Run("frames 600");
            Keys("Return");                                                   // the first slot
            Program.Run("frames 30");
            Keys("Return");                                                   // play: the talent trees
            Program.Run("frames 600");
            Assert.Equal("GeniusUI", SceneManager.GetActiveScene().name);
            Keys("LeftArrow", "Return");                                      // the first talent
            Program.Run("frames 5");
            Assert.Equal(10, DDSystem.Instance.gameDataMgr.recordMgr_list[0].geniusMgr.level);

            SteamUserStats.GetStat("Rookie_Treasure_Hunter_progress", out int rookie);
            SteamUserStats.GetStat("Senior_Treasure_Hunter_progress", out int senior);
            Assert.Equal(10, rookie);
            Assert.Equal(10, PlayerPrefs.GetInt("Rookie_Treasure_Hunter_progress"));
            Assert.Equal(0, senior);
            Assert.Equal(10, PlayerPrefs.GetInt("Senior_Treasure_Hunter_progress"));

            Keys("Escape", "Return");                                         // finish: the start stage
            Program.Run("frames 900");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            SteamUserStats.GetStat("Senior_Treasure_Hunter_progress", out senior);
            Assert.Equal(10, senior);
        }

        /// <summary>
        /// The 85th kind of creature killed (as the manual counts them) gains Biologist: it is stored
        /// in the platform's stats and, once the platform confirms, in the local mirror. The platform
        /// keeps it: after a restart (the local mirror not written), the game reads it back from there.
        /// </summary>
        [Fact]
        public void AchievementGainedIsStoredOnThePlatformAndLocallyAndKept()
        {
            string dir = Launch();
            for (int i = 0; i < ManualDataMgr.BiologistNum; i++)
                DDSystem.Instance.manualDataMgr.AddKilledMonster("Creature_" + i);
            Program.Run("frames 2");                                         // the platform's callbacks
            SteamUserStats.GetAchievement(AchievementType.Biologist.ToString(), out bool achieved);
            Assert.True(achieved);
            Assert.Equal(1, PlayerPrefs.GetInt("Biologist_finish"));

            Launch(dir);
            SteamUserStats.GetAchievement(AchievementType.Biologist.ToString(), out achieved);
            Assert.True(achieved);
            Assert.Equal(1, PlayerPrefs.GetInt("Biologist_finish"));
        }

        /// <summary>The achievement manager started in a versus mode neither gains nor counts.</summary>
        [Fact]
        public void AchievementsAreOffInPvp()
        {
            string dir = Launch();
            GameSettingMgr.singleton.gameMode = GameMode.PVP_Butcher;
            Launch(dir, newProcess: false);
            AchievementMgr mgr = DDSystem.Instance.achievementMgr;
            mgr.GainAchievement(AchievementType.Biologist);
            mgr.SaveAchievementConstInPrefs(AchievementType.Rookie_Treasure_Hunter, 10);
            Program.Run("frames 2");
            SteamUserStats.GetAchievement(AchievementType.Biologist.ToString(), out bool achieved);
            Assert.False(achieved);
            Assert.Equal(0, PlayerPrefs.GetInt("Biologist_finish"));
            Assert.Equal(0, PlayerPrefs.GetInt("Rookie_Treasure_Hunter_progress"));
        }

        /// <summary>Exit on the main menu: the game quits, the data is saved, and the platform and
        /// network stand-ins are shut down as the objects go.</summary>
        [Fact]
        public void QuitFromTheMainMenuSavesAndShutsDown()
        {
            string dir = Launch();
            File.Delete(Path.Combine(dir, "PlayerPrefs.json"));
            Assert.NotNull(DiscordRpc.CurrentPresence);
            Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "Return"); // exit
            Assert.True(Application.isQuitting);
            Assert.True(File.Exists(Path.Combine(dir, "PlayerPrefs.json")));  // saved as the game quit
            Program.Shutdown();
            Assert.Null(UnityEngine.Object.FindObjectOfType<DDSystem>());
            Assert.Null(DiscordRpc.CurrentPresence);                          // Discord shut down
        }

        /// <summary>A fresh data folder holding the start's save of that name (start/Saves/NAME).</summary>
        static string SaveDir(string save)
        {
            string dir = Path.Combine(Path.GetTempPath(), "jobs-menu-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", save, "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            return dir;
        }

        /// <summary>
        /// Continue on a saved run whose bag holds a hunter's trap, two healing potions
        /// and an apple, and whose hall's enchanter had reached his third price (start/Saves/bag): the
        /// load puts the items back in the hero's bag, and the enchanter asks his third price again.
        /// </summary>
        [Fact]
        public void ContinueRestoresTheBagAndTheEnchantersPrice()
        {
            Launch(SaveDir("bag"));                                           // the menu opens on Continue
            Keys("Return");
            ProfileMgr profile = DDSystem.Instance.profileMgr;
            for (int i = 0; i < 1800 && !profile.IsLoadEnd; i++)
                Engine.Step();
            Assert.True(profile.IsLoadEnd);
            Hero hero = Assert.Single(DDSystem.Instance.heros);
            var bag = DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).GetAllItemList();
            Assert.Equal(1, bag["HunterTrap"]);
            Assert.Equal(2, bag["Lesser_Healing_Potion"]);
            Assert.Equal(1, bag["Apple"]);
            Assert.Equal(3, bag.Count);
            EquipEnchantingNpcFuntion enchanter = UnityEngine.Object.FindObjectOfType<EquipEnchantingNpcFuntion>();
            Assert.Equal(2, enchanter.PriceIndex);
        }

        /// <summary>
        /// With two local players: the skip counts the clients of an online room
        /// (DDSystem.RpcSkipChapter0_Anim), and local players share one client, so in local co-op one
        /// player's skip is everyone's. The keyboard and a pad take seats on fresh records, the
        /// prologue plays for both, and the pad player's back key alone goes on to the tutorial.
        /// </summary>
        [Fact]
        public void LocalCoopPrologueSkippedByEitherPlayer()
        {
            try
            {
                Launch();
                Program.Run("pad 1");
                foreach (string command in new[] { "press DownArrow", "frames 10", "press Return", "frames 30", // start game
                    "press Return", "frames 60",                                                      // local co-op
                    "press Space", "frames 10", "pad 1 LeftBumper", "frames 10", "press Return", "frames 600", // two seats, start
                    "press Return", "frames 30", "press Return", "frames 60",                        // the keyboard's record
                    "pad 1 DPadDown", "frames 10", "pad 1 LeftTrigger", "frames 30", "pad 1 LeftTrigger", "frames 300" }) // the pad's
                    Program.Run(command);
                Assert.Equal("chapter0_scene1_dukeSecretRoom", SceneManager.GetActiveScene().name);
                Assert.Equal(GameType.LocalMutilPlayer, GameSettingMgr.singleton.gameType);
                Assert.Equal(2, GameSettingMgr.singleton.player_num);
                Program.Run("frames 130");                                          // past the first two seconds (the story lasts ten)
                Program.Run("pad 1 Start");                                         // the pad's back key
                Program.Run("frames 120");
                Assert.Equal("chapter2_scene1_tutor", SceneManager.GetActiveScene().name);
            }
            finally
            {
                foreach (InputDevice pad in InputManager.Devices.ToArray())
                    InputManager.DetachDevice(pad);
            }
        }

        /// <summary>A fresh data folder with a returning player's save, and the start into a run's first stage.</summary>
        static string LaunchIntoARun()
        {
            string dir = Path.Combine(Path.GetTempPath(), "jobs-menu-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", "returning", "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            Launch(dir);
            foreach (string command in new[] { "press Return", "frames 600", "press Return", "frames 30", "press Return", "frames 600", "press Escape", "frames 30", "press Return", "frames 900" })
                Program.Run(command);                                         // single player, first slot, play, finish the talents
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            return dir;
        }

        /// <summary>
        /// A language chosen in a run's settings builds the game UI root again for it, with the
        /// pause menu still shown, the game still paused and the settings still open.
        /// </summary>
        [Fact]
        public void LanguageChangedInARunRebuildsTheGameUi()
        {
            LaunchIntoARun();
            UIMgr before = UIMgr.Instance;
            Keys("Escape");                                                   // pause
            Program.Run("frames 10");
            Keys("DownArrow", "DownArrow", "DownArrow", "Return");           // options
            Program.Run("frames 10");
            Keys("Return");                                                   // game settings
            Keys("UpArrow", "UpArrow", "UpArrow", "RightArrow", "Return", "Return"); // to language (0, 13, 10, 9), the next one, save
            Program.Run("frames 90");                                         // the "saved" tip closes after a second
            Assert.Equal(GameLanguage.SimplifiedChinese, GameSettingMgr.singleton.language);
            Assert.NotSame(before, UIMgr.Instance);
            Assert.Equal(0f, MyTime.timeScale);
            Assert.Equal(InputController.InputLayer.Setting, DDSystem.Instance.inputCtrl.inputLayer);
            Assert.True(UIMgr.Instance.settingUI.gameObject.activeSelf);
        }

        /// <summary>
        /// Quit from the pause menu of a run (a returning player's save, to the start stage): after
        /// the yes, the profile is saved, Photon is stopped and the game quits.
        /// </summary>
        [Fact]
        public void QuitFromThePauseMenuSavesStopsPhotonAndQuits()
        {
            LaunchIntoARun();
            Assert.True(PhotonNetwork.inRoom);
            PlayerPrefs.SetString("profile", "");
            Keys("Escape");                                                   // pause
            Program.Run("frames 10");
            Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "Return"); // quit: asked first
            Assert.False(Application.isQuitting);
            Keys("RightArrow", "Return");                                     // yes
            Engine.RunUntilQuit(300);
            Assert.True(Application.isQuitting);
            Assert.NotEqual("", PlayerPrefs.GetString("profile"));           // the profile was saved
            Assert.False(PhotonNetwork.inRoom);                               // Photon stopped
            Program.Shutdown();
            Assert.Null(DiscordRpc.CurrentPresence);
        }
    }
}