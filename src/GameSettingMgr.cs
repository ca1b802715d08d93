/*
 * Holds process-wide game settings and session state in one lazily created instance that loads
 * saved settings on first access. Save packs the persisted options under a "gameSetting" key and
 * hands the JSON to GameDataPersistance. Load reads the same keys back with defaults for optional
 * ones, applies vsync and frame-rate settings, resets the controller list and draws four fresh
 * player seeds. Language changes made through the property notify GameLanguageChangeSub;
 * SpecialSetLanguage changes it silently.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace Solvenex
{
    public class GameSettingMgr
    {
        public List<GameRecordData> testGameRecordData_list;
        private static GameSettingMgr m_singleton;

        private GameLanguage m_language;

        private GameSettingMgr()
        {

        }
        public bool isTest = false;
        public bool isTestRandomPvPMode = false;
        public bool isTestAllPvPMode = false;
        public string version;
        public string pun_version;
        public bool isUseJoystick;
        public bool isShakeJoystick = true;
        public float bg_music_value;
        public float sound_value;
        public int resolution_index;
        public bool isShowDialog = true;
        public bool isUseCombo = false;
        private GameMode gm = GameMode.PVE;
        public bool isOpenSync = false;

        /// <summary>
        /// First access constructs the instance and runs Load, so settings, seeds and vsync are in
        /// place before any caller reads them.
        /// </summary>
        public static GameSettingMgr singleton
        {
            get
            {
                if (m_singleton == null)
                {
                    m_singleton = new GameSettingMgr();
                    m_singleton.Load();
                }
                return m_singleton;
            }
        }
        public GameType gameType;
        public int player_num;

        /// <summary>
        /// Setting a different value stores it and raises the language-change notification;
        /// assigning the current value does nothing. Load assigns through here, so a stored
        /// language that differs from the current one notifies listeners during first access.
        /// </summary>
        public GameLanguage language
        {
            get
            {
                return m_language;
            }
            set
            {
                if (m_language != value)
                {
                    m_language = value;
                    GameLanguageChangeSub.GetInstance().GameLanuageChange();
                }

            }
        }
        /// <summary>
        /// Same change as the language property, but GameLanguageChangeSub is not notified.
        /// </summary>
        public void SpecialSetLanguage(GameLanguage l)
        {

            if (m_language != l)
            {
                m_language = l;
            }
        }

        public GameMode gameMode
        {
            set
            {
                Debug.LogWarning("Set MOde " + value);
                gm = value;
            }
            get
            {
                return gm;
            }
        }

        public bool IsPVE
        {
            get
            {
                return gm == GameMode.PVE;
            }
        }
        /// <summary>
        /// True for both online and LAN multiplayer; any other game type counts as local.
        /// </summary>
        public bool IsOnlinePlay()
        {
            return gameType == GameType.OnlineMutilPlayer || gameType == GameType.LanMutilPlayer;
        }
        /// <summary>
        /// Both branches give 4; ReStartResetSeed loops this many times over player_seed_list,
        /// which Load and ResetSeed fill with four entries.
        /// </summary>
        public byte MaxPlayerNum
        {
            get
            {
                if (gameMode == GameMode.PVE)
                    return 4;
                return 4;
            }
        }

        public float mic_volume = 0.5f;
        public bool isOpenMic = true;
        public bool isReceiveVoiceChat = true;

        /// <summary>
        /// Every key Load reads is written here, nested under "gameSetting", with language stored
        /// as its integer enum value. A new setting needs writing here and a ContainsKey default in
        /// Load so settings saved without it still load.
        /// </summary>
        public void Save()
        {
            Dictionary<string, object> pms = new Dictionary<string, object>();
            Dictionary<string, object> pms1 = new Dictionary<string, object>();

            pms1["bgmVolume"] = bg_music_value;
            pms1["soundVolume"] = sound_value;
            pms1["isShakeJoystick"] = isShakeJoystick;
            pms1["isUseCombo"] = isUseCombo;

            pms1["isShowDialog"] = isShowDialog;
            pms1["language"] = (int)m_language;
            pms1["resolution"] = resolution_index;
            pms1["mic_volume"] = mic_volume;
            pms1["isOpenMic"] = isOpenMic;
            pms1["isReceiveVoiceChat"] = isReceiveVoiceChat;
            pms1["isOpenSync"] = isOpenSync;


            pms["gameSetting"] = pms1;

            string json = Json.Serialize(pms);
            GameDataPersistance.SaveGameSetting(json);
        }

        /// <summary>
        /// bgmVolume, soundVolume, isShakeJoystick and language are read without a ContainsKey
        /// check, so stored settings must contain them; every other key falls back to a default
        /// when absent.
        /// </summary>
        public void Load()
        {
            type_list = new List<ControllerType>();
            string json = GameDataPersistance.GetGameSetting();

            Dictionary<string, object> pms = Json.Deserialize(json) as Dictionary<string, object>;
            if (pms == null)
                pms = Json.Deserialize("{\"gameSetting\":{\"bgmVolume\":0.5\"soundVolume\":0.5\"isShakeJoystick\":true\"isUseCombo\":false\"language\":0\"mic_volume\":0.5\"isOpenMic\":false\"isReceiveVoiceChat\":true}}") as Dictionary<string, object>;

            Dictionary<string, object> pms1 = pms["gameSetting"] as Dictionary<string, object>;

            bg_music_value = System.Convert.ToSingle(pms1["bgmVolume"]);
            sound_value = System.Convert.ToSingle(pms1["soundVolume"]);
            isShakeJoystick = System.Convert.ToBoolean(pms1["isShakeJoystick"]);
            if (pms1.ContainsKey("isShowDialog"))
                isShowDialog = System.Convert.ToBoolean(pms1["isShowDialog"]);
            else
                isShowDialog = true;
            if (pms1.ContainsKey("isOpenSync"))
            {
                isOpenSync = System.Convert.ToBoolean(pms1["isOpenSync"]);
            }
            else
            {
                isOpenSync = false;
            }
            // With vsync on, frames follow the display refresh; with vSyncCount 0, Unity honors
            // targetFrameRate instead, capping the game at 58 frames per second.
            if (isOpenSync)
            {
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 58;
            }
            language = (GameLanguage)System.Convert.ToInt32(pms1["language"]);
            if (!pms1.ContainsKey("resolution"))
                resolution_index = 0;
            else
                resolution_index = System.Convert.ToInt32(pms1["resolution"]);
            if (pms1.ContainsKey("isUseCombo"))
            {
                isUseCombo = System.Convert.ToBoolean(pms1["isUseCombo"]);
            }
            else
            {
                isUseCombo = false;
            }

            if (!pms1.ContainsKey("mic_volume"))
                mic_volume = 0.5f;
            else
                mic_volume = System.Convert.ToSingle(pms1["mic_volume"]);

            //語音聊天
            if (!pms1.ContainsKey("isOpenMic"))
                isOpenMic = true;
            else
                isOpenMic = System.Convert.ToBoolean(pms1["isOpenMic"]);


            if (!pms1.ContainsKey("isReceiveVoiceChat"))
                isReceiveVoiceChat = true;
            else
                isReceiveVoiceChat = System.Convert.ToBoolean(pms1["isReceiveVoiceChat"]);


            version = GameDataPersistance.GetVersionInfo();
            // One seed per player slot, drawn with Unity's integer Range, whose upper bound is
            // exclusive.
            player_seed_list = new List<int>();
            player_seed_list.Add(Random.Range(int.MinValue + 1, int.MaxValue - 1));
            player_seed_list.Add(Random.Range(int.MinValue + 1, int.MaxValue - 1));
            player_seed_list.Add(Random.Range(int.MinValue + 1, int.MaxValue - 1));
            player_seed_list.Add(Random.Range(int.MinValue + 1, int.MaxValue - 1));

        }
        /// <summary>
        /// Draws a new random seed per slot but keeps the last three digits of the old seed's
        /// magnitude. Example: old seed -123456 gives player_seed 456; a draw of 987654321
        /// truncates to 987654000 and becomes 987654456, while a draw of -57 becomes -57000 - 456 =
        /// -57456.
        /// </summary>
        public void ReStartResetSeed()
        {
            for (int i = 0; i < MaxPlayerNum; i++)
            {
                int tmp = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
                // C# % keeps the dividend's sign, so Abs is needed to get 0..999.
                int player_seed = Mathf.Abs(player_seed_list[i] % 1000);
                if (Mathf.Abs(tmp) > 1000)
                {
                    // Integer division truncates toward zero, clearing the low three digits while
                    // keeping the sign.
                    tmp = tmp / 1000 * 1000;
                    if (tmp > 0)
                        tmp += player_seed;
                    else
                        tmp -= player_seed;
                }
                else
                {
                    // Small draws are shifted up three digits instead, reaching at most
                    // ±1,000,000, so no overflow. A draw of 0 stays 0, takes the else branch and
                    // ends as -player_seed.
                    tmp = tmp * 1000;
                    if (tmp > 0)
                        tmp += player_seed;
                    else
                        tmp -= player_seed;
                }
                player_seed_list[i] = tmp;

            }
        }
        /// <summary>
        /// Unlike ReStartResetSeed, replaces the list with four entirely new seeds and carries
        /// nothing over.
        /// </summary>
        public void ResetSeed()
        {
            player_seed_list = new List<int>();
            player_seed_list.Add(Random.Range(int.MinValue + 1, int.MaxValue - 1));
            player_seed_list.Add(Random.Range(int.MinValue + 1, int.MaxValue - 1));
            player_seed_list.Add(Random.Range(int.MinValue + 1, int.MaxValue - 1));
            player_seed_list.Add(Random.Range(int.MinValue + 1, int.MaxValue - 1));

        }

        public bool isLoadProfile;
        public bool isGameOver;


        public List<ControllerType> type_list;
        public List<int> player_seed_list;

        /// <summary>
        /// 3 players give 0.9, 4 give 0.8, and 1, 2 or any other count give 1.
        /// </summary>
        public float CD_Interval
        {
            get
            {
                float value = 1;
                if (player_num == 1)
                {
                    value = 1f;
                }
                else if (player_num == 2)
                {
                    value = 1f;
                }
                else if (player_num == 3)
                {
                    value = 0.9f;
                }
                else if (player_num == 4)
                {
                    value = 0.8f;
                }
                return value;
            }

        }


    }
}
