/*
 * Loads save records into one RecordMgr instance per player, merges their genius bonuses and
 * writes the local player's progress back to the stored record JSON. Offline play reads the stored
 * JSON directly (StartLoadData, Test), while online play uses a three-stage Photon handshake:
 * SyncData broadcasts RpcConnectedOver, SendDateToOther broadcasts each client's record through
 * RpcSendDataToOther, and RpcGetDataPreparedOver builds the records once every client has
 * reported. Counters compared against the room's player count gate each stage, and two named timer
 * coroutines send everyone back to the main menu if a stage stalls. When enough records exist,
 * LoadRecordOver binds input devices, builds sync_genius_list and changes scene, and Update later
 * applies those geniuses once all heroes are born. Init must run before each load, because it
 * clears every counter, flag and list that these stages share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;

namespace Solvenex
{
    public class GameDataMgr : MonoBehaviour, Observer
    {
        /// <summary>
        /// Raw record JSON received from each client, keyed by unique id, so a repeated send from
        /// the same id replaces its entry instead of adding one.
        /// </summary>
        Dictionary<string, string> data_str_dict = new Dictionary<string, string>();
        /// <summary>
        /// Set by Init before a handshake starts, and set back to true once all connect messages
        /// have arrived or when loading is purely local; while it is true, RpcConnectedOver ignores
        /// incoming messages.
        /// </summary>
        bool isConnectedOver = true;
        bool isGetRecordDataOver = true;

        bool m_isLocalGame = false;
        /// <summary>
        /// Decides how RpcGeniusTakeEffect pairs records with heroes and which branch SaveData
        /// takes. The setter logs each change.
        /// </summary>
        bool isLocalGame
        {
            get
            {
                return m_isLocalGame;
            }
            set
            {
                m_isLocalGame = value;
                Debug.LogWarning("isLocalGame " + value);
            }
        }

        [System.NonSerialized]
        public List<RecordMgr> recordMgr_list = new List<RecordMgr>();
        /// <summary>
        /// The RecordMgr belonging to this machine's player. It is set by the first LoadRecord
        /// whose owner matches both the lobby id and the local Photon player's tag, and online
        /// SaveData writes only this record.
        /// </summary>
        RecordMgr localRecordMgr = null;

        /// <summary>
        /// Merged geniuses, one per slot, each taken from whichever record has the highest level in
        /// that slot. Rebuilt by LoadRecordOver, RestartGame, LoadRecordOnProfile and
        /// LoadRecordReconnect.
        /// </summary>
        List<Genius> sync_genius_list = new List<Genius>();
        
        DDSystem ddSystem;
       
        public GameObject recordMgr_prefab;
        public VersionData versionData;

        /// <summary>
        /// Read from the lobby controller on every access, so it reflects whatever id the lobby
        /// currently holds.
        /// </summary>
        string OwnerUniqueId
        {
            get
            {
                return NetworkMgr.gameLobbyCtrl.UniqueId;
            }
        }

        void Start()
        {
            // Init also sets isConnectedOver to false, so connect messages are counted from
            // startup onward.
            Init();
            // Registers for GameRoundUp events; OnDestroy removes the registration again.
            GameRoundUpSub.GetInstance().addObserver(this);
        }

        /// <summary>
        /// In test mode, PVE loads records from local storage after a short delay. Other modes
        /// assign the i-th test record entry to the i-th Photon player's tag, so the test list
        /// needs at least as many entries as there are players.
        /// </summary>
        public void StartTest()
        {
            if (GameSettingMgr.singleton.isTest)
            {

                //测试单人模式
                if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
                {
                    StartCoroutine(DelayStartTest());
                }
                else//测试联机模式
                {
                    for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
                    {
                        var p = PhotonNetwork.playerList[i];
                        p.TagObject = GameSettingMgr.singleton.testGameRecordData_list[i];
                    }
                }
            }
        }

        IEnumerator DelayStartTest()
        {
            
            // The two end-of-frame waits let other components finish starting up before Test reads
            // storage and builds records.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            Test();
        }



        /// <summary>
        /// Resets all per-load state. The DDSystem lookup by the object name "system" happens only
        /// the first time, so later resets keep the cached reference.
        /// </summary>
        void Init()
        {
            data_str_dict = new Dictionary<string, string>();
            localRecordMgr = null;
            IsLoadRecordOver = false;
            recordMgr_list = new List<RecordMgr>();
            getRecordDataPreparedOverNum = 0;
            isConnectedOver = false;
            isGetRecordDataOver = false;
            isCanTriggerGenius = false;
            sync_genius_list = new List<Genius>();

            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
       
        }

        bool isTestLoadData = false;

        /// <summary>
        /// Test-only loader that runs at most once, guarded by isTestLoadData. The local player's
        /// tag is set to the first test entry before any RecordMgr is built, because LoadRecord
        /// reads that tag to pick localRecordMgr.
        /// </summary>
        void Test()
        {
            if (isTestLoadData)
            {
                return;
            }
            isTestLoadData = true;
            string data = GameDataPersistance.GetRecordData();

            PhotonNetwork.player.TagObject = GameSettingMgr.singleton.testGameRecordData_list[0];

            if (GameSettingMgr.singleton.gameType == GameType.Singleplayer || GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                isLocalGame = true;
            }
            else
            {
                isLocalGame = false;
            }

            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                // Offline test path: only the record_index of each test entry is used, and the
                // entries are copied out before the list is cleared, so AddRecord works from the
                // saved copy.
                var dict = (Dictionary<string, object>)Json.Deserialize(data);
                var records = (List<object>)dict["record"];

                var ri_list = new List<int>();
                foreach (var grd in GameSettingMgr.singleton.testGameRecordData_list)
                {
                    ri_list.Add(grd.record_index);
                }
                GameSettingMgr.singleton.testGameRecordData_list.Clear();

                foreach (var ri in ri_list)
                {
                    var r = records[ri];
                    // The overload without a unique id assigns each record to the local owner and
                    // calls LoadRecordOver(true) when the count reaches player_num exactly.
                    AddRecord(r, ri);
                }

                isCanTriggerGenius = false;
            }
            else
            {
                isCanTriggerGenius = false;
                // Online test loads go through the full network handshake instead of reading
                // storage directly.
                SyncData();
            }



        }

        /// <summary>
        /// Starts the online handshake. Every client broadcasts one RpcConnectedOver message, and
        /// the named 60-second timer sends everyone to the main menu unless SendDateToOther stops
        /// it first.
        /// </summary>
        public void SyncData()
        {

            Init();

            if (GameSettingMgr.singleton.gameType == GameType.Singleplayer || GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                isLocalGame = true;
            }
            else
            {
                isLocalGame = false;
            }

            Debug.LogWarning("SyncData");
            // The timer is started by name because StopCoroutine with a string stops only
            // coroutines that were started with a string.
            StartCoroutine("CheckConnectedOverTimer");


            // PhotonTargets.All includes the sender, so each client also counts its own message.
            ddSystem.photonView.RPC("RpcConnectedOver", PhotonTargets.All);
        }

        /// <summary>
        /// Offline counterpart of SyncData. It marks the connect and data stages as already
        /// finished, so stray handshake messages are ignored, and hands the stored JSON, stamped
        /// with the current lobby id as playerID, to the record selection UI.
        /// </summary>
        public void StartLoadData()
        {
            Init();
            if (GameSettingMgr.singleton.gameType == GameType.Singleplayer || GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                isLocalGame = true;
            }
            else
            {
                isLocalGame = false;
            }

            isConnectedOver = true;
            connectedOver_num = 0;
            string data = GameDataPersistance.GetRecordData();
            var a = Json.Deserialize(data) as Dictionary<string, object>;
            // playerID is overwritten or added so the UI always receives the current lobby id,
            // whatever the stored data held.
            if (!a.ContainsKey("playerID"))
            {
                a.Add("playerID", OwnerUniqueId);
            }
            else
            {
                a["playerID"] = OwnerUniqueId;
            }
            data = Json.Serialize(a);
            isGetRecordDataOver = true;
            UIMgr.Instance.recordUI.InitRecord(GameSettingMgr.singleton.type_list, data);
        }

        /// <summary>
        /// Timeout for the connect stage, stopped in SendDateToOther.
        /// </summary>
        IEnumerator CheckConnectedOverTimer()
        {
            yield return new WaitForSeconds(60);
            StartCoroutine(ErrorBackToMainMenu());
        }

        /// <summary>
        /// Clears all load state before showing the localized load error in red, then waits two
        /// seconds so the message can be read before the main menu loads.
        /// </summary>
        IEnumerator ErrorBackToMainMenu()//ErrorTips
        {
            connectedOver_num = 0;
            Init();
            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.load_record_error_str[GameSettingMgr.singleton.language], Color.red);
            yield return new WaitForSeconds(2);
            UIMgr.Instance.sceneChange.LoadMainMenu();
        }

        int connectedOver_num = 0;
        /// <summary>
        /// Counts connect messages. With three players in the room, each client broadcasts once, so
        /// every client receives three messages and the third one (3 &gt;= 3) triggers
        /// SendDateToOther.
        /// </summary>
        public void RpcConnectedOver()
        {
            if (isConnectedOver)
            {
                return;
            }
            connectedOver_num++;
            Debug.LogWarning("RpcConnectedOver " + connectedOver_num + " " + PhotonNetwork.room.PlayerCount);

            if (connectedOver_num >= PhotonNetwork.room.PlayerCount)
            {
                Debug.LogWarning("ConnectedOver"); 
                // The counter is reset and the flag set before sending, so any later messages are
                // ignored instead of sending again.
                connectedOver_num = 0;
                isConnectedOver = true;
				SendDateToOther();
            }
        }

		/// <summary>
		/// Waits two seconds before sending, but only in test mode.
		/// </summary>
		IEnumerator DelaySendDateToOther(){
			if (GameSettingMgr.singleton.isTest) {
				Debug.Log ("WaitForSeconds");
				yield return new WaitForSeconds (2);
			}
			SendDateToOther ();
		}

		/// <summary>
		/// Moves from the connect stage to the data stage. It swaps the 60-second connect timer for
		/// the 100-second load timer and broadcasts the local player's stored JSON, stamped with
		/// playerID.
		/// </summary>
		void SendDateToOther()
		{

			Debug.LogWarning("SendDateToOther");
			isConnectedOver = true;
			StopCoroutine("CheckConnectedOverTimer");
			StartCoroutine("CheckLoadDataTimer");

			string data = GameDataPersistance.GetRecordData();
			var aa = Json.Deserialize (data) as Dictionary<string, object>;
			if (!aa.ContainsKey ("playerID")) {
				aa.Add ("playerID", OwnerUniqueId);
			} else {
				aa ["playerID"] = OwnerUniqueId;
			}
			data = Json.Serialize (aa);
			// The hard cast requires the local player's tag to be a GameRecordData, set by
			// StartTest, Test or an earlier RpcSendDataToOther. It supplies the chosen record
			// slot, level and round that go out with the data.
			var ri = (GameRecordData)PhotonNetwork.player.TagObject;
			Debug.LogWarning ("SendDateToOther self data is: " + data);
			ddSystem.photonView.RPC("RpcSendDataToOther", PhotonTargets.All, PhotonNetwork.player, this.OwnerUniqueId, data, ri.record_index, ri.record_level, ri.gameRound);
		}

        /// <summary>
        /// Stores another client's record and tags its Photon player with a GameRecordData
        /// describing the chosen slot. Messages with a null player or id, or with a slot that does
        /// not point at a record object, are dropped before anything changes.
        /// </summary>
        public void RpcSendDataToOther(PhotonPlayer player, string unique_id, string data, int record_index, int record_level, int gameRound)
        {
			if (player == null || unique_id == null || !IsValidRecordData(data, record_index))
			{
				Debug.LogWarning("RpcSendDataToOther invalid record data from " + unique_id);
				return;
			}
			if (data_str_dict.ContainsKey(unique_id))
			{
				data_str_dict[unique_id] = data;
			}
			else
			{
				data_str_dict.Add(unique_id, data);
			}
			var grd = new GameRecordData();
            grd.record_index = record_index;
            grd.user_unique_id = unique_id;
            grd.record_level = record_level;
			grd.gameRound = gameRound;
			player.TagObject = grd;
			Debug.LogWarning ("RpcGetDataFormOtherOver " + unique_id);
			// Because the dictionary is keyed by unique id, repeated sends from one id do not
			// count twice. Once one entry per room player exists, this client broadcasts that it
			// is ready.
			if (data_str_dict.Count >= PhotonNetwork.room.PlayerCount)
			{
				ddSystem.photonView.RPC("RpcGetDataPreparedOver", PhotonTargets.All);
			}
        }

        /// <summary>
        /// Returns true only when the JSON parses to an object whose "record" entry is a list and
        /// record_index is inside it and points at an object. For example, index 4 with a
        /// four-record list is false. Any parse exception also yields false, so callers can then
        /// cast without checks.
        /// </summary>
        private static bool IsValidRecordData(string data, int record_index)
        {
            if (string.IsNullOrEmpty(data))
            {
                return false;
            }
            try
            {
                var dict = Json.Deserialize(data) as Dictionary<string, object>;
                if (dict == null || !dict.ContainsKey("record"))
                {
                    return false;
                }
                var records = dict["record"] as List<object>;
                return records != null && record_index >= 0 && record_index < records.Count
                    && records[record_index] is Dictionary<string, object>;
            }
            catch (Exception)
            {
                return false;
            }
        }

        int getRecordDataPreparedOverNum = 0;

        /// <summary>
        /// Counts ready messages from all clients. When the count reaches the room's player count,
        /// it stops the load timeout and builds one RecordMgr per valid entry, which triggers
        /// LoadRecordOver once player_num records exist.
        /// </summary>
        public void RpcGetDataPreparedOver()
        {

            getRecordDataPreparedOverNum++;
            Debug.LogWarning("getDataPreparedOverNum " + getRecordDataPreparedOverNum + " , data_str_dict.Count :" + this.data_str_dict.Count);
            if (getRecordDataPreparedOverNum >= PhotonNetwork.room.PlayerCount)
            {
				isGetRecordDataOver = true;
				StopCoroutine("CheckLoadDataTimer");

                //测试
                if (GameSettingMgr.singleton.isTest)
                {
                    // In test mode the master first destroys any RecordMgr objects already built,
                    // so records are not loaded twice.
                    if (PhotonNetwork.isMasterClient)
                    {
                        foreach (var rm in recordMgr_list)
                        {
                            Destroy(rm.gameObject);
                        }
                        recordMgr_list.Clear();
                    }

                    // The test list is copied and cleared before loading. Entries without a
                    // received, valid record are skipped rather than failing.
                    var ri_list = new List<GameRecordData>();
                    foreach (var grd in GameSettingMgr.singleton.testGameRecordData_list)
                    {
                        ri_list.Add(grd);
                    }
                    GameSettingMgr.singleton.testGameRecordData_list.Clear();

                    foreach (var ri in ri_list)
                    {
                        if (ri == null || ri.user_unique_id == null)
                        {
                            continue;
                        }
                        string data;
                        if (!data_str_dict.TryGetValue(ri.user_unique_id, out data) || !IsValidRecordData(data, ri.record_index))
                        {
                            continue;
                        }
                        var dict = (Dictionary<string, object>)Json.Deserialize(data);
                        var records = (List<object>)dict["record"];
                        var r = records[ri.record_index];
                        AddRecord(r, ri.user_unique_id, ri.record_index);
                    }
                }
                else
                {
					// Normal path: each Photon player's tag, set in RpcSendDataToOther, names the
					// owner id and slot to look up in data_str_dict. Players whose tag or data is
					// missing or invalid are skipped.
					foreach (var p in PhotonNetwork.playerList) {
						var grd = p.TagObject as GameRecordData;
                        if (grd == null || grd.user_unique_id == null)
                        {
                            continue;
                        }
                        string data;
                        if (!data_str_dict.TryGetValue(grd.user_unique_id, out data) || !IsValidRecordData(data, grd.record_index))
                        {
                            continue;
                        }
                        var dict = (Dictionary<string, object>)Json.Deserialize(data);
						var records = (List<object>)dict["record"];
						var r = records[grd.record_index];
						AddRecord(r, grd.user_unique_id, grd.record_index);
					}

                    // Offline player data is saved only after every valid record has been loaded.
                    OffLineDataMgr.singleton.SavePlayerData();
                }
               
            }
        }

        /// <summary>
        /// Timeout for the data stage, started in SendDateToOther and stopped in
        /// RpcGetDataPreparedOver.
        /// </summary>
        IEnumerator CheckLoadDataTimer()
        {
            yield return new WaitForSeconds(100);
            StartCoroutine(ErrorBackToMainMenu());
        }

        /// <summary>
        /// Armed by StartGenius, RestartGame and the load paths; Update fires the geniuses once
        /// while it is set.
        /// </summary>
        bool isCanTriggerGenius = false;

        /// <summary>
        /// Guards RpcGeniusTakeEffect so it runs once per trigger. Update clears it just before
        /// calling it.
        /// </summary>
        bool isHadRpcGenius = false;

        /// <summary>
        /// Waits until the DDSystem reports that all heroes are born, then clears the trigger so
        /// the effect runs once. It applies each merged genius, then each record's own genius
        /// manager to its hero.
        /// </summary>
        void Update()
        {

            // 检测发出天生
            if (isCanTriggerGenius && ddSystem.IsBornAllHero())
            {
                isCanTriggerGenius = false;
                isHadRpcGenius = false;
                foreach (var genius in sync_genius_list)
                {
                    if (genius != null)
                    {
                        genius.TakeEffect();
                    }

                }

                RpcGeniusTakeEffect();
            }
        }

        /// <summary>
        /// This is called as a local method, not sent over the network. Online, each record is
        /// matched to every hero whose UserUniqueID equals the record's owner. Locally, records and
        /// heroes are paired by list position, and records without a matching hero are skipped.
        /// </summary>
        void RpcGeniusTakeEffect()
        {
            if (isHadRpcGenius)
            {
                return;
            }
            isHadRpcGenius = true;
            Debug.LogWarning("RpcGeniusTakeEffect");
            if (!this.isLocalGame)
            {
                foreach (var rm in recordMgr_list)
                {
                    foreach (var hero in ddSystem.heros)
                    {
                        if (hero == null)
                        {
                            continue;
                        }

                        if (rm.ownerUniqueId == hero.UserUniqueID)
                        {
                            rm.geniusMgr.TakeEffect(hero);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < recordMgr_list.Count; i++)
                {
                    var gm = recordMgr_list[i].geniusMgr;
                    // The bounds check covers local games with fewer heroes than records. The
                    // second test skips destroyed or missing hero objects.
                    if (i < ddSystem.heros.Count && ddSystem.heros[i])
                    {
                        gm.TakeEffect(ddSystem.heros[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Only ever sets the trigger and never clears it; Update clears it after firing.
        /// </summary>
        public void StartGenius()
        {
            if (!isCanTriggerGenius)
            {
                isCanTriggerGenius = true;
            }
        }

        /// <summary>
        /// Rewrites the first four records of the given JSON: each record's genius data is turned
        /// into soul by a fresh RecordMgr instance, the tree list is reset to the stored default
        /// and the level to 0. The data must hold at least four records.
        /// </summary>
        string RecoverGeniusToSoul(string data)
        {
            var dict = (Dictionary<string, object>)Json.Deserialize(data);
            var records = (List<object>)dict["record"];

            var newGo = Instantiate(this.recordMgr_prefab);
            Debug.LogWarning("RecoverGeniusToSoul");
            var rm = newGo.GetComponent<RecordMgr>();

            for (int i = 0; i < 4; i++)
            {
                var record = records[i] as Dictionary<string, object>;
                var soul = rm.RecoverGeniusToSoul(record);
                // The default tree JSON is parsed again for each record, so every record gets its
                // own copy instead of sharing one object.
                var gt_dict = (Dictionary<string, object>)Json.Deserialize(GameDataPersistance.default_genius_tree_list);
                var genius_dict = record["genius"] as Dictionary<string, object>;
                genius_dict["tree_list"] = gt_dict["tree_list"];
                genius_dict["soul"] = soul;
                genius_dict["level"] = 0;
            }
            string str = Json.Serialize(dict);
            return str;
        }

        /// <summary>
        /// 调试所用，测作弊判断
        /// </summary>
        /// <param name="record"></param>
        /// <param name="index"></param>
        public void CheatLoadRecord(object record, int index)
        {
            LoadRecord(record, index, OwnerUniqueId);
        }

        /// <summary>
        /// Offline add. Scene change by cover starts only when the count equals player_num exactly.
        /// </summary>
        public void AddRecord(object record, int index)
        {
            LoadRecord(record, index, OwnerUniqueId);
            if (recordMgr_list.Count == GameSettingMgr.singleton.player_num)
            {
                LoadRecordOver(true);
            }
        }

        /// <summary>
        /// Online add. Using &gt;= means a surplus record still starts the game, and the scene
        /// change goes through the server.
        /// </summary>
        public void AddRecord(object record, string unique_id, int index)
        {
            LoadRecord(record, index, unique_id);
            if (recordMgr_list.Count >= GameSettingMgr.singleton.player_num)
            {
                LoadRecordOver(false);
            }
        }

        /// <summary>
        /// Returns a blank record parsed from the template string, always taking its first entry.
        /// Only when the id belongs to the local player is that blank written into the stored slot
        /// index and persisted to disk with SaveData.
        /// </summary>
        public void DeleteRecord(out object record, string unique_id, int index)
        {
            var new_record_str = "{\"record\":[{\"gameRound\":1,\"isFirstTime\":true,\"isGameRoundUp\":false,\"time\":\"1970/01/01 00:00\",\"unLockEquip\":[],\"unLockProps\":[],\"unLockEntity\":[],\"DifficultyMode\":0,\"isFirstDeath\":true,\"genius\":{\"level\":0, \"soul\":0,\"tree_list\":[{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":false,\"genius_list\":[]}]}}" +
                "{\"gameRound\":1,\"isFirstTime\":true,\"isGameRoundUp\":false,\"time\":\"1970/01/01 00:00\",\"unLockEquip\":[],\"unLockProps\":[],\"unLockEntity\":[],\"DifficultyMode\":0,\"isFirstDeath\":true,\"genius\":{\"level\":0, \"soul\":0,\"tree_list\":[{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":false,\"genius_list\":[]}]}}" +
                "{\"gameRound\":1,\"isFirstTime\":true,\"isGameRoundUp\":false,\"time\":\"1970/01/01 00:00\",\"unLockEquip\":[],\"unLockProps\":[],\"unLockEntity\":[],\"DifficultyMode\":0,\"isFirstDeath\":true,\"genius\":{\"level\":0, \"soul\":0,\"tree_list\":[{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":false,\"genius_list\":[]}]}}" +
                "{\"gameRound\":1,\"isFirstTime\":true,\"isGameRoundUp\":false,\"time\":\"1970/01/01 00:00\",\"unLockEquip\":[],\"unLockProps\":[],\"unLockEntity\":[],\"DifficultyMode\":0,\"isFirstDeath\":true,\"genius\":{\"level\":0, \"soul\":0,\"tree_list\":[{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":true,\"genius_list\":[]},{\"isUnLock\":false,\"genius_list\":[]}]}}]}";
            var dict = (Dictionary<string, object>)Json.Deserialize(new_record_str);
            var records = (List<object>)dict["record"];
            record = records[0];

            if (OwnerUniqueId == unique_id)
            {
                string data = GameDataPersistance.GetRecordData();
                var dict2 = (Dictionary<string, object>)Json.Deserialize(data);
                var records2 = (List<object>)dict2["record"];
                records2[index] = record;
                data = Json.Serialize(dict2);
                GameDataPersistance.SetRecordData(data);
                GameDataPersistance.SaveData();
            }
        }

        /// <summary>
        /// Instantiates a RecordMgr under this object, loads the record into it and appends it to
        /// recordMgr_list, so list order is load order.
        /// </summary>
        public void LoadRecord(object record, int index, string owner_unique_id)
        {
            Debug.LogWarning("LoadRecord");
            var newGo = Instantiate(this.recordMgr_prefab);
            newGo.transform.parent = this.transform;
            var rm = newGo.GetComponent<RecordMgr>();
            rm.LoadRecord(record, owner_unique_id, index);
            recordMgr_list.Add(rm);

            // The first match wins. Both the lobby id and the local Photon player's tag must name
            // this owner, which keeps another player's record from being taken as the local one
            // when ids repeat.
            if (localRecordMgr == null)
            {
                if (rm.ownerUniqueId == OwnerUniqueId && PhotonNetwork.player.TagObject != null)
                {
                    if (rm.ownerUniqueId == ((GameRecordData)PhotonNetwork.player.TagObject).user_unique_id)
                    {
                        localRecordMgr = rm;
                    }
                }
            }

        }

        /// <summary>
        /// Profile screen load: forces local mode and, once player_num records exist, arms the
        /// genius trigger and rebuilds the merged list without changing scene.
        /// </summary>
        public void LoadRecordOnProfile(object record, int record_index)
        {
            this.isLocalGame = true;
            LoadRecord(record, record_index, OwnerUniqueId);

            if (recordMgr_list.Count == GameSettingMgr.singleton.player_num)
            {

                isCanTriggerGenius = true;

                // Each record's sync_genius_list must hold at least as many slots as the first
                // record's, or the indexing below throws.
                var c = recordMgr_list[0].geniusMgr.sync_genius_list.Count;
				sync_genius_list.Clear();
                for (int j = 0; j < c; j++)
                {
                    var max_level = -1;
                    var max_level_index = -1;


                    // The strict > keeps the lowest index on ties. For example, levels 2, 5, 5
                    // select record 1. A slot is skipped only if every level is -1 or lower.
                    for (int i = 0; i < recordMgr_list.Count; i++)
                    {
                        var genius = recordMgr_list[i].geniusMgr.sync_genius_list[j];
                        if (genius.Level > max_level)
                        {
                            max_level = genius.Level;
                            max_level_index = i;
                        }
                    }

                    if (max_level_index != -1)
                    {
                        sync_genius_list.Add(recordMgr_list[max_level_index].geniusMgr.sync_genius_list[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Loads at most one extra local record: the first of slots 0 to 3 that no loaded RecordMgr
        /// already uses. If all four are in use, nothing is loaded.
        /// </summary>
        public void LoadRecordForShowJoin()
        {


            var a_list = new List<int>();
            foreach (var rm in recordMgr_list)
            {
                a_list.Add(rm.record_index);
            }

            string data = GameDataPersistance.GetRecordData();
            var dict2 = (Dictionary<string, object>)Json.Deserialize(data);
            var records2 = (List<object>)dict2["record"];
            for (int i = 0; i < 4; i++)
            {
                if (!a_list.Contains(i))
                {
                    LoadRecord(records2[i], i, OwnerUniqueId);
                    break;
                }
            }


        }

        /// <summary>
        /// Reloads one player's record after a reconnect. Like LoadRecordOnProfile, it arms the
        /// genius trigger and rebuilds the merged list when the count reaches player_num exactly.
        /// </summary>
        public void LoadRecordReconnect(object record, int record_index, string unique_id)
        {
            if (GameSettingMgr.singleton.gameType == GameType.Singleplayer || GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                isLocalGame = true;
            }
            else
            {
                isLocalGame = false;
            }

            Debug.LogWarning("LoadRecordReconnect : " + unique_id);
            LoadRecord(record, record_index, unique_id);
            if (recordMgr_list.Count == GameSettingMgr.singleton.player_num)
            {
                isCanTriggerGenius = true;

                var c = recordMgr_list[0].geniusMgr.sync_genius_list.Count;
				sync_genius_list.Clear();
                for (int j = 0; j < c; j++)
                {
                    var max_level = -1;
                    var max_level_index = -1;


                    for (int i = 0; i < recordMgr_list.Count; i++)
                    {
                        var genius = recordMgr_list[i].geniusMgr.sync_genius_list[j];
                        if (genius.Level > max_level)
                        {
                            max_level = genius.Level;
                            max_level_index = i;
                        }
                    }

                    if (max_level_index != -1)
                    {
                        sync_genius_list.Add(recordMgr_list[max_level_index].geniusMgr.sync_genius_list[j]);
                    }
                }
            }

        }

        #region LoadRecordOver

        /// <summary>
        /// Set to false by Init and to true at the end of LoadRecordOver.
        /// </summary>
        public bool IsLoadRecordOver{ get; protected set;}

        /// <summary>
        /// Finishes a load. It arms geniuses only for the test master, rebinds input devices,
        /// builds the merged geniuses and, outside test mode, starts the next scene. At least one
        /// record must be loaded, since the merge reads recordMgr_list[0].
        /// </summary>
        public void LoadRecordOver(bool isChangeScene)
        {
			Debug.LogWarning ("StartGame");

            if (GameSettingMgr.singleton.isTest && PhotonNetwork.isMasterClient)
            {
                isCanTriggerGenius = true;
            }
            else
            {
                isCanTriggerGenius = false;
            }


			// Read before any scene change. If any record is still first-time, the game opens
			// Story_1 instead of GeniusUI.
			bool is_first_time = IsFirstTime ();

			// Input binding is skipped only for local test games.
			if (!(GameSettingMgr.singleton.isTest && (isLocalGame))) {
				// 分配controller
				var type_list = GameSettingMgr.singleton.type_list;
                ddSystem.inputCtrl.ClearBind(true);
				for (int i = 0; i < type_list.Count; i++) {
				
					// With one input type, SetInputDevice receives true; with several, every type
					// receives false.
					if (type_list.Count > 1) {
                        ddSystem.inputCtrl.SetInputDevice (type_list [i], false);
					} else {
						
						ddSystem.inputCtrl.SetInputDevice (type_list [i], true);
					}

				}
			}

			//计算出genius list

			var c = recordMgr_list [0].geniusMgr.sync_genius_list.Count;
			sync_genius_list.Clear();
			for (int j = 0; j < c; j++) {
				var max_level = -1;
				var max_level_index = -1;


				for (int i = 0; i < recordMgr_list.Count; i++) {
					var genius = recordMgr_list [i].geniusMgr.sync_genius_list [j];
					if (genius.Level > max_level) {
						max_level = genius.Level;
						max_level_index = i;
					}
				}

				if (max_level_index != -1) {
					sync_genius_list.Add (recordMgr_list [max_level_index].geniusMgr.sync_genius_list [j]);
				}
			}

            // Moves the scene-change object back to the origin before the cover or server scene
            // change is used.
            if (UIMgr.Instance && UIMgr.Instance.sceneChange)
            {
                UIMgr.Instance.sceneChange.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
			if (!GameSettingMgr.singleton.isTest) {
				SceneChange.LoadScene load_scene;
				if (!is_first_time) {
					load_scene = SceneChange.LoadScene.GeniusUI;

				} else {
					load_scene = SceneChange.LoadScene.Story_1;
				}
				// The offline add passes true, so the local client covers and loads. The online
				// add passes false, so the load goes through the server.
				if (isChangeScene) {
					UIMgr.Instance.sceneChange.Cover (load_scene);
				} else {
					UIMgr.Instance.sceneChange.ChangeSceneOnServer (load_scene);
				}
			} 
            IsLoadRecordOver = true;
            
        }
        #endregion
        /// <summary>
        /// Called with the trigger already set, it only clears it and keeps the old merged list.
        /// Otherwise it arms the trigger and rebuilds the list with the same highest-level-per-slot
        /// rule as LoadRecordOver.
        /// </summary>
        public void RestartGame()
        {
            Debug.LogWarning("GameDataMgr RestartGame"+ isCanTriggerGenius);
            if (recordMgr_list.Count <= 0)
            {
                Debug.LogError("Record Not Exit");
                return;
            }

            if (isCanTriggerGenius)
            {
                isCanTriggerGenius = false;
                return;
            }
            isCanTriggerGenius = true;

            
			var c = recordMgr_list [0].geniusMgr.sync_genius_list.Count;
			sync_genius_list.Clear();
			for (int j = 0; j < c; j++) {
				var max_level = -1;
				var max_level_index = -1;

				for (int i = 0; i < recordMgr_list.Count; i++) {
					var genius = recordMgr_list [i].geniusMgr.sync_genius_list [j];
					if (genius.Level > max_level) {
						max_level = genius.Level;
						max_level_index = i;
					}
				}

				if (max_level_index != -1) {
					sync_genius_list.Add (recordMgr_list [max_level_index].geniusMgr.sync_genius_list [j]);
				}


			}
        }

        /// <summary>
        /// Ends every merged genius, destroys all RecordMgr objects and resets state. The count is
        /// read once before the loop.
        /// </summary>
        public void EndGame()
        {
            if (sync_genius_list == null)
            {
                return;
            }

            for (int i = sync_genius_list.Count, j = 0; j < i; j++)
            {
                sync_genius_list[j].GeniusEnd();
            }

            foreach (var rm in recordMgr_list)
            {
                Destroy(rm.gameObject);
            }

            recordMgr_list.Clear();

            Init();
        }

        public void ReloadData()
        {
            foreach (var rm in recordMgr_list)
            {
                rm.ReloadData();
            }
        }

        /// <summary>
        /// Has each record's genius manager read soul from the bag system. Also called after a
        /// round-up.
        /// </summary>
        public void ReadSoulFromBagSystem()
        {
            if (recordMgr_list == null)
            {
                return;
            }
            foreach (var rm in recordMgr_list)
            {
                rm.geniusMgr.ReadSoulFromBagSystem();
            }
        }

        /// <summary>
        /// player_index must be a valid position in recordMgr_list. The object is removed from the
        /// list before it is destroyed.
        /// </summary>
        public void DeletePlayerDataForShow(int player_index)
        {
            var rm = recordMgr_list[player_index];
            recordMgr_list.Remove(rm);
            Destroy(rm.gameObject);
        }

        /// <summary>
        /// Removes records whose owner id matches no Photon player's GameRecordData tag, and null
        /// entries. They are collected first and removed after the scan, so the list is not changed
        /// while it is being read.
        /// </summary>
        public void DeletePlayerDataNotInRoom()
        {
            if (recordMgr_list == null)
            {
                return;
            }
            var rm_list = new List<RecordMgr>();
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                var rm = recordMgr_list[i];
                if (rm == null)
                {
                    rm_list.Add(rm);
                    continue;
                }

                bool isHadPlayer = false;

                foreach (var p in PhotonNetwork.playerList)
                {
                    if ((GameRecordData)p.TagObject == null)
                    {
                        continue;
                    }

                    if (rm.ownerUniqueId == ((GameRecordData)p.TagObject).user_unique_id)
                    {
                        isHadPlayer = true;
                        break;
                    }
                }

                if (isHadPlayer == false)
                {

                    Debug.LogWarning("DeletePlayerDataNotInRoom " + rm.ownerUniqueId);
                    rm_list.Add(rm);
                }
            }

            for (int i = 0; i < rm_list.Count; i++)
            {

                recordMgr_list.Remove(rm_list[i]);
                if (rm_list[i] != null)
                {
                    Destroy(rm_list[i].gameObject);
                }
            }
            rm_list.Clear();
        }

        /// <summary>
        /// Writes progress into the stored record JSON with SetRecordData, but only in PVE. This
        /// does not call GameDataPersistance.SaveData. Local games write every record owned by the
        /// lobby id; online games write only localRecordMgr.
        /// </summary>
        public void SaveData()
        {
            if (GameSettingMgr.singleton.gameMode != GameMode.PVE)
            {
                return;
            }

            if (isLocalGame)
            {
                if (recordMgr_list == null)
                {
                    Debug.LogError("save error");
                    return;
                }



                string data = GameDataPersistance.GetRecordData();
                var dict2 = (Dictionary<string, object>)Json.Deserialize(data);
                var records2 = (List<object>)dict2["record"];

                for (int i = 0; i < recordMgr_list.Count; i++)
                {
                    var r = recordMgr_list[i];
                    // Records owned by other ids are left untouched in storage.
                    if (r.ownerUniqueId != OwnerUniqueId)
                    {
                        continue;
                    }


                    var rs = records2[r.record_index] as Dictionary<string, object>;
                    var gs = rs["genius"] as Dictionary<string, object>;
                    var old_level = Convert.ToInt32(gs["level"]);
                    var new_level = r.geniusMgr.level;
                    // A stored genius level higher than the current one skips this record, so the
                    // save never lowers a stored level. For example, stored 7 and current 5 keeps
                    // the stored record.
                    if (old_level > new_level)
                    {
                        Debug.LogErrorFormat("Data maybe error,the save record level : {0}, but current level : {1}. The current level must largger than data level", old_level, new_level);
                        continue;
                    }
                    // Outside test mode, an owner id of five characters or fewer cancels the whole
                    // save, including records already replaced in dict2.
                    if (r.ownerUniqueId.Length <= 5 && !GameSettingMgr.singleton.isTest)
                    {
                        Debug.LogErrorFormat("Data maybe error , unique_id {0} is too short", r.ownerUniqueId);
                        return;
                    }

                    records2[r.record_index] = r.GetRecord();
                }



                // A missing playerID is added only when the lobby controller is initialized. A
                // stored playerID that differs from the current id cancels the save.
                if (!dict2.ContainsKey("playerID"))
                {
                    if (NetworkMgr.gameLobbyCtrl.Initialized)
                    {
                        dict2["playerID"] = OwnerUniqueId;
                    }
                }
                else
                {
                    var player_id = Convert.ToString(dict2["playerID"]);
                    if (OwnerUniqueId != player_id)
                    {
                        Debug.LogWarning("player_id : " + player_id + " ownerUniqueId : " + OwnerUniqueId);
                        Debug.LogError("ID Not same as current");
                        return;
                    }
                }

                data = Json.Serialize(dict2);
                GameDataPersistance.SetRecordData(data);
            }
            else
            {
                // Online games save only the local player's record, after the same null, id, level
                // and playerID checks as the local path.
                if (recordMgr_list == null)
                {
                    Debug.LogError("save error recordMgr_list is null");
                    return;
                }

                if (localRecordMgr == null)
                {
                    Debug.LogError("save error local_recordMgr is null");
                    return;
                }


                Debug.LogWarning("local_recordMgr Data ,steam id " + localRecordMgr.ownerUniqueId + " record_index " + localRecordMgr.record_index);

                if (localRecordMgr.ownerUniqueId != OwnerUniqueId)
                {
                    Debug.LogError("save error , local_recordMgr ownerUniqueId not same");
                    return;
                }

                string data = GameDataPersistance.GetRecordData();
                var dict2 = (Dictionary<string, object>)Json.Deserialize(data);
                var records2 = (List<object>)dict2["record"];

                var rs = records2[localRecordMgr.record_index] as Dictionary<string, object>;
                var gs = rs["genius"] as Dictionary<string, object>;
                var old_level = Convert.ToInt32(gs["level"]);
                var new_level = localRecordMgr.geniusMgr.level;
                // Same rule as the local path, except here a lower current level cancels the whole
                // save instead of skipping one record.
                if (old_level > new_level)
                {
                    Debug.LogErrorFormat("Data maybe error,the save record level : {0}, but current level : {1}. The current level must largger than data level", old_level, new_level);
                    return;
                }
                if (localRecordMgr.ownerUniqueId.Length <= 5 && !GameSettingMgr.singleton.isTest)
                {
                    Debug.LogErrorFormat("Data maybe error , unique_id {0} is too short", localRecordMgr.ownerUniqueId);
                    return;
                }
                records2[localRecordMgr.record_index] = localRecordMgr.GetRecord();



                if (!dict2.ContainsKey("playerID"))
                {
                    if (NetworkMgr.gameLobbyCtrl.Initialized)
                    {
                        dict2["playerID"] = OwnerUniqueId;
                    }
                }
                else
                {
                    var player_id = Convert.ToString(dict2["playerID"]);
                    if (OwnerUniqueId != player_id)
                    {
                        Debug.LogError("ID Not same as current , onwner_id : " + OwnerUniqueId + " , player_id " + player_id);
                        return;
                    }
                }

                data = Json.Serialize(dict2);
                GameDataPersistance.SetRecordData(data);
            }




        }

        #region gameRoundUpObserver

        /// <summary>
        /// Only GameRoundUp events are handled. Their payload is a boxed int holding the round that
        /// just finished.
        /// </summary>
        public void onNotify(ObEvent obEvent)
        {

            ObEventType eventType = obEvent.type;

            switch (eventType)
            {

                case ObEventType.GameRoundUp:
                    int gameRoundOver = (int)obEvent.obj;
                    GameRoundUp(gameRoundOver);
                    break;

                default:

                    break;
            }

        }

        void OnDestroy()
        {
            ClearSelfFromSub();
        }
        /// <summary>
        /// Removes this manager from the round-up subject. OnDestroy calls it, so a destroyed
        /// manager is no longer notified.
        /// </summary>
        public void ClearSelfFromSub()
        {
            GameRoundUpSub.GetInstance().removeObserver(this);
        }
        #endregion

        #region recordData

        /// <summary>
        /// True when any record is first-time. An empty list yields false.
        /// </summary>
        public bool IsFirstTime()
        {
            bool isFirstTime = false;

            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                bool temp = recordMgr_list[i].isFirstTime;
                if (temp)
                {
                    isFirstTime = true;
                    break;
                }
            }

            return isFirstTime;
        }


        /// <summary>
        /// True only when every record is first-time. An empty list yields true.
        /// </summary>
        public bool IsAllFirstTime()
        {
            bool isFirstTime = true;

            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                bool temp = recordMgr_list[i].isFirstTime;
                if (!temp)
                {
                    isFirstTime = false;
                    break;
                }
            }

            return isFirstTime;
        }

        /// <summary>
        /// True once at least player_num records are loaded.
        /// </summary>
        public bool isLoadDataEnd()
        {


            return this.recordMgr_list.Count >= GameSettingMgr.singleton.player_num;
        }

        public void SetFirstTime()
        {
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                recordMgr_list[i].isFirstTime = false;
            }
        }

        /// <summary>
        /// True when any record still has its first-death flag set.
        /// </summary>
        public bool IsFirstDeath()
        {
            bool isFirstDeath = false;

            foreach (var rm in recordMgr_list)
            {
                if (rm.isFirstDeath)
                {
                    isFirstDeath = true;
                    break;
                }
            }

            return isFirstDeath;
        }

        public void SetFirstDeath()
        {
            foreach (var rm in recordMgr_list)
            {
                rm.isFirstDeath = false;
            }
        }

        /// <summary>
        /// Nightmare only when every record has had a round-up and none is set to Normal. An empty
        /// or null list yields Normal. For example, two round-up records, one on Normal, yield
        /// Normal.
        /// </summary>
        public GameDifficultyMode.DifficultyMode GetGameMode()
        {
            GameDifficultyMode.DifficultyMode mode = GameDifficultyMode.DifficultyMode.Nightmare;
            if (recordMgr_list == null || recordMgr_list.Count == 0)
            {
                return GameDifficultyMode.DifficultyMode.Normal;
            }

            foreach (var rm in recordMgr_list)
            {
                if (rm.isGameRoundUp == false || rm.gamemode == GameDifficultyMode.DifficultyMode.Normal)
                {
                    mode = GameDifficultyMode.DifficultyMode.Normal;
                }
            }

            return mode;
        }

        /// <summary>
        /// Only records that have had a round-up take the new mode, which GetGameMode depends on.
        /// </summary>
        public void SetGameMode(GameDifficultyMode.DifficultyMode mode)
        {
            Debug.LogWarning(mode);
            foreach (var rm in recordMgr_list)
            {
                if (rm.isGameRoundUp)
                {
                    rm.gamemode = mode;
                }
            }
        }

        #endregion

        #region GameRound

        /// <summary>
        /// Marks every record as rounded up. Its round goes up by one when it is at or below the
        /// finished round, or whenever the finished round is 3 or more. For example, round 2 with 2
        /// finished becomes 3, while round 3 with 2 finished stays 3.
        /// </summary>
        public void GameRoundUp(int whichGameRoundOver)
        {

            var is_nightmare_mode = GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare ? true : false;
            foreach (var rm in recordMgr_list)
            {
                rm.isGameRoundUp = true;
                //welt多一轮的时候不增加轮次
                if (rm.gameRound <= whichGameRoundOver || whichGameRoundOver >= 3)
                {
                    rm.gameRound += 1;
                }

                // The nightmare round counter advances by the same rule, but only while the
                // current difficulty is Nightmare.
                if (is_nightmare_mode)
                {
                    if (rm.nightmare_gameRound <= whichGameRoundOver || whichGameRoundOver >= 3)
                    {
                        rm.nightmare_gameRound += 1;
                    }
                }
            }

            ReadSoulFromBagSystem();

        }

        /// <summary>
        /// Returns the lowest genius level among non-null records. A null list gives 1, while an
        /// empty list returns the 10000 start value unchanged.
        /// </summary>
        public int GetRecordLevel()
        {
            if (recordMgr_list == null)
            {
                return 1;
            }
            int level = 10000;

            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                if (recordMgr_list[i] != null && recordMgr_list[i].geniusMgr.level < level)
                {
                    level = recordMgr_list[i].geniusMgr.level;
                }
            }

            return level;
        }

        /// <summary>
        /// 测试用
        /// </summary>
        /// <param name="game_round"></param>
        public void TestSetGameRound(int game_round)
        {
            // Values of 0 or less are ignored; a positive value overwrites every record's round.
            if (game_round > 0)
            {
                foreach (var rm in recordMgr_list)
                {
                    rm.gameRound = game_round;
                }
            }
        }

        /// <summary>
        /// True when any record has had a round-up.
        /// </summary>
        public bool IsHadGameRoundUp()
        {
            var is_had_game_round_up = false;
            foreach (var rm in recordMgr_list)
            {
                if (rm.isGameRoundUp)
                {
                    is_had_game_round_up = true;
                    break;
                }
            }
            return is_had_game_round_up;
        }
        #endregion

        /// <summary>
        /// Returns the live merged list, not a copy, so callers see later rebuilds.
        /// </summary>
        public List<Genius> GetSyncGeniuList()
        {
            return sync_genius_list;
        }

        #region title

        /// <summary>
        /// True when any loaded record has the fortune genius.
        /// </summary>
        public bool IsHadFortuneGenius()
        {
            bool is_had = false;
            foreach (var rm in this.recordMgr_list)
            {
                if (rm.isHadFortuneGenius)
                {
                    is_had = true;
                    break;
                }
            }
            return is_had;
        }
        #endregion

        /// <summary>
        /// The seed is stored on the first record only, so at least one record must be loaded.
        /// </summary>
        public int GetEvilHunterAppearanceSeed()
        {
            return recordMgr_list[0].recordGameDataInfo.evilHunterAppearanceSeed;
        }

        public void SetEvilHunterAppearanceSeed(int seed)
        {
            recordMgr_list[0].recordGameDataInfo.evilHunterAppearanceSeed = seed;
        }

        /// <summary>
        /// Returns the first record whose owner equals the id, or null if none does.
        /// </summary>
        public RecordMgr GetRecordMgr(string unique_id)
        {
            foreach (var rm in recordMgr_list)
            {
                if (rm.ownerUniqueId == unique_id)
                {
                    return rm;
                }
            }

            return null;
        }

        #region 传输数据形式修改

        /// <summary>
        /// Each UnLock overload passes the same list to every loaded record.
        /// </summary>
        public void UnLockEquip(List<string> equip_list)
        {
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                recordMgr_list[i].UnLockEquip(equip_list);
            }
        }

        public void UnLockEquip(List<Equipment> equip_list)
        {
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                recordMgr_list[i].UnLockEquip(equip_list);
            }
        }

        public void UnLockEquip(List<EquipmentInfo> equip_list)
        {
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                recordMgr_list[i].UnLockEquip(equip_list);
            }
        }

        /// <summary>
        /// Unlocks one item for the local record when one exists. Otherwise it edits stored record
        /// slot 0 directly, turning its unlock list into strings, appending the item name and
        /// writing the JSON back without a disk save.
        /// </summary>
        public void UnLockEquipSpecial(EquipmentInfo equip)
        {
			if (this.localRecordMgr != null) {
				localRecordMgr.UnLockEquip (new List<EquipmentInfo> () { equip});
			}
			else {
				string data = GameDataPersistance.GetRecordData();
				var dict2 = (Dictionary<string, object>)Json.Deserialize(data);
				var records2 = (List<object>)dict2["record"];

				var ur = records2[0] as Dictionary<string, object>;


				List<string> new_equip_list = new List<string> ();
				// Parsed JSON arrays come back as object lists, so the entries are converted to
				// strings before the new name is appended.
				if (ur["unLockEquip"] is List<string>) 
					new_equip_list = ur["unLockEquip"] as List<string>;
					else{
						var a = ur["unLockEquip"] as List<object>;
						new_equip_list = a.ConvertAll<string>(delegate(object x)
							{
								return x.ToString();
							});
					}
				new_equip_list.Add (equip.itemName);
				ur["unLockEquip"] = new_equip_list;

				data = Json.Serialize(dict2);


				GameDataPersistance.SetRecordData(data);
			}
        }

        public void UnLockProps(List<string> props_list)
        {
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                recordMgr_list[i].UnLockProps(props_list);
            }
        }

        public void UnLockProps(List<Props> props_list)
        {
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                recordMgr_list[i].UnLockProps(props_list);
            }
        }

        public void UnLockProps(List<PropsInfo> props_list)
        {
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                recordMgr_list[i].UnLockProps(props_list);
            }
        }

        public void UnLockEntity(string entity_name)
        {
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                recordMgr_list[i].UnLockEntityByName(entity_name);
            }
        }

        /// <summary>
        /// True only if every record has unlocked the entity. An empty list yields true.
        /// </summary>
        public bool GetIsHadUnLockEntity(string entity_name)
        {
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                if (!recordMgr_list[i].GetIsHadUnLock(entity_name))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same all-records rule, using each record's contains-style check.
        /// </summary>
        public bool GetIsHadUnLockContainsEntity(string entity_name)
        {
            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                if (!recordMgr_list[i].GetIsHadContainsUnLock(entity_name))
                {
                    return false;
                }
            }
            return true;
        }

        [System.NonSerialized]
        public List<string> unLockEquipList = new List<string>();

        [System.NonSerialized]
        public List<string> unLockPropsList = new List<string>();


        /// <summary>
        /// Returns the lowest round among non-null records. A null list gives 1, while an empty
        /// list returns the 10000 start value unchanged.
        /// </summary>
        public int GetGameRound()
        {
            if (recordMgr_list == null)
            {
                return 1;
            }
            int game_round = 10000;

            for (int i = 0; i < recordMgr_list.Count; i++)
            {
                if (recordMgr_list[i] != null && recordMgr_list[i].gameRound < game_round)
                {
                    game_round = recordMgr_list[i].gameRound;
                }
            }

            return game_round;
        }
        #endregion
    }
}
