/*
 * Acts as the game-wide hub that other code reaches through the static Instance: it holds
 * references to the manager components that live under its own object, and it receives most
 * networked RPCs over its own photon view. Awake records the instance, wires whatever children
 * already exist, and starts a coroutine that loads eight manager prefabs one after another. Each
 * loaded prefab is parented here, after which the references are wired again and a counter rises
 * until IsSyncLoadEnd turns true. Two coordination schemes sit on top: a handshake that runs an
 * action on every client only after all players have reported the same action id, and a generic
 * call path that sends a method name and a PhotonView id and invokes the method by reflection on
 * the receiver. The class also keeps the hero list, shared random seeds derived from a master-set
 * start-up time, ping readings, and the save, reset and teardown sequences used on restart, end of
 * game and quit.
 */
using Photon;
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    /// <summary>
    /// Photon.MonoBehaviour supplies the photonView used for every RPC sent from here, so this
    /// object needs a PhotonView for any networked call to work.
    /// </summary>
    public class DDSystem : Photon.MonoBehaviour
    {
        /// <summary>
        /// The delegate types let callers of CallRpcByViewID name a target method in a type-checked
        /// way. Only the method's name travels over the network, and the receiver matches it
        /// against arguments by runtime type.
        /// </summary>
        public delegate void FuncRpcVoid();

        public delegate void FuncRpcString(string param_string);

        public delegate void FuncRpcInt(int param_int);

        public delegate void FuncRpcBool(bool param_bool);

        public delegate void FuncRpcFloat(float param_float);

        public delegate void FuncRpcVector3(Vector3 param_vector3);

        public delegate void FuncRpcIntString(int param_int, string param_str);

        public delegate void FuncRpcIntInt(int param1_int, int param2_int);

        public delegate void FuncRpcIntBool(int param_int, bool param_bool);

        public delegate void FuncRpcTrap(Vector2 bornPos, int prefabIndex);

        public delegate void FuncRpcCreature(string type, string prefabColumnName, Vector2 position, int dir, int damage);

        public delegate void FuncRpcEffect(string effectName, Vector3 position, int dir, int damage);

        /// <summary>
        /// Set in Awake. Any later DDSystem that wakes replaces the reference.
        /// </summary>
        public static DDSystem Instance { get; protected set; }

        /// <summary>
        /// These NonSerialized references are filled at runtime by InitChildObj from named child
        /// objects, not from the inspector. Each stays null until its child exists, which may
        /// happen only after the matching prefab has been loaded by SyncLoadChildTimer.
        /// </summary>
        [System.NonSerialized]
        public InputController inputCtrl;

        [System.NonSerialized]
        public MenuInputCtrl menuInputCtrl;

        [System.NonSerialized]
        public SortingOrderCtrl sortingCtrl;

        [System.NonSerialized]
        public AnimatorCtrlSystem animatorCtrlSys;

        [System.NonSerialized]
        public BeAttackedColorSystem beAttackedColorSys;

        [System.NonSerialized]
        public GameStageCtrl stageCtrl;

        [System.NonSerialized]
        public DebuffMgr debuffMgr;

        [System.NonSerialized]
        public EquipmentMgr equipMgr;

        [System.NonSerialized]
        public AttributesMgr attrsMgr;

        [System.NonSerialized]
        public ActionMgr actionMgr;

        [System.NonSerialized]
        public HumanAppearanceDataMgr humanAppearanceMgr;

        [System.NonSerialized]
        public EffectsMgr effectsMgr;

        [System.NonSerialized]
        public PotionMgr potionMgr;

        [System.NonSerialized]
        public CoinMgr coinMgr;

        [System.NonSerialized]
        public PropsMgr propsMgr;

        [System.NonSerialized]
        public SuppliesMgr supplyMgr;

        [System.NonSerialized]
        public KeyMgr keyMgr;

        [System.NonSerialized]
        public SoulMgr soulMgr;

        [System.NonSerialized]
        public AudioMgr audioMgr;

        [System.NonSerialized]
        public ItemDropSys itemDropSys;

        [System.NonSerialized]
        public BagMgr bagMgr;

        [System.NonSerialized]
        public CameraCtrl camCtrl;

        [System.NonSerialized]
        public GameSceneChange gameSceneChange;

        [System.NonSerialized]
        public JoystickCtrl joystickCtrl;

        [System.NonSerialized]
        public PrefabsInNetwork prefabsInNet;

        [System.NonSerialized]
        public PrefabsNotInNetwork prefabsNotInNet;

        [System.NonSerialized]
        public InputMapping inputMapping;

        [System.NonSerialized]
        public GameDataMgr gameDataMgr;

        [System.NonSerialized]
        public AchievementMgr achievementMgr;

        /// <summary>
        /// Created in Awake and filled by addHero or RefreshHeroList. In multiplayer modes addHero
        /// reorders it once all heroes are present.
        /// </summary>
        [System.NonSerialized]
        public List<Hero> heros;

        [System.NonSerialized]
        public DamageValueMgr damageValueMgr;

        [System.NonSerialized]
        public ProfileMgr profileMgr;

        [System.NonSerialized]
        public FragmentMgr fragmentMgr;

        [System.NonSerialized]
        public SceneItemMgr sceneItemMgr;

        [System.NonSerialized]
        public ManualDataMgr manualDataMgr;

        [System.NonSerialized]
        public PVPMgr pvpMgr;

        /// <summary>
        /// Incremented once by each LoadDataSync. SyncLoadChildTimer runs LoadDataSync eight times,
        /// so the count reaches 8 only when every one of those prefabs has been instantiated.
        /// </summary>
        public int syncLoadEnd_count { get; protected set; }

        /// <summary>
        /// True once all eight prefabs queued by SyncLoadChildTimer have been loaded and wired.
        /// </summary>
        public bool IsSyncLoadEnd => ((syncLoadEnd_count >= 8));

        private static int gameDifficulty = 0;

        /// <summary>
        /// Every read copies GameSettingMgr.singleton.player_num into the static field first, so
        /// the value is the current player count rather than a cached one.
        /// </summary>
        public static int GameDifficulty
        {
            get
            {
                gameDifficulty = GameSettingMgr.singleton.player_num;
                return gameDifficulty;
            }
        }

        private CameraCtrl m_camCtrl;

        private static Camera m_mainCamera = null;
        /// <summary>
        /// Caches the first camera found. It prefers Camera.main and otherwise looks for a
        /// GameObject named "Main Camera". If neither exists it returns null and searches again on
        /// the next access.
        /// </summary>
        public static Camera MainCamera { get { if (m_mainCamera == null) { if (Camera.main != null) m_mainCamera = Camera.main; else { var go = GameObject.Find("Main Camera"); if (go != null) m_mainCamera = go.GetComponent<Camera>(); } } return m_mainCamera; } }

        /// <summary>
        /// A rolling window of master-client ping readings used by GetServerPing. It is created
        /// lazily there and in Start.
        /// </summary>
        protected Queue<int> ping_list;

        /// <summary>
        /// Latched true by IsHadLocalHero once an owned hero is seen. Only ResetData clears it.
        /// </summary>
        private bool isHadLocalHero;

        [System.NonSerialized]
        public BossStageCtrl bossStageCtrl;

        /// <summary>
        /// A vote counter for RpcPVPStatistic. It returns to zero when the statistics UI is
        /// triggered.
        /// </summary>
        private int loadSceneOverNum;

        private GameObject scene_change_tip_obj;

        /// <summary>
        /// Shared by RpcSkipBossAnim and RpcSkipChapter0_Anim to count skip requests until enough
        /// players agree. ResetSkipConfirmNum clears it.
        /// </summary>
        private int skip_confirm_num;

        private int loadSceneOverCount; // 游戏中的场景加载计数

        /// <summary>
        /// Maps a Photon player ID to its last reported ping. It is created in Start and written by
        /// RpcSyncPlayerPing.
        /// </summary>
        private Dictionary<int, int> player_ping_list;

        /// <summary>
        /// Default horizontal bounds. Setting them through PositionMinXValue or PositionMaxXValue
        /// makes entities recompute their limits.
        /// </summary>
        private int m_PositionMinXValue = -60;

        private int m_PositionMaxXValue = 60;

        /// <summary>
        /// The base for every GetSyncSeed result. The master sets it and pushes it to other
        /// clients, so all clients derive the same seeds.
        /// </summary>
        private int m_startUpTime = 0;

        private float m_heroDamageFactor = 1f;

        private float m_monsterDamageFactor = 1f;

        #region Non-RPC消息  2020-11-17 追加

        /// <summary>
        /// Pending state for one handshake, keyed by action_id. It holds which players have
        /// reported, the sum of their seed contributions, and the action to run once everyone has
        /// reported.
        /// </summary>
        class HandshakeInfo
        {
            public int action_id;
            public List<int> photonPlayerIDList;
            public int seed;
            public Action action;

            /// <summary>
            /// The seed starts at 0, which later means no reseeding. The action is left null until
            /// the local side registers one, because remote reports may arrive first.
            /// </summary>
            public HandshakeInfo(int actionID)
            {
                this.action_id = actionID;
                this.photonPlayerIDList = new List<int>();
                this.seed = 0;
            }

            /// <summary>
            /// Completes when every non-null player in the current player list has reported, and
            /// duplicate reports do not matter. Offline play, or an empty player list, counts as
            /// complete at once. Because the list is read at check time, a player who has left no
            /// longer blocks completion.
            /// </summary>
            public bool CheckIsShakeEnd()
            {
                if (!GameSettingMgr.singleton.IsOnlinePlay())
                {
                    return true;
                }

                if (PhotonNetwork.playerList.Length == 0)
                {
                    Debug.LogError("CheckIsShakeEnd GlobalManager.BattleInfo.photonPlayerList.Count == 0！！！这数据不正常");
                    return true;
                }

                foreach (var player in PhotonNetwork.playerList)
                {
                    if (player == null) continue;
                    if (!this.photonPlayerIDList.Contains(player.ID))
                        return false;
                }
                return true;
            }

        }
        /// <summary>
        /// All handshakes still waiting for reports. Entries are removed when they complete or when
        /// ClearHandshake or the disconnect callback prunes them.
        /// </summary>
        private List<HandshakeInfo> handshake_list = new List<HandshakeInfo>();

        #region Helper
        /// <summary>
        /// A coroutine form of a handshake: the caller yields on it and resumes only after every
        /// player has sent HandshakeCallback with this id. Outside a room, or offline, it ends at
        /// once without waiting.
        /// </summary>
        public IEnumerator HandshakeIEnumerator(int action_id)
        {
            if (!PhotonNetwork.inRoom || PhotonNetwork.offlineMode)
            {
                Debug.LogWarning("Handshake Self. 不在房间或离线状态 直接运行");
            }
            else
            {
                bool flag = true;  //暂停

                // The action only clears the local flag, so the loop below ends on the frame after
                // the handshake completes. The action is registered before the RPC is sent, and
                // the RPC goes to all players including this one. Because completion needs this
                // client's own report, it cannot complete before the flag-clearing action is in
                // place.
                var info = GetOrNewHandshakeInfo(action_id);
                info.action = () =>
                {
                    flag = false;
                };
                photonView.RPC("HandshakeCallback", PhotonTargets.All, action_id, 0);

                while (flag)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        /// <summary>
        /// Runs the action on every client once all players have called this with the same
        /// methodName. The id is Animator.StringToHash(methodName), so every participant must pass
        /// exactly the same string. Offline, the action runs immediately and synchronously.
        /// </summary>
        public void HandshakeAction(Action action, string methodName, bool seed = false)
        {
            if (!PhotonNetwork.inRoom || PhotonNetwork.offlineMode)
            {
                Debug.LogWarning("Handshake Self. 不在房间或离线状态 直接运行");
                action.Invoke();
            }
            else
            {
                int action_id = Animator.StringToHash(methodName);
                var info = GetOrNewHandshakeInfo(action_id);
                info.action = action;
                // With seed true, each client adds a random value from 1 to 999999. The callback
                // sums the values, and since every client receives the same set of reports, each
                // ends with the same total and seeds UnityEngine.Random identically just before
                // running the action.
                if (seed)
                    photonView.RPC("HandshakeCallback", PhotonTargets.All, action_id, UnityEngine.Random.Range(1, 1000000));
                else
                    photonView.RPC("HandshakeCallback", PhotonTargets.All, action_id, 0);
            }
        }
        /// <summary>
        /// Returns the pending entry for an id or creates one. Creating on lookup lets reports that
        /// arrive before local registration be counted, and later registration attaches the action
        /// to that same entry.
        /// </summary>
        private HandshakeInfo GetOrNewHandshakeInfo(int action_id)
        {
            foreach (var info in handshake_list)
            {
                if (info == null)
                    continue;

                if (info.action_id == action_id)
                {
                    return info;
                }
            }

            HandshakeInfo new_info = new HandshakeInfo(action_id);
            handshake_list.Add(new_info);
            return new_info;
        }

        /// <summary>
        /// Receives every player's report, including this client's own, since senders target All.
        /// The sender's ID is added and its seed is summed. Once CheckIsShakeEnd passes, the entry
        /// is removed before the action runs, so an action that starts a new handshake with the
        /// same id gets a fresh entry.
        /// </summary>
        [PunRPC]
        void HandshakeCallback(int action_id, int seed, PhotonMessageInfo photonMessageInfo)
        {
            HandshakeInfo info = GetOrNewHandshakeInfo(action_id);
            info.seed += seed;
            info.photonPlayerIDList.Add(photonMessageInfo.sender.ID);

            if (info.action != null)
            {
                Debug.Log(info.action.Method.Name + "HandshakeCallback ");
            }
            Debug.Log("HandshakeCallback " + info.photonPlayerIDList.Count);

            if (info.CheckIsShakeEnd())
            {
                handshake_list.Remove(info);
                // A zero total means no participant sent a seed, so the random state is left
                // untouched.
                if (info.seed != 0)
                    UnityEngine.Random.InitState(info.seed);
                if (info.action != null)
                    info.action.Invoke();
            }
            else if (info.photonPlayerIDList.Count < 0)
            {
                Debug.LogError(info.action.ToString() + " info.photonPlayerIDList.Count < 0 ! Please check!");
            }

        }

        /// <summary>
        /// Drops pending handshakes whose action is null or whose delegate has no target instance.
        /// Entries with a live target stay. Iterating backwards keeps indexes valid while removing.
        /// </summary>
        public void ClearHandshake()
        {
            for (int i = handshake_list.Count - 1; i >= 0; i--)
            {
                var info = handshake_list[i];
                if (info == null)
                    continue;
                if (info.action == null)
                {
                    handshake_list.RemoveAt(i);
                    continue;
                }
                if (info.action.Target == null)
                {
                    handshake_list.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Subscribed in Awake to PunGameLobbyCtrl.OthersDisconnectedFromPhoton. A departed player
        /// no longer appears in the player list, so handshakes that were waiting only on them can
        /// now complete here, with the same reseed-then-invoke steps as HandshakeCallback.
        /// </summary>
        private void OnPhotonPlayerDisconnectedCallBack(PhotonPlayer photonPlayer)
        {
            for (int i = handshake_list.Count - 1; i >= 0; i--)
            {
                var info = handshake_list[i];
                if (info == null)
                {
                    handshake_list.RemoveAt(i);
                    continue;
                }

                if (info.CheckIsShakeEnd())
                {
                    handshake_list.RemoveAt(i);
                    if (info.seed != 0)
                        UnityEngine.Random.InitState(info.seed);
                    if (info.action != null)
                        info.action.Invoke();
                }
            }
        }

        /// <summary>
        /// 所有客户端确认清理关卡
        /// </summary>
        public void MasterConfirmStageClear()
        {
            // Only the master announces. The active scene name travels with the RPC so receivers
            // can ignore it if they are already in another scene.
            if (PhotonNetwork.isMasterClient == false) return;
            photonView.RPC("RpcStageClear", PhotonTargets.All, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [PunRPC]
        void RpcStageClear(string scene_name)
        {
            var cur_scene_name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            if (cur_scene_name == scene_name)
            {
                stageCtrl.cur_stage.MasterConfirmStageClear();
            }
        }
        #endregion

        #endregion

        #region RPC消息
        [PunRPC]
        protected void RpcStageWayActivate(string way_name, int way_inputToMove)
        {
            StageWay stageWay = null;
            if (way_name == stageCtrl.cur_stage.entry_way.transform.name && way_inputToMove == (int)stageCtrl.cur_stage.entry_way.inputToMove)
            {
                stageWay = stageCtrl.cur_stage.entry_way;
            }
            else
            {
                for (int i = 0; i < stageCtrl.cur_stage.exit_ways.Count; i++)
                {
                    if (stageCtrl.cur_stage.exit_ways[i] == null)
                    {
                        continue;
                    }
                    if (way_name == stageCtrl.cur_stage.exit_ways[i].transform.name && way_inputToMove == (int)stageCtrl.cur_stage.exit_ways[i].inputToMove)
                    {
                        stageWay = stageCtrl.cur_stage.exit_ways[i];
                        break;
                    }
                }
                
            }
            if (stageWay == null)
            {
                Debug.LogError("active stage way == null");
            }
            stageCtrl.StageWayActive(stageWay);
        }

        [PunRPC]
        protected void RpcSetRoomIndex(int room_index)
        {
            stageCtrl.RoomIndex = room_index;
            if (room_index != -1 && stageCtrl.cur_stage.exit_ways[room_index] != null)
            {
                stageCtrl.cur_stage.exit_ways[room_index].isRoomWay = true;
            }
        }


        [PunRPC]
        protected void RpcUpdateStageLevelAndIndex(int stage_level, int stage_index)
        {
            stageCtrl.UpdateStageLevelAndIndex(stage_level, stage_index);
        }

        [PunRPC]
        protected void RpcOneClientLoadSceneOver(int player_id)
        {
            stageCtrl.OneClientLoadSceneOverCheckOnServer(player_id);
        }

        [PunRPC]
        protected void RpcEveryClientsLoadSceneOver()
        {
            Debug.LogWarning("RpcEveryClientsLoadSceneOver");
            stageCtrl.EveryClientsLoadSceneOver();
        }

        [PunRPC]
        void RpcChangeScene(string scene_name, StageLevel stageLevel, int stage_index)
        {
            stageCtrl.RpcChangeScene(scene_name, stageLevel, stage_index);
        }

        [PunRPC]
        void RpcComfirmNextScene(string scene_name, string room_name, int room_index)
        {
            stageCtrl.RpcComfirmNextScene(scene_name, room_name, room_index);
        }

        [PunRPC]
        protected void RpcStartStageTranslateToHall(int room_index, int hero_id)
        {
            GameObject start_stage_ctrl_go = GameObject.Find("StartStageCtrl");
            if (start_stage_ctrl_go != null)
            {
                start_stage_ctrl_go.GetComponent<StartStageCtrl>().TranslateToHall(room_index, hero_id);
            }
            else
            {
                Debug.LogError("StartStageCtrl is not exit");
            }
        }

        [PunRPC]
        protected void RpcGetReadyForLoadScene(PhotonMessageInfo msgInfo)
        {
            stageCtrl.OnEventGetReadyForLoadScene(msgInfo.sender.ID);
        }

        [PunRPC]
        protected void RpcShowSceneChangeTip(string stage_way_name)
        {
            if (scene_change_tip_obj == null)
            {
                string language_str = GameSettingMgr.singleton.language.ToString();
                var tip_obj = Resources.Load<GameObject>("UI/SceneChange/TipBox_SceneChange_" + language_str);
                scene_change_tip_obj = GameObject.Instantiate<GameObject>(tip_obj);
                scene_change_tip_obj.transform.SetParent(UIMgr.Instance.menuUICanvas);
                scene_change_tip_obj.transform.name = "TipBox_SceneChange";
                scene_change_tip_obj.transform.localScale = Vector3.one;
                scene_change_tip_obj.transform.localPosition = Vector3.zero;
                var tip = scene_change_tip_obj.GetComponent<SceneChangeTip>();
                tip.stageWayName = stage_way_name;
            }
            else
            {
                scene_change_tip_obj.SendMessage("ReShow");
            }

        }

        [PunRPC]
        public void RpcChangeBGM(string bgm)
        {
            AudioCategory bgm_category = (AudioCategory)Enum.Parse(typeof(AudioCategory), bgm);
            if (audioMgr.clip_dict_values[(int)bgm_category] == null)
            {
                StartCoroutine(DelayLoadBgm(bgm_category));
            }
            else
            {
                audioMgr.playBkgMusic(bgm);                
            }
        }        

        /// <summary>
        /// Maps the music category to a stage level and loads the resource
        /// "Audio/AudioSyncLoad_&lt;level&gt;_Normal". Goblin tower, and any category not listed,
        /// map to level_1.
        /// </summary>
        IEnumerator DelayLoadBgm(AudioCategory load_category)
        {
            StageLevel level = StageLevel.level_1;
            if (load_category == AudioCategory.sceneBGM_goblinTower)
            {
                level = StageLevel.level_1;
            }
            else if (load_category == AudioCategory.sceneBGM_courtyard)
            {
                level = StageLevel.level_2;
            }
            else if (load_category == AudioCategory.sceneBGM_cave)
            {
                level = StageLevel.level_3;
            }
            else if (load_category == AudioCategory.sceneBGM_skullDungeon)
            {
                level = StageLevel.level_4;
            }
            else if (load_category == AudioCategory.sceneBGM_demonCastle)
            {
                level = StageLevel.level_5;
            }
            var request = UnityEngine.Resources.LoadAsync("Audio/AudioSyncLoad_" + level + "_Normal");
            while (!request.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (request.asset != null)
            {
                GameObject.Instantiate(request.asset);
            }

            // Two frames give the instantiated audio prefab time to register its clips before
            // playback is requested.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Playback calls exist only for levels 2 to 5 (level_hidden also plays skull dungeon
            // music). For level_1 the prefab is loaded but nothing is played here.
            if (level == StageLevel.level_2)
            {
                audioMgr.playBkgMusic(AudioCategory.sceneBGM_courtyard.ToString());
            }
            else if (level == StageLevel.level_3)
            {
                audioMgr.playBkgMusic(AudioCategory.sceneBGM_cave.ToString());
            }
            else if (level == StageLevel.level_4)
            {
                audioMgr.playBkgMusic(AudioCategory.sceneBGM_skullDungeon.ToString());
            }
            else if (level == StageLevel.level_5)
            {
                audioMgr.playBkgMusic(AudioCategory.sceneBGM_demonCastle.ToString());
            }
            else if (level == StageLevel.level_hidden)
            {
                audioMgr.playBkgMusic(AudioCategory.sceneBGM_skullDungeon.ToString());
            }            
        }

        [PunRPC]
        protected void RpcConnectedOver()
        {
            gameDataMgr.RpcConnectedOver();
        }

        [PunRPC]
        protected void RpcSendDataToOther(PhotonPlayer player, string unique_id, string data
            , int record_index, int record_level, int gameRound)
        {
            gameDataMgr.RpcSendDataToOther(player, unique_id, data, record_index, record_level, gameRound);
        }

        [PunRPC]
        protected void RpcGetDataPreparedOver()
        {
            gameDataMgr.RpcGetDataPreparedOver();
        }

        [PunRPC]
        protected void RpcSetDifficultyModeBeforeGame(GameDifficultyMode.DifficultyMode difficulty)
        {
            // Applies the mode globally, then updates each hero's status panel, looked up by hero
            // object name.
            GameDifficultyMode.getSingleton().SetModeBeforeGame(difficulty, this);
            foreach (Hero item in heros)
            {
                UIMgr.Instance.gameUI.GetCharacterStatus(item.name).ChangeDifficultMode(difficulty);
            }
        }

        /// <summary>
        /// Broadcasts the current mode from gameDataMgr so every client, including this one,
        /// applies the same mode through the RPC above.
        /// </summary>
        public void SetDifficultyModeBeforeGame()
        {
            photonView.RPC("RpcSetDifficultyModeBeforeGame", PhotonTargets.All, gameDataMgr.GetGameMode());
        }

        [PunRPC]
        protected void RpcSkipBossAnim()
        {
            skip_confirm_num++;
            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer || skip_confirm_num >= GameSettingMgr.singleton.player_num)
            {
                skip_confirm_num = 0;
                bossStageCtrl.SkipStartAnim();
            }
        }

        public void ResetSkipConfirmNum()
        {
            skip_confirm_num = 0;
        }

        [PunRPC]
        protected void RpcSkipChapter0_Anim()
        {
            skip_confirm_num++;
            Debug.LogWarning("OnEventSkipChapter0_Anim  " + skip_confirm_num);
            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer || skip_confirm_num >= PhotonNetwork.room.PlayerCount)
            {
                skip_confirm_num = 0;
                var startstage = GameObject.FindObjectOfType<Chapter0_SkipAnim>();
                if (startstage != null)
                {
                    startstage.SkipAnim();
                }
            }
        }

        [PunRPC]
        protected void RpcTriggerHugeTrap(Vector3 trigger_pos)
        {
            if (stageCtrl.cur_stage == null)
            {
                return;
            }
            var traps = stageCtrl.cur_stage.GetComponentsInChildren<HugeAxeTrap>();
            for (int i = 0; i < traps.Length; i++)
            {
                if (MyMath.Distance(trigger_pos, traps[i].transform.position) < 0.5f)
                {
                    traps[i].triggerTrap();
                    return;
                }
            }
        }

        [PunRPC]
        protected void RpcMonsterActive(int viewId)
        {
            var m_PV = PhotonView.Find(viewId);
            if (m_PV == null)
            {
                return;
            }
            var monsterAI = m_PV.GetComponent<MonsterAI>();
            if (monsterAI != null)
            {
                monsterAI.StartBorn();
            }
        }

        /// <summary>
        /// Expects "viewId_x_y", for example "1001_3.5_-2", which moves view 1001's monster to
        /// (3.5, -1.8) after the 0.2 lift. The monster is re-parented into the current stage's
        /// monster layer and set not to drop items. An unknown view id ends the call silently.
        /// </summary>
        public void RpcSpawnMonster(string param)
        {
            Debug.Log("RpcSpawnMonster " + param);
            var data = param.Split('_');
            int viewId = int.Parse(data[0]);
            var m_PV = PhotonView.Find(viewId);
            if (m_PV == null)
            {
                return;
            }
            var pos = new Vector2(float.Parse(data[1]), float.Parse(data[2]));
            var m_Monster = m_PV.GetComponent<Monster>();

            m_Monster.transform.SetParent(stageCtrl.cur_stage.monster_layer, true);
            pos.y += 0.2f;
            m_Monster.m_isDropThings = false;
            m_Monster.transform.position = pos;
            StartCoroutine(SpawnMonster_Process(m_Monster));
        }

        /// <summary>
        /// Waits two frames, then knocks the monster left or right at random with a short
        /// hard-value push, and stops it from turning while moving.
        /// </summary>
        private IEnumerator SpawnMonster_Process(Monster m)
        {
            yield return null;
            yield return null;
            int flyDir = UnityEngine.Random.value > 0.5f ? 1 : -1;
            m.HardValueHandle(100000, 0.1f, flyDir * Vector3.right, UnityEngine.Random.Range(0.2f, 0.5f), 80, 0.8f);
            m.moveHandler.needTurn = false;
        }

        [PunRPC]
        void RpcCompassGeniusTrigger(int room_index)
        {
            // Includes inactive children in the search, but triggers only the first CompassGenius
            // that is both active and enabled.
            var gs = gameDataMgr.GetComponentsInChildren<CompassGenius>(true);
            foreach (var g in gs)
            {
                if (g.gameObject.activeSelf && g.enabled)
                {
                    g.RpcShowTips(room_index, false);
                    break;
                }
            }
        }

        #region PVP
        [PunRPC]
        void RpcPVPKiller_AddKillerNum(Creature.TeamType team_type, string killer_name, int kill_num)
        {
            ((PVPKillMode)pvpMgr.pvpMode).AddKillerNum(team_type, killer_name, kill_num);
        }
        [PunRPC]
        void RpcPVPSetCurrentMode(GameMode cur_mode, string scene_name)
        {
            pvpMgr.RpcSetCurrentMode(cur_mode, scene_name);
        }
        /// <summary>
        /// 在线总队伍数
        /// </summary>
        [PunRPC]
        void RpcPVPCountPlayerNum()
        {
            // Find returns null when the object is missing, and GetComponent on null throws, so
            // the null test after it only covers a missing component.
            var pvp_stage_ctrl = GameObject.Find("PVP_StageCtrl").GetComponent<PVPStageCtrl>();
            if (null != pvp_stage_ctrl)
            {
                pvp_stage_ctrl.RpcCountPlayerNum();
            }
        }
        /// <summary>
        /// 所有玩家加载好PVPScene以后才开始PVPScene的逻辑
        /// </summary>
        [PunRPC]
        void RpcPVPUnCover()
        {
            var pvp_stage_ctrl = GameObject.Find("PVP_StageCtrl").GetComponent<PVPStageCtrl>();
            if (null != pvp_stage_ctrl)
            {
                StartCoroutine(pvp_stage_ctrl.RpcUnCover());
            }
        }

        /// <summary>
        /// 显示统计UI
        /// </summary>
        [PunRPC]
        void RpcPVPStatistic()
        {
            loadSceneOverNum++;
            Debug.LogWarning("RpcPVPStatistic " + loadSceneOverNum + " " + PhotonNetwork.playerList.Length);
            if (loadSceneOverNum >= PhotonNetwork.playerList.Length)
            {
                loadSceneOverNum = 0;
                photonView.RPC("RpcShowStatisticsUI", PhotonTargets.All);
            }
        }

        [PunRPC]
        void RpcShowStatisticsUI()
        {
            var pvp_statistics_ctrl_obj = GameObject.Find("PVPStatisticsCtrl");
            if (null == pvp_statistics_ctrl_obj)
            {
                return;
            }
            var pvp_statistics_ctrl = pvp_statistics_ctrl_obj.GetComponent<PVPStatisticCtrl>();
            if (null != pvp_statistics_ctrl)
            {
                pvp_statistics_ctrl.RpcShowStatisticsUI();
            }
        }
        /// <summary>
        /// 这个函数控制一个game_mode的所有玩家的游戏开始时间点
        /// </summary>
        [PunRPC]
        void RpcLoadPVPSceneOver()
        {
            if (!PhotonNetwork.isMasterClient) return;
            loadSceneOverCount++;
            if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                loadSceneOverCount = 0;
                photonView.RPC("RpcPVPAllClientConnectOver", PhotonTargets.All, GetSyncSeed("PVP"));
                return;
            }
            if (loadSceneOverCount >= PhotonNetwork.room.PlayerCount)
            {
                loadSceneOverCount = 0;
                photonView.RPC("RpcPVPAllClientConnectOver", PhotonTargets.All, GetSyncSeed("PVP"));
            }
        }
        [PunRPC]
        void RpcPVPAllClientConnectOver(int seed)
        {
            var state = UnityEngine.Random.state;
            UnityEngine.Random.InitState(seed);
            pvpMgr.RestartGame();
            if (GameSettingMgr.singleton.isTest)
            {
                if (GameSettingMgr.singleton.isTestRandomPvPMode)
                    pvpMgr.StartGame(seed);
                else
                    pvpMgr.StartGameTest(seed);
            }
            else
            {
                pvpMgr.StartGame(seed);
            }
            Debug.LogWarning("RpcLoadPVPSceneOver");

            pvpMgr.ChangeToNextMatchScene();
            UnityEngine.Random.state = state;
        }

        [PunRPC]
        void RpcPVPSpecialSetStatusType(int status_type)
        {
            ((PVPSpecialStatusMode)pvpMgr.pvpMode).SetStatusType(status_type);
        }

        [PunRPC]
        void RpcPVPSetTeamScore(int team_type, int score)
        {
            pvpMgr.pvpMode.RpcPVPSetTeamScore(team_type, score);
        }

        [PunRPC]
        void RpcPVPShowMortarWarning(Vector3 pos, int delayTime)
        {
            pvpMgr.pvpMode.RpcPVPShowMortar(pos, delayTime);
        }
        #endregion

        /// <summary>
        /// Takes weapon names joined by '|'. For example "sword|bow" checks each name and clones,
        /// registers and collects only those not already unlocked. Names that fail to clone are
        /// skipped. If nothing new was unlocked, no animation is shown and nothing is saved.
        /// </summary>
        public void RpcUnlockWeapons(string weaponStr)
        {
            var r = new List<Equipment>();
            var weaponArr = weaponStr.Split('|');
            foreach (var weapon in weaponArr)
            {
                if (!equipMgr.IsUnLock(weapon))
                {
                    var eq = equipMgr.getEquipmentCloneAndInit(weapon);
                    if (eq != null)
                    {
                        r.Add(eq);
                        gameDataMgr.UnLockEntity(eq.itemName);
                    }
                }
            }

            if (r.Count > 0)
            {
                Debug.Log("Unlock " + weaponStr);

                var unlockAnimPrefab = Resources.Load<GameObject>("UnlockAnim");
                var animGO = GameObject.Instantiate(unlockAnimPrefab);
                // Places the animation 10 units in front of the UI camera along z, and moves every
                // renderer to the UI_Forward sorting layer and UI layer so the UI camera draws it
                // above the interface.
                Vector3 pos = UIMgr.Instance.uiCamera.transform.position;
                pos.z += 10;
                animGO.transform.position = pos;
                animGO.GetComponent<UnLockItemEvent>().Show(new List<Props>(), r);
                var renders = animGO.GetComponentsInChildren<Renderer>();
                foreach (var renderer in renders)
                {
                    renderer.sortingLayerName = "UI_Forward";
                    renderer.gameObject.layer = LayerMask.NameToLayer("UI");
                }
                var eqAnimator = animGO.GetComponent<Animator>();
                eqAnimator.Play("unlock");
                equipMgr.UnLockEquipAndSave(r);
            }
        }

        [PunRPC]
        public void RpcRemoveBananaSkin(string bananaskinName)
        {
            var trans = stageCtrl.cur_stage.temp_objs_layer;
            for (int i = 0; i < trans.childCount; i++)
            {
                if (trans.GetChild(i).name == bananaskinName)
                {
                    var bananaOne = trans.GetChild(i).GetComponentInChildren<BananaOnGround>();
                    if (null != bananaOne)
                    {
                        bananaOne.DestroyBananaSkin();
                    }
                }
            }
        }


        [PunRPC]
        void RpcSyncPlayerPing(int player_id, int ping)
        {
            if (player_ping_list.ContainsKey(player_id))
            {
                player_ping_list[player_id] = ping;
            }
            else
            {
                player_ping_list.Add(player_id, ping);
            }
        }

        /// <summary>
        /// 调用目标的方法  字符串是函数名
        /// </summary>
        public void CallRpcByViewID(PhotonTargets targets,Delegate func, int viewID, params object[] parametes)
        {
            // Only the delegate's method name is sent. The receiver finds the method by name on a
            // component of the given view, so the delegate's target object itself plays no part.
            if (func.Method == null)
            {
                Debug.LogError("Method == null");
                return;
            }
            var funcName = func.Method.Name;
            Debug.LogWarning("Log: CallRpcForNetID   func : " + funcName);
            CallRpcByViewID_OnlyUseDirectlyForHotFix(targets, funcName, viewID, parametes);
        }

        /// <summary>
        /// 外部使用CallRpcByViewID  ， 如果特殊情况 使用此函数作为75代码
        /// </summary>
        /// <param name="targets"></param>
        /// <param name="funcName"></param>
        /// <param name="viewID"></param>
        /// <param name="parameters"></param>
        public void CallRpcByViewID_OnlyUseDirectlyForHotFix(PhotonTargets targets, string funcName,int viewID, params object[] parameters)
        {
            //参数安全性检查
            for (int i = 0; i < parameters.Length; i++)
            {
                if(parameters[i] == null)
                {
                    Debug.LogError("传递的参数为Null");
                    return;
                }
                var type = parameters[i].GetType();
                if(type != typeof(int) && type != typeof(float) && type != typeof(string) && type != typeof(bool) && type != typeof(Vector2) && type != typeof(Vector3))
                {
                    Debug.LogError("不支持这个类型的参数: " + type + "   " + parameters[i]);
                    return;
                }
            }

            //传递的参数
            object[] trans = new object[parameters.Length + 2];
            // The packed layout is [args..., funcName, viewID]. For example, args (42) with
            // "CreateRecorderOnClient" and view 5 become [42, "CreateRecorderOnClient", 5], which
            // RpcCallFunc unpacks from the end.
            trans[parameters.Length] = funcName;
            trans[parameters.Length + 1] = viewID;
            for (int i = 0; i < parameters.Length; i++)
            {
                trans[i] = parameters[i];
            }
            photonView.RPC("RpcCallFunc", targets, trans);
        }

        [PunRPC]
        void RpcCallFunc(params object[] parameters)
        {
            string funcName = (string)parameters[parameters.Length - 2];
            int viewID = (int)parameters[parameters.Length - 1];
            object[] trans = new object[parameters.Length - 2];
            for (int i = 0; i < trans.Length; i++)
            {
                trans[i] = parameters[i];
            }

            PhotonView photonView = PhotonView.Find(viewID);
            if (photonView == null)
            {
                Debug.LogError("Can not find PhotonView which id = " + viewID);
                return;
            }

            try
            {
                UnityEngine.MonoBehaviour[] components = photonView.GetComponents<UnityEngine.MonoBehaviour>();
                for (int i = 0; i < components.Length; i++)
                {
                    if (components[i] == null)
                    {
                        continue;
                    }

                    Type type = components[i].GetType();
                    // GetMethod by name throws AmbiguousMatchException when overloads share the
                    // name. That exception is caught below and the call counts as failed.
                    MethodInfo method = type.GetMethod(funcName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);


                    if (method == null)
                    {
                        continue;
                    }
                    int len = trans.Length;
                    ParameterInfo[] infos = method.GetParameters();
                    if(infos.Length != len)
                    {
                        continue;
                    }
                    bool patchCheck = true;
                    for (int j = 0; j < infos.Length; j++)
                    {
                        // Exact type equality is required, so a parameter declared as object, long
                        // or double does not match an int or float argument.
                        if (infos[j].ParameterType != trans[j].GetType())
                        {
                            patchCheck = false;
                            break;
                        }
                    }
                    if (!patchCheck)
                    {
                        continue;
                    }
                    Debug.LogWarning("Log: Receive RpcCallFunc " + funcName);
                    method.Invoke(components[i], trans);
                    return;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
            // Reached when no component matched or an exception was caught. A successful invoke
            // returns before this line.
            Debug.LogError("RpcCallFunc  Failed : " + funcName);
        }
        /// <summary>
        /// 这个RPC函数 永远别用  是热更使用的
        /// </summary>
        protected void Hotfix_Rpc_1(string param)
        {

        }
        /// <summary>
        /// 这个RPC函数 永远别用  是热更使用的
        /// </summary>
        protected void Hotfix_Rpc_2 (string param)
        {

        }
        /// <summary>
        /// 这个RPC函数 永远别用  是热更使用的
        /// </summary>
        protected void Hotfix_Rpc_3 (string param)
        {

        }
        /// <summary>
        /// 这个RPC函数 永远别用  是热更使用的
        /// </summary>
        protected void Hotfix_Rpc_4(string param)
        {

        }
        /// <summary>
        /// 这个RPC函数 永远别用  是热更使用的
        /// </summary>
        protected void Hotfix_Rpc_5 (string param)
        {

        }
        #endregion

        /// <summary>
        /// Broadcasts this client's current ping to all, itself included. Offline mode sends
        /// nothing.
        /// </summary>
        public void SyncPlayerPing()
        {
            if (PhotonNetwork.offlineMode)
                return;
            photonView.RPC("RpcSyncPlayerPing", PhotonTargets.All, PhotonNetwork.player.ID, PhotonNetwork.GetPing());
        }

        /// <summary>
        /// Returns 4000 for players that have not reported yet.
        /// </summary>
        public int GetPlayerPing(int player_id)
        {
            int ping = 4000;
            if (player_ping_list.ContainsKey(player_id))
            {
                ping = player_ping_list[player_id];
            }
            return ping;
        }

        /// <summary>
        /// Writing on the master also pushes the value to the other clients. Receivers write the
        /// field directly, so they do not send it on again.
        /// </summary>
        private int StartUpTime
        {
            get { return m_startUpTime; }
            set
            {
                m_startUpTime = value;
                if (PhotonNetwork.isMasterClient)
                {
                    photonView.RPC("Rpc_SetStartUpTime", PhotonTargets.Others, value);
                }
            }
        }

        [PunRPC]
        void Rpc_SetStartUpTime(int time)
        {
            m_startUpTime = time;
            Debug.LogWarning("Rpc_SetStartUpTime : " + time);
        }

        /// <summary>
        /// Adds the hash of the label to StartUpTime, so the same label gives the same seed on
        /// every client once StartUpTime is shared. A sum of exactly zero becomes -1, so this
        /// overload never returns 0.
        /// </summary>
        public int GetSyncSeed(string unique)
        {
            int r = (StartUpTime + Animator.StringToHash(unique));
            if (r == 0)
                return -1;
            return r;
        }

        /// <summary>
        /// Unlike the string overload, this one has no zero guard.
        /// </summary>
        public int GetSyncSeed(int unique)
        {
            int r = (StartUpTime + unique);
            return r;
        }

        /// <summary>
        /// Only the master adopts the given seed as the start-up time, and the setter propagates it
        /// to the others.
        /// </summary>
        public void SetSyncOnLoadProfile(int seed)
        {
            if (PhotonNetwork.isMasterClient)
            {
                StartUpTime = seed;
            }
        }


        /// <summary>
        /// Order matters: Instance is set first so children can reach it, then current children are
        /// wired and the hero list is created before the async loads start. Camera.main must exist
        /// here or reading its component throws.
        /// </summary>
        private void Awake()
        {
            DDSystem.Instance = this;
            InitChildObj();
            camCtrl = Camera.main.GetComponent<CameraCtrl>();
            heros = new List<Hero>();
            SyncLoadChild();
            PunGameLobbyCtrl.OthersDisconnectedFromPhoton += OnPhotonPlayerDisconnectedCallBack;
        }

        /// <summary>
        /// Each reference is assigned only when its child path exists, so re-running this after
        /// every prefab load keeps earlier references and picks up new ones. Several components
        /// share the "SingleSystem" child, and some live one level deeper under it.
        /// </summary>
        private void InitChildObj()
        {
            if (null != base.transform.Find( "SingleSystem"))
            {
                inputCtrl = base.transform.Find("SingleSystem").GetComponent<InputController>();
            }
            if (null != base.transform.Find("SingleSystem"))
            {
                menuInputCtrl = base.transform.Find("SingleSystem").GetComponent<MenuInputCtrl>();
            }
            if (null != base.transform.Find("SingleSystem"))
            {
                sortingCtrl = base.transform.Find("SingleSystem").GetComponent<SortingOrderCtrl>();
            }
            if (null != base.transform.Find("SingleSystem"))
            {
                animatorCtrlSys = base.transform.Find("SingleSystem").GetComponent<AnimatorCtrlSystem>();
            }
            if (null != base.transform.Find("SingleSystem"))
            {
                beAttackedColorSys = base.transform.Find("SingleSystem").GetComponent<BeAttackedColorSystem>();
            }
            if (null != base.transform.Find("SingleSystem"))
            {
                stageCtrl = base.transform.Find("SingleSystem").GetComponent<GameStageCtrl>();
            }
            if (null != base.transform.Find("SingleSystem"))
            {
                joystickCtrl = base.transform.Find("SingleSystem").GetComponent<JoystickCtrl>();
            }
            if (null != base.transform.Find("SingleSystem"))
            {
                manualDataMgr = base.transform.Find("SingleSystem").GetComponent<ManualDataMgr>();
            }
            if (null != base.transform.Find("SingleSystem/DebuffMgr"))
            {
                debuffMgr = base.transform.Find("SingleSystem/DebuffMgr").GetComponent<DebuffMgr>();
            }
            if (null != base.transform.Find("SingleSystem/FragmentMgr"))
            {
                fragmentMgr = base.transform.Find("SingleSystem/FragmentMgr").GetComponent<FragmentMgr>();
            }
            if (null != base.transform.Find("EquipmentMgr"))
            {
                equipMgr = base.transform.Find("EquipmentMgr").GetComponent<EquipmentMgr>();
            }
            if (null != base.transform.Find("AttributesMgr"))
            {
                attrsMgr = base.transform.Find("AttributesMgr").GetComponent<AttributesMgr>();
            }
            if (null != base.transform.Find("ActionMgr"))
            {
                actionMgr = base.transform.Find("ActionMgr").GetComponent<ActionMgr>();
            }
            if (null != base.transform.Find("HumanAppearanceDataMgr"))
            {
                humanAppearanceMgr = base.transform.Find("HumanAppearanceDataMgr").GetComponent<HumanAppearanceDataMgr>();
            }
            if (null != base.transform.Find("EffectsMgr"))
            {
                effectsMgr = base.transform.Find("EffectsMgr").GetComponent<EffectsMgr>();
            }
            if (null != base.transform.Find("PotionMgr"))
            {
                potionMgr = base.transform.Find("PotionMgr").GetComponent<PotionMgr>();
            }
            if (null != base.transform.Find("CoinMgr"))
            {
                coinMgr = base.transform.Find("CoinMgr").GetComponent<CoinMgr>();
            }
            if (null != base.transform.Find("KeyMgr"))
            {
                keyMgr = base.transform.Find("KeyMgr").GetComponent<KeyMgr>();
            }
            if (null != base.transform.Find( "PropsMgr"))
            {
                propsMgr = base.transform.Find("PropsMgr").GetComponent<PropsMgr>();
            }
            if (null != base.transform.Find( "SuppliesMgr"))
            {
                supplyMgr = base.transform.Find("SuppliesMgr").GetComponent<SuppliesMgr>();
            }
            if (null != base.transform.Find( "SoulMgr"))
            {
                soulMgr = base.transform.Find("SoulMgr").GetComponent<SoulMgr>();
            }
            if (null != base.transform.Find("AudioMgr"))
            {
                audioMgr = base.transform.Find("AudioMgr").GetComponent<AudioMgr>();
            }
            if (null != base.transform.Find("BagMgr"))
            {
                bagMgr = base.transform.Find("BagMgr").GetComponent<BagMgr>();
            }
            if (null != base.transform.Find("ItemDropSys"))
            {
                itemDropSys = base.transform.Find("ItemDropSys").GetComponent<ItemDropSys>();
            }
            if (null != base.transform.Find("SingleSystem/PrefabsInNetwork"))
            {
                prefabsInNet = base.transform.Find("SingleSystem/PrefabsInNetwork").GetComponent<PrefabsInNetwork>();
            }
            if (null != base.transform.Find("SingleSystem/PrefabsNotInNetwork"))
            {
                prefabsNotInNet = base.transform.Find("SingleSystem/PrefabsNotInNetwork").GetComponent<PrefabsNotInNetwork>();
            }
            if (null != base.transform.Find("SingleSystem"))
            {
                inputMapping = base.transform.Find("SingleSystem").GetComponent<InputMapping>();
            }
            if (null != base.transform.Find("GameDataMgr"))
            {
                gameDataMgr = base.transform.Find("GameDataMgr").GetComponent<GameDataMgr>();
            }
            if (null != base.transform.Find("GameDataMgr/ProfileMgr"))
            {
                profileMgr = base.transform.Find("GameDataMgr/ProfileMgr").GetComponent<ProfileMgr>();
            }
            if (null != base.transform.Find("AchievementMgr"))
            {
                achievementMgr = base.transform.Find("AchievementMgr").GetComponent<AchievementMgr>();
            }
            if (null != base.transform.Find("DamageValueMgr"))
            {
                damageValueMgr = base.transform.Find("DamageValueMgr").GetComponent<DamageValueMgr>();
            }
            if (null != base.transform.Find("SceneItemMgr"))
            {
                sceneItemMgr = base.transform.Find("SceneItemMgr").GetComponent<SceneItemMgr>();
            }
            if (null != base.transform.Find("PVPMgr"))
            {
                pvpMgr = base.transform.Find("PVPMgr").GetComponent<PVPMgr>();
            }
        }
        public void SyncLoadChild()
        {
            StartCoroutine(SyncLoadChildTimer());
        }

        /// <summary>
        /// Waits three frames, then loads the eight prefabs strictly in sequence with two frames
        /// between each. The final one, "SingleSystem", carries many references, so those stay null
        /// until the very end.
        /// </summary>
        private IEnumerator SyncLoadChildTimer()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(LoadDataSync("EquipmentMgr"));
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(LoadDataSync("EffectsMgr"));
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(LoadDataSync("PropsMgr"));
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(LoadDataSync("PotionMgr"));
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(LoadDataSync("AudioMgr"));
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(LoadDataSync("ActionMgr"));
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(LoadDataSync("DailyTaskMgr"));
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(LoadDataSync("SingleSystem"));
        }
        /// <summary>
        /// Instantiates the loaded prefab under this object with zeroed position and unit scale. It
        /// renames the instance to the resource name, dropping Unity's "(Clone)" suffix, so the
        /// transform.Find paths in InitChildObj match, then re-wires and bumps the load counter.
        /// </summary>
        IEnumerator LoadDataSync(string obj_name)
        {
            ResourceRequest sync = UnityEngine.Resources.LoadAsync(obj_name);
            yield return sync.asset;
            GameObject obj = (GameObject)GameObject.Instantiate(sync.asset);
            obj.transform.parent = this.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.transform.name = obj_name;
            InitChildObj();
            syncLoadEnd_count++;
            yield break;
        }


        /// <summary>
        /// Master only. It sets StartUpTime from the current clock, which also sends it to the
        /// others, and copies it into profileMgr.SyncSeed so profile logic shares the value.
        /// </summary>
        public void InitSetupTime()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            DateTime Jan1st1970 = new System.DateTime(1970, 1, 1);
            TimeSpan ts = System.DateTime.Now - Jan1st1970;
            StartUpTime = (int)ts.Milliseconds;
            profileMgr.SyncSeed = StartUpTime;
            Debug.LogWarning("---------------$$$$$$%%%%%%-------------   system  startup Time :    " + StartUpTime);
        }

        /// <summary>
        /// Returns 4000 when there is no master. Each call adds the master's latest reading. Once
        /// five are queued, the oldest is dropped and the remaining four are averaged; for example
        /// 100,120,110,130,140 leaves 120,110,130,140, giving 125. With fewer readings it returns
        /// the newest one alone.
        /// </summary>
        public int GetServerPing()
        {
            if (PhotonNetwork.masterClient == null)
            {
                return 4000;
            }
            if (ping_list == null)
            {
                ping_list = new Queue<int>();
            }
            int ping = GetPlayerPing(PhotonNetwork.masterClient.ID);
            ping_list.Enqueue(ping);
            if (ping_list.Count >= 5)
            {
                ping_list.Dequeue();
                int total = 0;
                foreach (var p in ping_list)
                {
                    total += p;
                }
                int pavg = total / ping_list.Count;
                return pavg;
            }
            else
            {
                return ping;
            }
        }

        public void setupLocalHeroForNetwork(Hero hero)
        {

        }

        public bool IsPlayingGame { get; protected set; }

        /// <summary>
        /// Marks gameplay as running for StartStage, LoadProfile, ReconnectScene, StartPVPMode and
        /// Tutor, and as not running for every other scene.
        /// </summary>
        public void CheckIsPlayingGame(SceneChange.LoadScene loadScene)
        {
            switch (loadScene)
            {
                case SceneChange.LoadScene.StartStage:
                case SceneChange.LoadScene.LoadProfile:
                case SceneChange.LoadScene.ReconnectScene:
                case SceneChange.LoadScene.StartPVPMode:
                case SceneChange.LoadScene.Tutor:
                    IsPlayingGame = true;
                    break;
                default:
                    IsPlayingGame = false;
                    break;
            }
        }

        /// <summary>
        /// Adds the hero once. Online, it sets the head tip to that player's position in the player
        /// list, matched through the GameRecordData in each player's TagObject. An unmatched id
        /// gets the player list length as its index.
        /// </summary>
        public void addHero(Hero hero)
        {
            if (!heros.Contains(hero))
                heros.Add(hero);

            if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
            {
                int index = 0;
                string unique_id = hero.UserUniqueID;
                foreach (var player in PhotonNetwork.playerList)
                {
                    GameRecordData game_record = (GameRecordData)player.TagObject;
                    if (game_record.user_unique_id == unique_id)
                    {
                        break;
                    }
                    index++;
                }
                hero.SetHeadTips(index);
            }

            // Runs only when the list holds exactly player_num heroes, so the reordering below
            // happens on the arrival of the last hero.
            if (GameSettingMgr.singleton.player_num == heros.Count)
            {
                if (GameSettingMgr.singleton.gameType == GameType.SingleMode)
                {
                    heros[0].SetHeadTips(0);
                }
                else if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
                {
                    // A selection sort by NetId, ascending. Each pass gives head tip i to the
                    // smallest remaining NetId and swaps it into slot i. For example NetIds 7,3,5
                    // get tips 0,1,2 on 3,5,7, and the list ends as 3,5,7.
                    int hear_count = heros.Count;
                    int new_index = 0;
                    for (int i = 0; i < hear_count; i++)
                    {
                        new_index = i;
                        int net_id_1 = heros[i].NetId;
                        for (int j = i + 1; j < hear_count; j++)
                        {
                            int net_id_2 = heros[j].NetId;
                            if (net_id_1 > net_id_2)
                            {
                                new_index = j;
                                net_id_1 = net_id_2;
                            }
                        }                        
                        heros[new_index].SetHeadTips(i);                        
                        Hero tmp_hero = heros[i];
                        heros[i] = heros[new_index];
                        heros[new_index] = tmp_hero;
                    }
                }
                else if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
                {
                    // Swaps each hero toward the index of its owner in the player list, capping
                    // the index at the last hero slot. Swaps change which hero sits at later
                    // positions, so the list is visited once in slot order.
                    int heros_count = heros.Count;
                    for (int h_index = 0; h_index < heros_count; h_index++)
                    {
                        int p_index = 0;
                        string unique_id = heros[h_index].UserUniqueID;
                        foreach (var player in PhotonNetwork.playerList)
                        {
                            GameRecordData game_record = (GameRecordData)player.TagObject;
                            if (game_record.user_unique_id == unique_id)
                            {
                                break;
                            }
                            p_index++;
                        }
                        Hero tmp_hero = heros[h_index];
                        if (p_index >= heros_count)
                        {
                            p_index = heros_count-1;
                        }
                        heros[h_index] = heros[p_index];
                        heros[p_index] = tmp_hero;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for an empty list as well as when no hero is alive.
        /// </summary>
        public bool isHerosDie()
        {
            foreach (Hero hero in heros)
            {
                if (hero.IsAlive)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true for an empty list.
        /// </summary>
        public bool IsAllHeroHadWeapon()
        {
            foreach (Hero hero in heros)
            {
                if (hero.Weapon == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes the minimum x and minimum y separately over locally owned heroes, so they may come
        /// from different heroes. For example (2,5) and (4,1) give (2,1). With no owned hero it
        /// returns the int.MaxValue sentinel in both.
        /// </summary>
        public Vector3 GetLeftHeroPos()
        {
            Vector3 ret_pos = new Vector3(int.MaxValue, int.MaxValue);
            foreach (Hero hero in heros)
            {
                if (hero.IsOwner == true)
                {
                    Vector3 hero_pos = hero.transform.localPosition;
                    if (hero_pos.x < ret_pos.x)
                    {
                        ret_pos.x = hero_pos.x;
                    }
                    if (hero_pos.y < ret_pos.y)
                    {
                        ret_pos.y = hero_pos.y;
                    }
                }
            }
            return ret_pos;
        }

        /// <summary>
        /// The mirror of GetLeftHeroPos: per-axis maxima over owned heroes, with int.MinValue as
        /// the sentinel when none are owned.
        /// </summary>
        public Vector3 GetRightHeroPos()
        {
            Vector3 ret_pos = new Vector3(int.MinValue, int.MinValue);
            foreach (Hero hero in heros)
            {
                if (hero.IsOwner == true)
                {
                    Vector3 hero_pos = hero.transform.localPosition;
                    if (hero_pos.x > ret_pos.x)
                    {
                        ret_pos.x = hero_pos.x;
                    }
                    if (hero_pos.y > ret_pos.y)
                    {
                        ret_pos.y = hero_pos.y;
                    }
                }
            }
            return ret_pos;
        }

        private void SetGameDifficulty()
        {
            gameDifficulty = GameSettingMgr.singleton.player_num;
        }

        /// <summary>
        /// Once true it stays true without rescanning, until ResetData clears the flag.
        /// </summary>
        public bool IsHadLocalHero()
        {
            if (!isHadLocalHero)
            {
                foreach (Hero hero in heros)
                {
                    if (hero.IsOwner)
                    {
                        isHadLocalHero = true;
                    }
                }
            }
            return isHadLocalHero;
        }
        /// <summary>
        /// Returns the first hero whose owner is the local Photon player, or null.
        /// </summary>
        public Hero GetLocalPlayer()
        {
            foreach (Hero hero in heros)
            {
                if (hero != null && hero.OwnerPlayer != null && hero.OwnerPlayer.IsLocal)
                {
                    return hero;
                }
            }
            return null;
        }

        public int GetAliveHerosCount()
        {
            int cnt = 0;
            for (int i = 0;i < heros.Count; i++)
            {
                if (heros[i] == null)
                    continue;

                if (heros[i].IsAlive)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>
        /// Compares the list size to player_num, so duplicates or stale entries would also count.
        /// </summary>
        public bool IsBornAllHero()
        {
            return heros.Count == GameSettingMgr.singleton.player_num;
        }

        /// <summary>
        /// Unsubscribes both lobby events so a later attempt starts clean, then retries the whole
        /// join-or-create check.
        /// </summary>
        void OnCreateLobbyFailed()
        {
            NetworkGameLobbyCtrl.OnLobbyCreatedFailed -= OnCreateLobbyFailed;
            NetworkGameLobbyCtrl.OnCreatedLobby -= OnCreateLobby;
            StartCoroutine(CheckIsJoinLobby());
        }

        /// <summary>
        /// Publishes the created lobby's id through PunGameLobbyCtrl so non-master clients can
        /// fetch it in CheckIsJoinLobby.
        /// </summary>
        void OnCreateLobby()
        {
            PunGameLobbyCtrl.SetLobbyId(NetworkMgr.gameLobbyCtrl.LobbyIdString);
            NetworkGameLobbyCtrl.OnLobbyCreatedFailed -= OnCreateLobbyFailed;
            NetworkGameLobbyCtrl.OnCreatedLobby -= OnCreateLobby;
        }

        /// <summary>
        /// Waits a frame, and stops if already in a lobby. The master creates a lobby and listens
        /// for the result. Other clients retry joining with the published id every 0.1 seconds
        /// until a join succeeds or they are already inside.
        /// </summary>
        private IEnumerator CheckIsJoinLobby()
        {
            yield return new WaitForEndOfFrame();
            if (NetworkMgr.gameLobbyCtrl.IsInLobby == true)
            {
                yield break;
            }
            if (PhotonNetwork.isMasterClient)
            {
                NetworkGameLobbyCtrl.OnLobbyCreatedFailed += OnCreateLobbyFailed;
                NetworkGameLobbyCtrl.OnCreatedLobby += OnCreateLobby;
                NetworkMgr.gameLobbyCtrl.CreateLobby();
            }
            else
            {
                while (true)
                {
                    if (NetworkMgr.gameLobbyCtrl.IsInLobby == true)
                    {
                        break;
                    }
                    string lobby_id = PunGameLobbyCtrl.GetLobbyId();
                    if (NetworkMgr.gameLobbyCtrl.JoinLobby(lobby_id))
                    {
                        break;
                    }
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        /// <summary>
        /// Network-destroys only active views this client owns. Each is detached from its parent
        /// first, so destroying it does not touch this hierarchy.
        /// </summary>
        public void DestroyBoltChildObj()
        {
            for (int i = 0; i < base.transform.childCount; i++)
            {
                var pvs = base.transform.GetChild(i).GetComponentsInChildren<PhotonView>();
                for (int j = 0; j < pvs.Length; j++)
                {
                    if (pvs[j] == null)
                    {
                        continue;
                    }
                    if (pvs[j].isActived == true && pvs[j].isMine == true)
                    {
                        pvs[j].transform.parent = null;
                        PhotonNetwork.Destroy(pvs[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Renames this object before the delayed teardown, so lookups by its usual name no longer
        /// hit the object being removed.
        /// </summary>
        public void DestroySelfAndChildObj()
        {
            transform.name = "system_wait2delete";
            StartCoroutine(DestroySelfAndChildObjProcess());
        }

        /// <summary>
        /// Without a photon view it simply destroys itself after a frame. Otherwise teardown runs
        /// in stages: unregister and disable active child views, unregister its own view, wait,
        /// detach and destroy the children, wait again, then destroy itself.
        /// </summary>
        IEnumerator DestroySelfAndChildObjProcess()
        {
            if (photonView == null)
            {
                yield return new WaitForEndOfFrame();
                Destroy(gameObject);
            }
            else
            {
                {
                    var pvs = transform.GetComponentsInChildren<PhotonView>(true);
                    for (int i = pvs.Length - 1; i >= 0; i--)
                    {
                        PhotonView pv = pvs[i];
                        if (pv != null && pv.transform != null && pv.transform != transform)
                        {
                            if (pv.isActived)
                            {
                                var entity = pv.GetComponent<Entity>();
                                if (entity != null)
                                {
                                    // Entities whose views are being detached get a position
                                    // re-sync timer of 30 before their view is unregistered.
                                    entity.ResetSyncPosTimer = 30;
                                }

                                PhotonNetwork.networkingPeer.UnRegisterPhotonView(pv);
                                pv.enabled = false;
                            }
                        }
                    }
                }

                PhotonNetwork.networkingPeer.UnRegisterPhotonView(photonView);

                yield return new WaitForSeconds(0.3f);
                {
                    var pvs = transform.GetComponentsInChildren<PhotonView>(true);
                    for (int i = pvs.Length - 1; i >= 0; i--)
                    {
                        PhotonView pv = pvs[i];
                        if (pv != null && pv.transform != null && pv.transform != transform)
                        {
                            // Children are detached before destruction. Active views lose their
                            // whole GameObject, while inactive ones lose only the PhotonView
                            // component, so the objects themselves stay.
                            pv.transform.parent = null;
                            if (pv.isActived == true)
                            {
                                pv.transform.parent = null;
                                GameObject.Destroy(pv.gameObject);
                            }
                            else
                            {
                                GameObject.Destroy(pv);
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(0.3f);

                // The final destroy runs only if the view component still exists after the waits.
                if (photonView != null)
                {
                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// Clears per-run state in order: potion identification, statistics, the IME state, heroes,
        /// the bag, props and equipment. It then sets a new start-up time on the master and resets
        /// the difficulty, the stages, the game UI and the random seeds. Every hero is detached,
        /// but only owned heroes are network-destroyed before the list is cleared.
        /// </summary>
        private void ResetData()
        {
            Debug.LogWarning("ResetData");
            potionMgr.UnIdentifyAllPotion();

            StatisticsData.Instance.ClearData();

            Input.imeCompositionMode = IMECompositionMode.Off;
            // An IME failure is only logged, so the rest of the reset still runs.
            try
            {
                Win32Help.SetImeEnable(false);
            }
            catch (Exception ex)
            {
                Debug.LogError("Set IME Error , " + ex);
            }

            for (int i = 0; i < heros.Count; i++)
            {
                Hero hero = heros[i];
                hero.transform.parent = null;
                if (hero.IsOwner)
                {
                    PhotonNetwork.Destroy(hero.gameObject);                    
                }
            }
            heros.Clear();
            isHadLocalHero = false;
            bagMgr.ClearBagList();
            propsMgr.ResetAllData();
            equipMgr.ResetAllData();
            InitSetupTime();
            SetGameDifficulty();
            if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
                stageCtrl.setupGameScenesHolder();
            }
            stageCtrl.RestartGame();
            if (UIMgr.Instance != null && UIMgr.Instance.gameUI != null)
            {
                UIMgr.Instance.gameUI.RestartGame();
            }
            // Single player and networked modes use different seed-reset calls on GameSettingMgr.
            if (GameSettingMgr.singleton.gameType == GameType.SingleMode)
            {
                GameSettingMgr.singleton.ResetSeed();
            }else
            {
                GameSettingMgr.singleton.ReStartResetSeed();
            }
        }

        /// <summary>
        /// Saves before resetting, so the run's progress is written before it is cleared. Online,
        /// it then rejoins or recreates the lobby.
        /// </summary>
        public void RestartGame()
        {
            Debug.LogWarning("RestartGame");
            DailyTaskMgr.Instance.StopDailyTask();
            SaveData();
            ResetData();
            if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
            {
                StartCoroutine(CheckIsJoinLobby());
            }           

            // New anti-cheat crypto keys come from whole seconds since 1970. The bool key keeps
            // only the low byte; for example a seed of 1000 gives 232.
            System.DateTime Jan1st1970 = new System.DateTime(1970, 1, 1);
            TimeSpan ts = DateTime.Now - Jan1st1970;
            int seed = (int)ts.TotalSeconds;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredInt.SetNewCryptoKey(seed);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat.SetNewCryptoKey(seed);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredBool.SetNewCryptoKey((byte)seed);
        }

        /// <summary>
        /// Saves and resets first, then ends PVE through gameDataMgr or PVP through pvpMgr, and
        /// finally stops daily tasks and cheat checks.
        /// </summary>
        public void EndGame()
        {
            SaveData();
            ResetData();
            Debug.LogWarning("EndGame " + GameSettingMgr.singleton.gameMode);
            if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
                gameDataMgr.EndGame();
            }
            else
            {
                pvpMgr.EndGame();
            }
            DailyTaskMgr.Instance.StopDailyTask();
            CheatChecker.Instance.StopCheatCheck();
        }

        /// <summary>
        /// The profile and game data are saved only in PVE. Manual data, achievement upload and the
        /// general persistence store are saved in every mode.
        /// </summary>
        public void SaveData()
        {
            if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
                profileMgr.SaveProfile(true);
                if (gameDataMgr != null)
                {
                    gameDataMgr.SaveData();
                }
            }

            if (manualDataMgr != null)
            {
                manualDataMgr.SaveData();
            }

            achievementMgr.UploadAchievementData();
            GameDataPersistance.SaveData();
        }

        /// <summary>
        /// Runs after Awake. The master sets the shared start-up time; every client sets the
        /// difficulty and creates the ping containers. Ping RPCs that arrive before Start would
        /// find player_ping_list not yet created.
        /// </summary>
        private void Start()
        {
            if (PhotonNetwork.isMasterClient)
            {
                InitSetupTime();
            }
            SetGameDifficulty();
            if (ping_list == null)
            {
                ping_list = new Queue<int>();
            }
            player_ping_list = new Dictionary<int, int>();
        }

        /// <summary>
        /// Stops joystick vibration and voice recording if present, then saves.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (joystickCtrl != null)
            {
                joystickCtrl.StopShakeJoystick();
            }
            if (VoiceChatMgr.Instance)
            {
                VoiceChatMgr.Instance.StopVoiceRecord();
            }
            SaveData();
        }

        /// <summary>
        /// Replaces the list with every active Hero in the scene, in whatever order Unity returns
        /// them. The ordering from addHero is not reapplied.
        /// </summary>
        public void RefreshHeroList()
        {
            if (heros == null)
            {
                heros = new List<Hero>();
            }
            var cur_heros = GameObject.FindObjectsOfType<Hero>();
            if (cur_heros == null)
            {
                return;
            }
            heros = new List<Hero>(cur_heros);
        }

        /// <summary>
        /// Setting the value makes every Entity, including inactive ones, under the current stage
        /// and under this object recompute its minimum position.
        /// </summary>
        public int PositionMinXValue
        {
            get { return m_PositionMinXValue; }
            set {
                m_PositionMinXValue = value;
                if (stageCtrl.cur_stage != null)
                {
                    Entity[] entitys = stageCtrl.cur_stage.GetComponentsInChildren<Entity>(true);
                    foreach (var item in entitys)
                    {
                        if (item != null)
                        {
                            item.ResetPostionMin();
                        }
                    }
                }
                Entity[] entitys_1 = GetComponentsInChildren<Entity>(true);
                foreach (var item in entitys_1)
                {
                    if (item != null)
                    {
                        item.ResetPostionMin();
                    }
                }
            }
        }

        /// <summary>
        /// Setting the value makes every active Entity in the scene recompute its maximum;
        /// FindObjectsOfType skips inactive objects.
        /// </summary>
        public int PositionMaxXValue
        {
            get { return m_PositionMaxXValue; }
            set {
                m_PositionMaxXValue = value;
                Entity[] entitys = GameObject.FindObjectsOfType<Entity>();
                foreach (var item in entitys)
                {
                    item.ResetPostionMax();
                }
            }
        }

        /// <summary>
        /// Asks the master, through the name-based RPC on this object's view, to start the recorder
        /// setup for all clients.
        /// </summary>
        private void OnJoinedRoomThenTellMaster()
        {
            Debug.Log("OnJoinedRoomThenTellMaster");
            CallRpcByViewID(PhotonTargets.MasterClient, new FuncRpcVoid(MasterInformClientsToCreateRecorder), photonView.viewID);
        }

        /// <summary>
        /// Picks one random signal from 0 to 9999999 on the master and sends it to every client, so
        /// all recorders created in this round share that signal.
        /// </summary>
        public void MasterInformClientsToCreateRecorder()
        {
            Debug.Log("MasterInformClientsToCreateRecorder");
            int signal = UnityEngine.Random.Range(0, 10000000);
            CallRpcByViewID(PhotonTargets.All, new FuncRpcInt(CreateRecorderOnClient), photonView.viewID, signal);
        }

        /// <summary>
        /// Destroys local recorders from other rounds, keeping those with this signal or with
        /// signal -1. It then network-instantiates a recorder carrying the signal as instantiation
        /// data.
        /// </summary>
        private void CreateRecorderOnClient(int signal)
        {
            Debug.Log("CreateRecorderOnClient   " + signal);
            Transform recorder_root = transform.Find("MyPhotonNetRecorder");
            if (recorder_root != null)
            {
                var recorders = recorder_root.GetComponentsInChildren<MyPhotonNetRecorder>();
                for (int i = recorders.Length - 1; i >= 0; i--)
                {
                    if (recorders[i].signal != signal && recorders[i].signal != -1)
                    {
                        Destroy(recorders[i].gameObject);
                    }
                }
            }
            PhotonNetwork.Instantiate("MyPhotonNetRecorder", Vector3.zero, Quaternion.identity, 0, new object[] { signal });
        }

        /// <summary>
        /// Detaches the old recorder root before destroying it, because Destroy completes only at
        /// the end of the frame and transform.Find would otherwise still return it. A fresh empty
        /// root is created in its place.
        /// </summary>
        private void OnLeftRoomThenCleanRecorder()
        {
            Debug.Log("OnLeftRoomThenCleanRecorder");
            Transform recorder_root = transform.Find("MyPhotonNetRecorder");
            if (recorder_root != null)
            {
                recorder_root.parent = null;
                Destroy(recorder_root.gameObject);
            }
            GameObject new_root = new GameObject("MyPhotonNetRecorder");
            new_root.transform.parent = transform;
        }

        /// <summary>
        /// Returns the first recorder under the root whose view belongs to the given owner, or
        /// null.
        /// </summary>
        public MyPhotonNetRecorder GetSpecificRecorder(int ownerID)
        {
            Transform recorder_root = transform.Find("MyPhotonNetRecorder");
            if (recorder_root != null)
            {
                foreach (var recorder in recorder_root.GetComponentsInChildren<MyPhotonNetRecorder>())
                {
                    if (recorder != null && recorder.photonView.ownerId == ownerID)
                    {
                        return recorder;
                    }
                }
            }
            return null;
        }

        public float HeroDamageFactor
        {
            get { return 1f; }
        }

        public void ResetHeroDamageFactor()
        {
            m_heroDamageFactor = 1f;
            Debug.LogWarning("ResetHeroDamageFactor ");
        }

        /// <summary>
        /// Raises the hero factor by 0.01 per call, capped at 1.1; from 1.0 the cap is reached
        /// after ten calls.
        /// </summary>
        public void ReduceHeroDamgeFactor()
        {
            m_heroDamageFactor += 0.01f;
            if (m_heroDamageFactor >= 1.1f)
            {
                m_heroDamageFactor = 1.1f;
            }
            Debug.LogWarning("ReduceHeroDamgeFactor " + m_heroDamageFactor);
        }

        public float MonsterDamageFactor
        {
            get { return 1f; }
        }

        public void ResetMonsterDamageFactor()
        {
            m_monsterDamageFactor = 1f;
            Debug.LogWarning("ResetMonsterDamageFactor ");
        }

        /// <summary>
        /// Lowers the monster factor by 0.01 per call, floored at 0.9; from 1.0 the floor is
        /// reached after ten calls.
        /// </summary>
        public void ReduceMonsterDamgeFactor()
        {
            m_monsterDamageFactor -= 0.01f;
            if (m_monsterDamageFactor <= 0.9f)
            {
                m_monsterDamageFactor = 0.9f;
            }
            Debug.LogWarning("ReduceMonsterDamgeFactor " + m_monsterDamageFactor);
        }

        /// <summary>
        /// Sends the flag to every client through name dispatch on this object's view.
        /// </summary>
        public void CheckDLCContent(bool isCanPlayDLC)
        {
            CallRpcByViewID(PhotonTargets.All, new FuncRpcBool(RPC_CheckDLCContent), photonView.viewID, isCanPlayDLC);
        }

        /// <summary>
        /// Each client enables DLC content if either its own unlock state or the received flag is
        /// true.
        /// </summary>
        protected void RPC_CheckDLCContent(bool isCanPlayDLC)
        {
            bool dlc_switch = ContentUnlockCtrl.Instance.isCanPlayDLC || isCanPlayDLC;
            NetworkMgr.punGameLobbyCtrl.SetDLCSwitch(dlc_switch);
        }

        public void CheckDLCContent_Test()
        {
            CallRpcByViewID(PhotonTargets.All, new FuncRpcVoid(RPC_CheckDLCContent_Test), photonView.viewID);
        }

        /// <summary>
        /// Each client that receives this broadcasts its own unlock state in turn, so every
        /// client's flag is sent to all.
        /// </summary>
        protected void RPC_CheckDLCContent_Test()
        {
            CheckDLCContent(ContentUnlockCtrl.Instance.isCanPlayDLC);
        }
    }

}
