/*
 * Keeps all persistent player data as strings and flags in one shared static GameData instance.
 * Getters and setters read and write it in memory, SaveData flushes it to PlayerPrefs, and
 * LoadData refills it at startup. When Steam is initialized, record, profile and manual JSON are
 * also written to Steam remote storage. On load, the Steam copy is shape-checked, parsed and
 * compared with the local PlayerPrefs copy by time stamp, and the later one wins. Setter changes
 * last only until SaveData runs, and LoadData needs NetworkMgr.gameLobbyCtrl to supply the id
 * stamped into the record as playerID.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;  //Encoding
using Solvenex;
using System.Collections.Generic;

namespace Solvenex
{
    /// <summary>
    /// 游戏数据持久化存储
    /// 计划目前使用PlayerPrefs 进行存储，传入Json数据
    /// </summary>
    public class GameDataPersistance
    {
        /// <summary>
        /// Plain container for every saved value; the JSON blobs are kept here as raw strings and
        /// this class never parses them.
        /// </summary>
        public class GameData
        {
            /// <summary>
            /// JSON with a "record" array of slot entries, each carrying a "time" string that
            /// LoadData uses to choose between the Steam and local slot.
            /// </summary>
            public string record;
            public string profile;
            public string manual;
            public string achievement;
            public string settings;

            /// <summary>
            /// Version strings start empty and are stored and returned as given, with no format
            /// checks anywhere in this class.
            /// </summary>
            public string versionInfo;
            public string profileVersionInfo;

            /// <summary>
            /// Starts true; SaveData stores it as 1 or 0 under "FirstGame", and LoadData treats a
            /// missing key as 1.
            /// </summary>
            public bool isFirstGame;

            /// <summary>
            /// SaveDialogList sets this flag and dialogList in one call; SaveData and LoadData keep
            /// them under separate keys.
            /// </summary>
            public bool isHadSaveDialog;
            public string dialogList;
            public string bestRegion;

            /// <summary>
            /// JSON object keyed by region code; the default gives every listed region the same
            /// value, 4000.
            /// </summary>
            public string regionPing;

            /// <summary>
            /// Holds a GameLanguage cast to int; the constructor leaves it at 0, the same default
            /// LoadData uses.
            /// </summary>
            public int last_setting_language;
            /// <summary>
            /// Starts empty; GetKeyBindins returns the empty string until bindings are set or
            /// loaded.
            /// </summary>
            public string key_bindings;
            public string recent_player_list;

            /// <summary>
            /// Fills the fields with the values LoadData also falls back to, so the shared instance
            /// is usable before any load. The exception is recent_player_list, which starts empty
            /// here but loads as the default list JSON.
            /// </summary>
            public GameData()
            {
                record = GameDataPersistance.default_record;
                profile = GameDataPersistance.default_profile_record;
                manual = default_manual_data;
                achievement = default_achievement_data;
                settings = GameDataPersistance.defaultGameSetting;

                versionInfo = string.Empty;
                profileVersionInfo = string.Empty;

                isFirstGame = true;
                isHadSaveDialog = false;
                dialogList = string.Empty;
                bestRegion = "none";

                regionPing = region_ping_str;

                key_bindings = string.Empty;
                recent_player_list = string.Empty;
            }

            /// <summary>
            /// 保存游戏数据到Buffer
            /// </summary>
            /// <returns></returns>
            public byte[] WriteToBuffer()
            {
                // The stream starts with kSaveDataMaxSize bytes of capacity and can still grow
                // past it if the fields need more room.
                MemoryStream localMS = new MemoryStream(kSaveDataMaxSize);
                BinaryWriter bw = new BinaryWriter(localMS);
                // The write order defines the format. ReadFromBuffer reads the same fields in the
                // same order, so adding, removing or reordering a field must be done in both
                // methods. BinaryWriter length-prefixes each string and throws on a null one, so
                // every string field must be non-null here.
                bw.Write(this.record);
                bw.Write(this.profile);
                bw.Write(this.manual);
                bw.Write(this.achievement);
                bw.Write(this.settings);
                bw.Write(this.versionInfo);
                bw.Write(this.profileVersionInfo);
                // Each bool takes one byte and the language takes a four-byte int, matching
                // ReadBoolean and ReadInt32 on the read side.
                bw.Write(this.isFirstGame);
                bw.Write(this.isHadSaveDialog);
                bw.Write(this.dialogList);
                bw.Write(this.bestRegion);
                bw.Write(this.regionPing);
                bw.Write(this.last_setting_language);
                bw.Write(this.key_bindings);
                bw.Write(this.recent_player_list);
                // Close flushes any pending bytes into localMS before its array is returned.
                bw.Close();

                // GetBuffer returns the stream's underlying array, whose length is the stream
                // capacity (at least kSaveDataMaxSize) rather than the count of bytes written. The
                // bytes after the last field stay zero, and ReadFromBuffer stops before reaching
                // them.
                return localMS.GetBuffer();
            }

            /// <summary>
            /// 从Buffer里面取出
            /// </summary>
            /// <param name="buffer"></param>
            public void ReadFromBuffer(byte[] buffer)
            {
                // Expects a buffer laid out by WriteToBuffer. A shorter buffer makes a Read call
                // throw, and a differently ordered one yields wrong values. Fields assigned before
                // such a failure keep their new values.
                MemoryStream localMS = new MemoryStream(buffer);
                BinaryReader br = new BinaryReader(localMS);
                // Each ReadString consumes the length prefix written by
                // BinaryWriter.Write(string), then that many bytes.
                this.record = br.ReadString();
                this.profile = br.ReadString();
                this.manual = br.ReadString();
                this.achievement = br.ReadString();
                this.settings = br.ReadString();
                this.versionInfo = br.ReadString();
                this.profileVersionInfo = br.ReadString();
                this.isFirstGame = br.ReadBoolean();
                this.isHadSaveDialog = br.ReadBoolean();
                this.dialogList = br.ReadString();
                this.bestRegion = br.ReadString();
                this.regionPing = br.ReadString();
                this.last_setting_language = br.ReadInt32();
                this.key_bindings = br.ReadString();
                this.recent_player_list = br.ReadString();
                // Bytes after the last field, such as WriteToBuffer's zero padding, are left
                // unread.
                br.Close();
            }
        }

        /// <summary>
        /// Default record: a "record" array of four identical slot entries at round 1 with nothing
        /// unlocked and difficulty 0. Each slot has a genius tree_list of four trees where only the
        /// last is locked. It is far longer than 100 characters, starts with {"record": and ends
        /// with }, so it passes LoadData's shape check.
        /// </summary>
        public const string default_record = "{\"record\":[" +
            "{\"gameRound\":1," +
            "\"isFirstTime\":true," +
            "\"isGameRoundUp\":false," +
            "\"time\":\"1970/01/01 00:00\"," +
            "\"unLockEquip\":[]," +
            "\"unLockProps\":[]," +
            "\"unLockEntity\":[]," +
            "\"DifficultyMode\":0," +
            "\"isFirstDeath\":true," +
            "\"genius\":{\"level\":0, " +
            "\"soul\":0," +
            "\"tree_list\":[" +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":false,\"genius_list\":[]}]}}" +

            "{\"gameRound\":1," +
            "\"isFirstTime\":true," +
            "\"isGameRoundUp\":false," +
            "\"time\":\"1970/01/01 00:00\"," +
            "\"unLockEquip\":[]," +
            "\"unLockProps\":[]," +
            "\"unLockEntity\":[]," +
            "\"DifficultyMode\":0," +
            "\"isFirstDeath\":true," +
            "\"genius\":{\"level\":0, " +
            "\"soul\":0," +
            "\"tree_list\":[" +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":false,\"genius_list\":[]}]}}" +

            "{\"gameRound\":1," +
            "\"isFirstTime\":true," +
            "\"isGameRoundUp\":false," +
            "\"time\":\"1970/01/01 00:00\"," +
            "\"unLockEquip\":[]," +
            "\"unLockProps\":[]," +
            "\"unLockEntity\":[]," +
            "\"DifficultyMode\":0," +
            "\"isFirstDeath\":true," +
            "\"genius\":{\"level\":0, " +
            "\"soul\":0," +
            "\"tree_list\":[" +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":false,\"genius_list\":[]}]}}" +

            "{\"gameRound\":1," +
            "\"isFirstTime\":true," +
            "\"isGameRoundUp\":false," +
            "\"time\":\"1970/01/01 00:00\"," +
            "\"unLockEquip\":[]," +
            "\"unLockProps\":[]," +
            "\"unLockEntity\":[]," +
            "\"DifficultyMode\":0," +
            "\"isFirstDeath\":true," +
            "\"genius\":{\"level\":0, " +
            "\"soul\":0," +
            "\"tree_list\":[" +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":false,\"genius_list\":[]}]}}" +

            "]}";
        /// <summary>
        /// Same four-tree layout as each slot's genius tree_list in default_record, as a standalone
        /// JSON object.
        /// </summary>
        public static string default_genius_tree_list = "{\"tree_list\":[" +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":true,\"genius_list\":[]}," +
            "{\"isUnLock\":false,\"genius_list\":[]}]}";
        /// <summary>
        /// Default settings JSON, returned by GetGameSetting until SaveGameSetting or LoadData
        /// replaces it.
        /// </summary>
        public const string defaultGameSetting = "{\"gameSetting\":{\"bgmVolume\":0.5\"soundVolume\":0.5\"isShakeJoystick\":true\"isUseCombo\":false\"language\":0\"mic_volume\":0.5\"isOpenMic\":false\"isReceiveVoiceChat\":true}}";


        /// <summary>
        /// The default profile and the default manual below are each shorter than 100 characters.
        /// LoadData's shape check requires more than 100, so a string equal to either default
        /// always fails it and the same default is substituted.
        /// </summary>
        public const string default_profile_record = "{\"profile\":{\"time\":\"1970/01/01 00:00\",\"isCanLoadProfile\":false}}";

        public const string default_manual_data = "{\"manual\":{\"monster\":{},\"item\":[],\"equipment\":[],\"boss\":{},\"time\":\"1970/01/01 00:00\"}}";

        /// <summary>
        /// Default for regionPing, used by the constructor and whenever "Region_Ping" is missing
        /// from PlayerPrefs.
        /// </summary>
        public const string region_ping_str = "{\"eu\":4000,\"us\":4000,\"asia\":4000,\"jp\":4000,\"au\":4000,\"usw\":4000,\"sa\":4000,\"cae\":4000,\"kr\":4000,\"in\":4000,\"cn\":4000}";

        public const string default_achievement_data = "{\"Achievement\":{}}";

        /// <summary>
        /// Returned by GetRecentPlayerList when the stored list is empty, and used as LoadData's
        /// default for "RecentPlayerList".
        /// </summary>
        private static string recentPlayerList_default_str = "{\"RecentPlayerList\":[]}";


        /// <summary>
        /// 5 × 1024 × 1024 = 5,242,880 bytes, used here only as the initial capacity of
        /// WriteToBuffer's stream.
        /// </summary>
        const int kSaveDataMaxSize = 1024 * 1024 * 5;

        /// <summary>
        /// Shared state behind every getter and setter. LoadData and the setters replace its
        /// fields, not the object, so references to it stay current.
        /// </summary>
        public static GameData gameData_persistence = new GameData();

        public static string GetRecordData()
        {
            return GameDataPersistance.gameData_persistence.record;
        }

        /// <summary>
        /// Persists every field, not just the record, because it delegates to SaveData.
        /// </summary>
        public static void SaveRecordData()
        {
            GameDataPersistance.SaveData();
        }

        /// <summary>
        /// Rejects null, the literal text "null", empty input, and anything that does not parse to
        /// a JSON object (a top-level array, for example). In all those cases the current record is
        /// left unchanged. It updates memory only; SaveData must run to persist it.
        /// </summary>
        public static void SetRecordData(string data)
        {
            if (data == null || data == "null" || data == string.Empty)
            {

                return;
            }

            // The as cast turns any parse result that is not a JSON object into null, which the
            // next check rejects.
            Dictionary<string, object> root_dictionary = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
            if (null == root_dictionary)
            {
                return;
            }

            // Logs the whole accepted record text as a warning.
            Debug.LogWarning("SetRecordData " + data);

            // The original text is stored, not a re-serialization of the parsed dictionary.
            gameData_persistence.record = data;
        }

        /// <summary>
        /// Stored without any validation, unlike the record, profile, manual and achievement
        /// setters.
        /// </summary>
        public static void SaveGameSetting(string gameSettingStr)
        {
            gameData_persistence.settings = gameSettingStr;
        }

        public static string GetGameSetting()
        {
            return gameData_persistence.settings;
        }

        public static void SaveVersionInfo(string versionInfo)
        {
            gameData_persistence.versionInfo = versionInfo;
        }

        public static string GetVersionInfo()
        {
            return gameData_persistence.versionInfo;
        }

        public static void SaveProfileVersionInfo(string versionInfo)
        {
            gameData_persistence.profileVersionInfo = versionInfo;
        }

        public static string GetProfileVersionInfo()
        {
            return gameData_persistence.profileVersionInfo;
        }

        public static void SaveIsFirstGame(bool isFirst)
        {
            gameData_persistence.isFirstGame = isFirst;
        }
        public static bool GetIsFirstGame()
        {
            return gameData_persistence.isFirstGame;
        }

        /// <summary>
        /// Stores the enum's numeric value.
        /// </summary>
        public static void SavePlatformGameSettingLanguage(GameLanguage language)
        {
            gameData_persistence.last_setting_language = (int)language;
        }

        /// <summary>
        /// The cast back has no range check, so a stored int with no matching GameLanguage member
        /// comes back as an unnamed enum value.
        /// </summary>
        public static GameLanguage GetPlatformGameSettingLanguage()
        {
            return (GameLanguage)gameData_persistence.last_setting_language;
        }

        /// <summary>
        /// Returns an empty string when no bindings were saved, since both the constructor and
        /// LoadData default to empty.
        /// </summary>
        public static string GetKeyBindins()
        {
            return gameData_persistence.key_bindings;
        }

        public static void SetKeyBindings(string bindings_str)
        {
            gameData_persistence.key_bindings = bindings_str;
        }

        /// <summary>
        /// Same validation as SetRecordData: null, "null", empty or non-object JSON is ignored and
        /// the old profile kept.
        /// </summary>
        public static void SetProfile(string profile_str)
        {
            if (profile_str == null || profile_str == "null" || profile_str == string.Empty)
            {

                return;
            }
            Dictionary<string, object> root_dictionary = MiniJSON.Json.Deserialize(profile_str) as Dictionary<string, object>;
            if (null == root_dictionary)
            {
                return;
            }

            gameData_persistence.profile = profile_str;
        }

        public static string GetProfile()
        {
            return gameData_persistence.profile;
        }

        /// <summary>
        /// Same validation as SetRecordData, applied to the manual data.
        /// </summary>
        public static void SetManualData(string manual_str)
        {
            if (manual_str == null || manual_str == "null" || manual_str == string.Empty)
            {

                return;
            }
            Dictionary<string, object> root_dictionary = MiniJSON.Json.Deserialize(manual_str) as Dictionary<string, object>;
            if (null == root_dictionary)
            {
                return;
            }

            gameData_persistence.manual = manual_str;
        }

        public static string GetManualData()
        {
            return gameData_persistence.manual;
        }

        public static bool IsHadSaveDialog()
        {
            return gameData_persistence.isHadSaveDialog;
        }

        /// <summary>
        /// isHadChange is stored as given, even for an empty dialog_list. SaveData writes it as 1
        /// or 0 under "IsHadChange".
        /// </summary>
        public static void SaveDialogList(string dialog_list, bool isHadChange)
        {
            gameData_persistence.dialogList = dialog_list;
            gameData_persistence.isHadSaveDialog = isHadChange;

        }

        public static string GetDialogList()
        {
            return gameData_persistence.dialogList;
        }

        public static void SaveBestRegion(string region)
        {
            gameData_persistence.bestRegion = region;
        }

        public static string GetBestRegion()
        {
            return gameData_persistence.bestRegion;
        }

        /// <summary>
        /// Returns the region-to-value JSON text as stored; SetRegionPingStr accepts any string
        /// without checks.
        /// </summary>
        public static string GetRegionPingStr()
        {
            return gameData_persistence.regionPing;
        }

        public static void SetRegionPingStr(string ping_str)
        {
            gameData_persistence.regionPing = ping_str;
        }

        public static string GetAchievementData()
        {
            return gameData_persistence.achievement;
        }

        /// <summary>
        /// Accepts only text that parses to a JSON object. Neither SaveData nor LoadData touches
        /// achievements, so this value stays in memory only.
        /// </summary>
        public static void SetAchievementData(string data)
        {
            if (data == null || data == "null" || data == string.Empty)
            {

                return;
            }

            Dictionary<string, object> root_dictionary = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
            if (null == root_dictionary)
            {
                return;
            }

            gameData_persistence.achievement = data;
        }

        public static void SaveRecentPlayerList(string recent_player_str)
        {
            gameData_persistence.recent_player_list = recent_player_str;
        }

        public static string GetRecentPlayerList()
        {


            // An empty stored list means nothing has been recorded, so the default JSON with an
            // empty "RecentPlayerList" array is returned instead.
            if (gameData_persistence.recent_player_list == string.Empty)
            {
                return recentPlayerList_default_str;
            }
            return gameData_persistence.recent_player_list;
        }

        /// <summary>
        /// 保存数据，游戏退出时候需要进行数据保存
        /// </summary>
        public static void SaveData()
        {
            // All writes run in one try block. If any step throws, the error is logged and the
            // remaining PlayerPrefs writes and the final PlayerPrefs.Save are skipped. Only
            // record, profile and manual are also pushed to Steam remote storage.
            Debug.LogWarning("SaveData");

            try
            {
                //保存数据
                string save_str = gameData_persistence.record;


                //将数据push到steam上面
                if (SteamManager.Initialized)
                {
                    // Encoding.Default is used both here and when LoadData decodes the Steam file,
                    // so the two sides must keep the same encoding.
                    byte[] bb = System.Text.Encoding.Default.GetBytes(save_str);
                    // A false return is not logged, and the local PlayerPrefs copy below is
                    // written either way.
                    bool ret = Steamworks.SteamRemoteStorage.FileWrite("lc_game_data", bb, bb.Length);
                    if (ret)
                    {
                        Debug.Log("data push to steam successfully!");
                    }
                }

                // The local copy under "data" is what LoadData compares against the Steam file on
                // the next start.
                PlayerPrefs.SetString("data", save_str);






                //保存数据
                string profile_str = gameData_persistence.profile;


                //将数据push到steam上面
                if (SteamManager.Initialized)
                {
                    // The profile goes to its own Steam file and "profile" key, mirroring the
                    // record step.
                    byte[] bb = System.Text.Encoding.Default.GetBytes(profile_str);
                    bool ret = Steamworks.SteamRemoteStorage.FileWrite("lc_profile_data", bb, bb.Length);
                    if (ret)
                    {
                        Debug.Log("profile data push to steam successfully!");
                    }
                }

                PlayerPrefs.SetString("profile", profile_str);


                string m_save_str = gameData_persistence.manual;


                //将数据push到steam上面
                if (SteamManager.Initialized)
                {
                    // The manual data follows the same Steam-then-PlayerPrefs pattern under its
                    // own file and "manual" key.
                    byte[] bb = System.Text.Encoding.Default.GetBytes(m_save_str);
                    bool ret = Steamworks.SteamRemoteStorage.FileWrite("lc_manual_data", bb, bb.Length);
                    if (ret)
                    {
                        Debug.Log("manual data push to steam successfully!");
                    }
                }

                PlayerPrefs.SetString("manual", m_save_str.ToString());







                // The remaining fields live only in PlayerPrefs; each key name here must match the
                // one LoadData reads.
                PlayerPrefs.SetString("gameSetting", gameData_persistence.settings);

                PlayerPrefs.SetString("version", gameData_persistence.versionInfo);
                PlayerPrefs.SetString("profile_version", gameData_persistence.profileVersionInfo);

                // PlayerPrefs has no bool type, so flags are stored as 1 or 0.
                int firstGame = (gameData_persistence.isFirstGame) ? 1 : 0;
                PlayerPrefs.SetInt("FirstGame", firstGame);


                int isHadSave = (gameData_persistence.isHadSaveDialog) ? 1 : 0;
                PlayerPrefs.SetInt("IsHadChange", isHadSave);
                PlayerPrefs.SetString("DialogList", gameData_persistence.dialogList);

                PlayerPrefs.SetString("PunBestRegion", gameData_persistence.bestRegion);

                PlayerPrefs.SetString("Region_Ping", gameData_persistence.regionPing);

                PlayerPrefs.SetInt("last_setting_language", gameData_persistence.last_setting_language);

                PlayerPrefs.SetString("Bindings", gameData_persistence.key_bindings);

                PlayerPrefs.SetString("RecentPlayerList", gameData_persistence.recent_player_list);

                // Writes PlayerPrefs to disk now, instead of waiting for Unity to do so when the
                // application quits.
                PlayerPrefs.Save();

            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        /// <summary>
        /// Restores every field of gameData_persistence. Record, profile and manual each start from
        /// PlayerPrefs. When Steam is initialized, the Steam file is read, shape-checked, parsed
        /// and compared by time with the local copy, and the winner is written back to PlayerPrefs
        /// and saved. Without Steam, profile and manual are used as stored and the record is
        /// re-serialized with playerID set. NetworkMgr.gameLobbyCtrl.UniqueId must be available
        /// before this runs.
        /// </summary>
        public static void LoadData()
        {
            Debug.LogWarning("LoadData");

            // A stored empty string or the text "null" is treated the same as a missing key.
            string load_str = PlayerPrefs.GetString("data", default_record);
            if (load_str == null || load_str == "null" || load_str == string.Empty)
            {
                load_str = default_record;
            }

            if (SteamManager.Initialized)
            {



                //当从steam上面拉取数据失败的时候，使用回本地拉去的数据
                //当判断数据本地和stemam都不合法的时候，直接使用初始化的数据

                //标记一下是否有合法的数据
                bool is_error = false;

                // The Steam record file is read into an 80 KiB buffer (81,920 bytes).
                byte[] buffer = new byte[1024 * 80];
                // FileRead returns how many bytes it copied; that count sizes buffer_fit.
                int size = Steamworks.SteamRemoteStorage.FileRead("lc_game_data", buffer, buffer.Length);

                // A missing or unreadable Steam file gives size 0. buffer_fit is then empty,
                // load_str becomes empty, and the length check below swaps in default_record.
                byte[] buffer_fit = new byte[size];
                try
                {
                    System.Array.Copy(buffer, buffer_fit, size);
                    load_str = System.Text.Encoding.Default.GetString(buffer_fit);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("exception : " + e.ToString());

                    load_str = default_record;

                    is_error = true;
                }

                // Shape check: the Steam text must be longer than 100 characters, start with
                // {"record": and end with }, or the default record stands in for the Steam side.
                // The local copy is still merged in below, so its later slots survive a bad Steam
                // file.
                if (is_error
                    || load_str.Length <= 100
                    || !load_str.StartsWith("{\"record\":") || !load_str.EndsWith("}"))
                {
                    load_str = default_record;
                }

                // The current account's id; it decides whether the local record belongs to this
                // account and is stamped into the merged result.
                string unquieID = NetworkMgr.gameLobbyCtrl.UniqueId;

                try
                {
                    // A parse result that is not a JSON object becomes null through the as cast,
                    // and the default record replaces it.
                    Dictionary<string, object> steam_root_dictionary = MiniJSON.Json.Deserialize(load_str) as Dictionary<string, object>;

                    if (null == steam_root_dictionary)
                    {
                        steam_root_dictionary = MiniJSON.Json.Deserialize(default_record) as Dictionary<string, object>;
                    }


                    // The local copy is re-read from PlayerPrefs because load_str now holds the
                    // Steam text.
                    string local_load_str = PlayerPrefs.GetString("data", default_record);
                    Dictionary<string, object> local_root_dictionary = MiniJSON.Json.Deserialize(local_load_str) as Dictionary<string, object>;

                    if (null == local_root_dictionary)
                    {
                        local_root_dictionary = MiniJSON.Json.Deserialize(default_record) as Dictionary<string, object>;
                    }

                    // A local record with another account's playerID is replaced by the default.
                    // Its slots, all at the default time, then only win where a Steam slot is
                    // earlier still. A local record with no playerID is merged as stored.
                    if (local_root_dictionary.ContainsKey("playerID"))
                    {
                        //判断是否是同名帐号的情况
                        string checkID = Convert.ToString(local_root_dictionary["playerID"]);
                        if (checkID != unquieID)
                        {
                            //强制更改
                            //有可能是同名导入的
                            local_root_dictionary = MiniJSON.Json.Deserialize(default_record) as Dictionary<string, object>;
                            local_root_dictionary["playerID"] = unquieID;
                        }
                    }
                    //循环地图里面的内容，如果有比较新的内容，则比较新
                    List<object> steam_list_object = steam_root_dictionary["record"] as List<object>;
                    List<object> local_list_object = local_root_dictionary["record"] as List<object>;

                    // Custom format info so slash-separated dates and colon-separated times parse
                    // the same way regardless of the device's culture.
                    System.Globalization.DateTimeFormatInfo time_setting = new System.Globalization.DateTimeFormatInfo();
                    time_setting.DateSeparator = "/";
                    time_setting.TimeSeparator = ":";
                    time_setting.ShortDatePattern = "yyyy/MM/dd";
                    time_setting.ShortTimePattern = "hh:mm";

                    // Walks the Steam slots by index and replaces a Steam slot with the local one
                    // only when the local time is strictly later; ties keep Steam. Example: Steam
                    // slot 2 at 10:00 and local slot 2 at 11:00 on the same day give Compare < 0,
                    // so the local slot is used. Local slots beyond the Steam list's length are
                    // ignored.
                    for (int i = 0; i < steam_list_object.Count; i++)
                    {
                        Dictionary<string, object> steam_s_dic = (Dictionary<string, object>)steam_list_object[i];
                        Dictionary<string, object> local_s_dic = (Dictionary<string, object>)local_list_object[i];

                        string steamTime = (string)steam_s_dic["time"];
                        string localTime = (string)local_s_dic["time"];

                        // An all-zero local time cannot be parsed as a date, so it is mapped to
                        // the default timestamp and loses to any later Steam time.
                        if (localTime == "0000/00/00 00:00")
                        {
                            localTime = "1970/01/01 00:00";
                        }

                        DateTime stemaDT = System.Convert.ToDateTime(steamTime, time_setting);
                        DateTime steamTime2 = System.Convert.ToDateTime(localTime, time_setting);

                        // Negative means the Steam time is earlier than the local one.
                        int result = DateTime.Compare(stemaDT, steamTime2);
                        if (result < 0)
                        {
                            steam_list_object[i] = local_list_object[i];
                        }
                    }

                    // The merged record carries the current id whether or not the Steam data had
                    // one.
                    if(steam_root_dictionary.ContainsKey("playerID")){
                        steam_root_dictionary["playerID"] = unquieID;
                    }else{
                        steam_root_dictionary.Add("playerID",unquieID);
                    }
                    
                    // From here load_str holds the merged record text, which is written back to
                    // PlayerPrefs below.
                    load_str = MiniJSON.Json.Serialize(steam_root_dictionary);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("exception : " + e.ToString());
                    is_error = true;


                    // Fallback when parsing or merging fails: the local PlayerPrefs record is
                    // used, subject to the same shape check. It skips the playerID stamping of the
                    // normal path.
                    load_str = PlayerPrefs.GetString("data", default_record);
                    if (load_str.Length <= 100
                    || !load_str.StartsWith("{\"record\":") || !load_str.EndsWith("}")) 
                    {
                        load_str = default_record;
                    }

                    // Parses only to confirm MiniJSON does not throw; the result is discarded, so
                    // text that parses to something other than an object is still kept.
                    try
                    {
                        Dictionary<string, object> test_root_dictionary = MiniJSON.Json.Deserialize(load_str) as Dictionary<string, object>;
                       
                    }
                    catch (System.Exception e2)
                    {
                        Debug.LogError("exception : " + e2.ToString());
                        load_str = default_record;
                        
                    }
                }


              
                    // The chosen record overwrites the local copy and is saved at once, so the
                    // next load compares Steam against this version.
                    PlayerPrefs.SetString("data", load_str.ToString());
                    PlayerPrefs.Save();

                
                
            }
            else
            {
                // Without Steam, the local record is parsed, replaced by the default if it is not
                // an object, stamped with the current id and re-serialized. It is not written back
                // to PlayerPrefs here.
                string unquieID = NetworkMgr.gameLobbyCtrl.UniqueId;

                Dictionary<string, object> steam_root_dictionary = MiniJSON.Json.Deserialize(load_str) as Dictionary<string, object>;
                if (null == steam_root_dictionary)
                {
                    steam_root_dictionary = MiniJSON.Json.Deserialize(default_record) as Dictionary<string, object>;
                }
                if (steam_root_dictionary.ContainsKey("playerID"))
                {
                    steam_root_dictionary["playerID"] = unquieID;
                }
                else
                {
                    steam_root_dictionary.Add("playerID", unquieID);
                }
                load_str = MiniJSON.Json.Serialize(steam_root_dictionary);
            }

            

            // Both branches end here with the record text that GetRecordData returns from now on.
            gameData_persistence.record = load_str;


            // The profile follows the record's pattern with three differences: a 40 KiB Steam
            // buffer, no playerID handling, and a choice of the whole profile by its single "time"
            // value instead of a per-slot merge.
            string profile_str = PlayerPrefs.GetString("profile", default_profile_record.ToString());
            if (profile_str == null || profile_str == "null" || profile_str == string.Empty)
            {
                profile_str = default_profile_record;
            }

            if (SteamManager.Initialized)
            {
                //标记一下是否有合法的数据
                bool is_error = false;

                byte[] buffer = new byte[1024 * 40];
                int size = Steamworks.SteamRemoteStorage.FileRead("lc_profile_data", buffer, buffer.Length);

                byte[] buffer_fit = new byte[size];
                try
                {
                    System.Array.Copy(buffer, buffer_fit, size);
                    profile_str = System.Text.Encoding.Default.GetString(buffer_fit);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("exception : " + e.ToString());

                    profile_str = default_profile_record;

                    is_error = true;
                }

                // Because the default profile is under 100 characters, any Steam profile of 100
                // characters or fewer, including one equal to the default, is replaced by
                // default_profile_record.
                if (is_error
                    || profile_str.Length <= 100
                    || !profile_str.StartsWith("{\"profile\":") || !profile_str.EndsWith("}")) 
                {
                    profile_str = default_profile_record;
                }

                try
                {
                    Dictionary<string, object> steam_root_dictionary = MiniJSON.Json.Deserialize(profile_str) as Dictionary<string, object>;
                    if (null == steam_root_dictionary)
                    {
                        steam_root_dictionary = MiniJSON.Json.Deserialize(default_profile_record) as Dictionary<string, object>;
                    }


                    string local_profile_str = PlayerPrefs.GetString("profile", default_profile_record);
                    Dictionary<string, object> local_profile_dictionary = MiniJSON.Json.Deserialize(local_profile_str) as Dictionary<string, object>;

                    if (null == local_profile_dictionary)
                    {
                        local_profile_dictionary = MiniJSON.Json.Deserialize(default_profile_record) as Dictionary<string, object>;
                    }


                    // Both parsed roots must contain a "profile" object with a "time" string;
                    // otherwise an exception moves control to the catch block.
                    Dictionary<string, object> steam_list_object = steam_root_dictionary["profile"] as Dictionary<string, object>;
                    Dictionary<string, object> local_list_object = local_profile_dictionary["profile"] as Dictionary<string, object>;

                    System.Globalization.DateTimeFormatInfo time_setting = new System.Globalization.DateTimeFormatInfo();
                    time_setting.DateSeparator = "/";
                    time_setting.TimeSeparator = ":";
                    time_setting.ShortDatePattern = "yyyy/MM/dd";
                    time_setting.ShortTimePattern = "hh:mm";

                    string steamTime = (string)steam_list_object["time"];
                    string localTime = (string)local_list_object["time"];

                    if (localTime == "0000/00/00 00:00")
                    {
                        localTime = "1970/01/01 00:00";
                    }

                    DateTime stemaDT = System.Convert.ToDateTime(steamTime, time_setting);
                    DateTime steamTime2 = System.Convert.ToDateTime(localTime, time_setting);

                    int result = DateTime.Compare(stemaDT, steamTime2);
                    // When the local time is later, the raw local text is kept; otherwise
                    // profile_str keeps the checked Steam text or the default that replaced it.
                    if (result < 0)
                    {
                        profile_str = local_profile_str;
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError("exception : " + e.ToString());
                    is_error = true;


                    // On failure the local PlayerPrefs profile is used, but one of 100 characters
                    // or fewer, such as the default, becomes the default.
                    profile_str = PlayerPrefs.GetString("profile", default_profile_record);
                    if (profile_str.Length <= 100
                    || !profile_str.StartsWith("{\"profile\":") || !profile_str.EndsWith("}")) 
                    {
                        profile_str = default_profile_record;
                    }

                    try
                    {
                        Dictionary<string, object> test_root_dictionary = MiniJSON.Json.Deserialize(profile_str) as Dictionary<string, object>;
                      
                    }
                    catch (System.Exception e2)
                    {
                        Debug.LogError("exception : " + e2.ToString());
                        profile_str = default_profile_record;
                    }

                }


                // The profile is written back and saved only when Steam is initialized; without
                // Steam the PlayerPrefs copy is left untouched.
                PlayerPrefs.SetString("profile", profile_str);
                PlayerPrefs.Save();
            }

            gameData_persistence.profile = profile_str;

            // The manual data repeats the profile procedure with a 60 KiB Steam buffer (61,440
            // bytes).
            string manual_data_str = PlayerPrefs.GetString("manual", default_manual_data);
            if (manual_data_str == null || manual_data_str == "null" || manual_data_str == string.Empty)
            {
                manual_data_str = default_manual_data;
            }
            if (SteamManager.Initialized)
            {
                //标记一下是否有合法的数据
                bool is_error = false;

                byte[] buffer = new byte[1024 * 60];
                int size = Steamworks.SteamRemoteStorage.FileRead("lc_manual_data", buffer, buffer.Length);

                byte[] buffer_fit = new byte[size];
                try
                {
                    System.Array.Copy(buffer, buffer_fit, size);
                    manual_data_str = System.Text.Encoding.Default.GetString(buffer_fit);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("exception : " + e.ToString());

                    manual_data_str = default_manual_data;

                    is_error = true;
                }

                if (is_error
                    || manual_data_str.Length <= 100
                    || !manual_data_str.StartsWith("{\"manual\":") || !manual_data_str.EndsWith("}"))
                {
                    manual_data_str = default_manual_data;
                }

                try
                {
                    Dictionary<string, object> steam_root_dictionary = MiniJSON.Json.Deserialize(manual_data_str) as Dictionary<string, object>;
                    if (null == steam_root_dictionary)
                    {
                        steam_root_dictionary = MiniJSON.Json.Deserialize(default_manual_data) as Dictionary<string, object>;
                    }


                    string local_manual_data_str = PlayerPrefs.GetString("manual", default_manual_data);
                    Dictionary<string, object> local_manual_dictionary = MiniJSON.Json.Deserialize(local_manual_data_str) as Dictionary<string, object>;

                    if (null == local_manual_dictionary)
                    {
                        local_manual_dictionary = MiniJSON.Json.Deserialize(default_manual_data) as Dictionary<string, object>;
                    }

                    
                    Dictionary<string, object> steam_list_object = steam_root_dictionary["manual"] as Dictionary<string, object>;
                    Dictionary<string, object> local_list_object = local_manual_dictionary["manual"] as Dictionary<string, object>;

                    System.Globalization.DateTimeFormatInfo time_setting = new System.Globalization.DateTimeFormatInfo();
                    time_setting.DateSeparator = "/";
                    time_setting.TimeSeparator = ":";
                    time_setting.ShortDatePattern = "yyyy/MM/dd";
                    time_setting.ShortTimePattern = "hh:mm";


                    // Unlike the profile step, a missing "time" key on either side counts as the
                    // default timestamp instead of throwing.
                    string steamTime = "1970/01/01 00:00";
                    if (steam_list_object.ContainsKey("time")){
                         steamTime = (string)steam_list_object["time"];
                    }

                    string localTime = "1970/01/01 00:00";
                    if (local_list_object.ContainsKey("time")){
                        localTime = (string)local_list_object["time"];
                    }

                    if (localTime == "0000/00/00 00:00")
                    {
                        localTime = "1970/01/01 00:00";
                    }

                    DateTime stemaDT = System.Convert.ToDateTime(steamTime, time_setting);
                    DateTime steamTime2 = System.Convert.ToDateTime(localTime, time_setting);

                    int result = DateTime.Compare(stemaDT, steamTime2);
                    if (result < 0)
                    {
                        manual_data_str = local_manual_data_str;
                    }


                }
                catch (System.Exception e)
                {
                    Debug.LogError("exception : " + e.ToString());
                    is_error = true;


                    // This fallback mirrors the profile one, with the same 100-character rule.
                    manual_data_str = PlayerPrefs.GetString("manual", default_manual_data);
                    if (manual_data_str.Length <= 100
                    || !manual_data_str.StartsWith("{\"manual\":") || !manual_data_str.EndsWith("}")) {
                        manual_data_str = default_manual_data;
                    }
                    
                    try
                    {
                        Dictionary<string, object> test_root_dictionary = MiniJSON.Json.Deserialize(manual_data_str) as Dictionary<string, object>;
                         
                    }
                    catch (System.Exception e2)
                    {
                        Debug.LogError("exception : " + e2.ToString());
                        manual_data_str = default_manual_data;
                    }

                }

                // The chosen manual text replaces the local copy and is saved immediately.
                PlayerPrefs.SetString("manual", manual_data_str);
                PlayerPrefs.Save();
            }

            // The manual value is assigned whichever branch ran. After it, each remaining field is
            // a direct PlayerPrefs read whose key matches SaveData. Each default matches the
            // GameData constructor, except "RecentPlayerList", which defaults to the non-empty
            // default list JSON.
            gameData_persistence.manual = manual_data_str;

            //设置取出

            gameData_persistence.settings = PlayerPrefs.GetString("gameSetting", defaultGameSetting);

            //版本信息取出
            gameData_persistence.versionInfo = PlayerPrefs.GetString("version", string.Empty);
            gameData_persistence.profileVersionInfo = PlayerPrefs.GetString("profile_version", string.Empty);

            //判断是否是第一次游戏
            gameData_persistence.isFirstGame = (PlayerPrefs.GetInt("FirstGame", 1)) == 1 ? true : false;

            //对话记录判读
            int isHadSave = PlayerPrefs.GetInt("IsHadChange", 0);
            // Any nonzero stored value counts as true, whereas the FirstGame read above treats
            // only exactly 1 as true.
            gameData_persistence.isHadSaveDialog = (isHadSave == 0) ? false : true;
            // Missing keys here and for "Bindings" give an empty string, matching the constructor.
            gameData_persistence.dialogList = PlayerPrefs.GetString("DialogList");

            gameData_persistence.bestRegion = PlayerPrefs.GetString("PunBestRegion", "none");///辅助pun2的断线连接数据

            // A missing key falls back to region_ping_str, giving every region the same value.
            gameData_persistence.regionPing = PlayerPrefs.GetString("Region_Ping", region_ping_str);

            gameData_persistence.last_setting_language = PlayerPrefs.GetInt("last_setting_language", 0);

            gameData_persistence.key_bindings = PlayerPrefs.GetString("Bindings");

            // Stored as saved; an empty stored list still yields the default through
            // GetRecentPlayerList.
            gameData_persistence.recent_player_list = PlayerPrefs.GetString("RecentPlayerList", recentPlayerList_default_str);
        }
    }
}
