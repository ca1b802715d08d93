using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solvenex
{
    /// <summary>
    /// The stage sequence of a run, on system/SingleSystem (ddSystem.stageCtrl).
    /// The master client confirms, for the current stage, the scene behind its exits (and a side
    /// room behind one of them); every client then changes stage the same way:
    /// StageWayActive (a way is taken) → the camera pans out and calls beginStageChange → the
    /// master, once every client is ready, sends RpcChangeScene → the scene loads, its
    /// GameSceneChange calls setCurrentStage and, once every client has loaded,
    /// SceneChangeCallBack, which confirms the next stage again.
    /// The old stage object is kept across the load (renamed "stage_toDelete", moved out of view)
    /// so that the heroes in it can be moved into the new one; a hall left for a side room is kept
    /// in the stage list until the party comes back to it.
    /// The scene names come from the scenes in the build, sorted into a GameScenesHolder by their
    /// names: the level ("Level1", "Level2", "LevelCave", "LevelIceCave", "Level3", "LevelRuin",
    /// "Level4", "level6"), "boss" or "room", and the side of the entry ("LEFT", "UP", "DOWN";
    /// LEFT when none is named).
    /// </summary>
    public class GameStageCtrl : MonoBehaviour
    {
        [NonSerialized]
        public GameStage cur_stage;

        [NonSerialized]
        public StageLevel level = StageLevel.level_1;

        [NonSerialized]
        public StageType type = StageType.Normal;

        /// <summary>
        /// Stages entered on this level (rooms count too); -1 outside the normal sequence.
        /// </summary>
        [NonSerialized]
        public int stageIndex;

        /// <summary>
        /// The exit of the current stage that leads to a side room, -1 when there is none.
        /// </summary>
        [NonSerialized]
        public int RoomIndex = -1;

        [NonSerialized]
        public bool isEveryClientsLoadSceneOver;

        [NonSerialized]
        public bool isClientDestroyAllStage;

        /// <summary>
        /// Normal stages of a level before its boss stage.
        /// </summary>
        public int stage_num_per_level = 5;

        public bool IsStageChanging { get; private set; }

        /// <summary>
        /// The stage left by the last change, kept until the heroes are in the new one.
        /// </summary>
        public GameObject LastStageObj { get; private set; }

        private GameScenesHolder scenesHolder;

        private StageWay active_way;

        private DIR last_exit_dir = DIR.NULL;

        private string next_scene_name;

        private string room_scene_name;

        /// <summary>
        /// The hall a side room was entered from, and its kept stage object.
        /// </summary>
        private string last_scene_name;
        private GameObject last_scene_stage;

        private bool isInRoom;

        private bool isBackFromRoom;

        private List<GameObject> stage_list_obj = new List<GameObject>();

        private List<int> loaded_player_list = new List<int>();

        private List<int> ready_player_list = new List<int>();

        private string pending_scene_name;

        private DDSystem ddSystem
        {
            get { return DDSystem.Instance; }
        }

        #region scenes
        public void setupGameScenesHolder()
        {
            scenesHolder = new GameScenesHolder();
            for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                string scene_name = System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
                List<string> list = GetSceneList(scene_name);
                if (list != null && !list.Contains(scene_name))
                {
                    list.Add(scene_name);
                }
            }
        }

        private List<string> GetSceneList(string scene_name)
        {
            string lower = scene_name.ToLower();
            string level_key;
            if (lower.Contains("levelicecave")) level_key = "level_iceCave";
            else if (lower.Contains("levelruin")) level_key = "level_ruin";
            else if (lower.Contains("levelcave")) level_key = "level_3";
            else if (lower.Contains("level1")) level_key = "level_1";
            else if (lower.Contains("level2")) level_key = "level_2";
            else if (lower.Contains("level3")) level_key = "level_4";
            else if (lower.Contains("level4")) level_key = "level_5";
            else if (lower.Contains("level6")) level_key = "level_hidden";
            else return null;

            if (level_key == "level_hidden")
            {
                return GetHolderList(lower.Contains("boss") ? "level_hidden_boss" : "level_hidden_normal");
            }
            if (lower.Contains("boss"))
            {
                return GetHolderList(level_key + "_boss");
            }
            string dir = "LEFT";
            foreach (string part in scene_name.Split('_'))
            {
                string upper = part.ToUpper();
                if (upper == "LEFT" || upper == "UP" || upper == "DOWN")
                {
                    dir = upper;
                    break;
                }
            }
            return GetHolderList(level_key + (lower.Contains("room") ? "_rooms_" : "_scenes_") + dir);
        }

        private List<string> GetHolderList(string list_name)
        {
            if (scenesHolder == null)
            {
                setupGameScenesHolder();
            }
            FieldInfo field = typeof(GameScenesHolder).GetField(list_name);
            return field == null ? null : (List<string>)field.GetValue(scenesHolder);
        }

        private string LevelKey(StageLevel stage_level, StageType stage_type)
        {
            if (stage_type == StageType.DLC && stage_level == StageLevel.level_3) return "level_iceCave";
            if (stage_type == StageType.DLC && stage_level == StageLevel.level_4) return "level_ruin";
            return stage_level.ToString();
        }

        /// <summary>
        /// A scene that has been played is not chosen again in this run.
        /// </summary>
        public void DeleteRanStage(string scene_name)
        {
            if (scenesHolder == null)
            {
                return;
            }
            foreach (FieldInfo field in typeof(GameScenesHolder).GetFields())
            {
                List<string> list = field.GetValue(scenesHolder) as List<string>;
                if (list != null)
                {
                    list.Remove(scene_name);
                }
            }
        }

        /// <summary>
        /// A scene entered through an exit to dir: the scene lists are by the side of their entry.
        /// </summary>
        private string PickScene(string kind, DIR exit_dir)
        {
            string entry = "LEFT";
            if (exit_dir == DIR.DOWN) entry = "UP";
            else if (exit_dir == DIR.UP) entry = "DOWN";

            List<string> list;
            if (level == StageLevel.level_hidden)
            {
                list = GetHolderList(kind == "boss" ? "level_hidden_boss" : "level_hidden_normal");
            }
            else if (kind == "boss")
            {
                list = GetHolderList(LevelKey(level, type) + "_boss");
            }
            else
            {
                list = GetHolderList(LevelKey(level, type) + "_" + kind + "_" + entry);
                if (list == null || list.Count == 0)
                {
                    list = GetHolderList(LevelKey(level, type) + "_" + kind + "_LEFT");
                }
            }
            if (list == null || list.Count == 0)
            {
                return null;
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
        #endregion

        public void RestartGame()
        {
            level = StageLevel.level_1;
            type = StageType.Normal;
            stageIndex = 0;
            RoomIndex = -1;
            active_way = null;
            last_exit_dir = DIR.NULL;
            next_scene_name = null;
            room_scene_name = null;
            last_scene_name = null;
            last_scene_stage = null;
            isInRoom = false;
            isBackFromRoom = false;
            IsStageChanging = false;
            isClientDestroyAllStage = false;
            LastStageObj = null;
            ready_player_list.Clear();
            if (scenesHolder == null)
            {
                setupGameScenesHolder();
            }
        }

        public void setTestScene(string scene_name, StageLevel stage_level, StageType stage_type, int stage_index)
        {
            level = stage_level;
            type = stage_type;
            stageIndex = stage_index;
            next_scene_name = scene_name;
            if (cur_stage == null)
            {
                return;
            }
            foreach (StageWay way in cur_stage.exit_ways)
            {
                if (way != null)
                {
                    way.to_scene_name = scene_name;
                }
            }
        }

        /// <summary>
        /// Loads a stage of a saved run: the stage takes stage_index + 1 once loaded, as after a
        /// normal change.
        /// </summary>
        public void SetProfileScene(string scene_name, StageLevel stage_level, StageType stage_type, int stage_index, int room_index)
        {
            level = stage_level;
            type = stage_type;
            RoomIndex = room_index;
            if (scene_name.Contains("room") && cur_stage != null)
            {
                EnterRoom();
            }
            else
            {
                KeepOldStage();
            }
            IsStageChanging = true;
            ChangeScene(scene_name, stage_index + 1);
        }

        /// <summary>
        /// Takes the party from a side room back to the hall it was entered from.
        /// </summary>
        public void SceneChangeToLast()
        {
            if (string.IsNullOrEmpty(last_scene_name))
            {
                return;
            }
            if (cur_stage != null && cur_stage.exit_ways.Count > 0)
            {
                cur_stage.exit_ways[0].to_scene_name = last_scene_name;
                cur_stage.exit_ways[0].isRoomWay = false;
                StageWayActive(cur_stage.exit_ways[0]);
            }
        }

        public bool IsInRoom()
        {
            return isInRoom;
        }

        public void setCurrentStage(GameStage stage)
        {
            if (isBackFromRoom && last_scene_stage != null && stage != null && stage.gameObject != last_scene_stage)
            {
                // The hall is the one kept when the room was entered, not the one just loaded.
                GameObject fresh = stage.gameObject;
                fresh.name = "stage_toDelete";
                fresh.SetActive(false);
                Destroy(fresh);
                stage_list_obj.Remove(last_scene_stage);
                last_scene_stage.transform.position -= new Vector3(0f, 200f, 0f);
                last_scene_stage.name = "stage";
                last_scene_stage.SetActive(true);
                stage = last_scene_stage.GetComponent<GameStage>();
                if (RoomIndex >= 0 && RoomIndex < stage.exit_ways.Count)
                {
                    stage.lasted_activated_stageWay = stage.exit_ways[RoomIndex];
                }
                last_scene_stage = null;
                last_scene_name = null;
                isBackFromRoom = false;
            }
            else if (stage != null && last_exit_dir != DIR.NULL)
            {
                stage.SetEntryWay(last_exit_dir);
            }
            cur_stage = stage;
            isClientDestroyAllStage = false;
        }

        /// <summary>
        /// The master chooses the scene behind the exits of the current stage and, when the stage
        /// has more than one exit, maybe a side room behind one of them.
        /// </summary>
        public void ConfirmNextStage()
        {
            if (!PhotonNetwork.isMasterClient || cur_stage == null)
            {
                return;
            }
            if (isInRoom)
            {
                ddSystem.photonView.RPC("RpcComfirmNextScene", PhotonTargets.All, last_scene_name, string.Empty, -1);
                return;
            }
            StageWay first_way = null;
            foreach (StageWay way in cur_stage.exit_ways)
            {
                if (way != null)
                {
                    first_way = way;
                    break;
                }
            }
            DIR exit_dir = first_way != null ? first_way.inputToMove : DIR.RIGHT;
            string scene_name = stageIndex >= stage_num_per_level ? PickScene("boss", exit_dir) : PickScene("scenes", exit_dir);
            if (scene_name == null)
            {
                scene_name = PickScene("boss", exit_dir);
            }
            string room_name = string.Empty;
            int room_index = -1;
            if (cur_stage.exit_ways.Count > 1 && stageIndex < stage_num_per_level)
            {
                int index = UnityEngine.Random.Range(0, cur_stage.exit_ways.Count);
                StageWay room_way = cur_stage.exit_ways[index];
                string room = room_way != null ? PickScene("rooms", room_way.inputToMove) : null;
                if (room != null)
                {
                    room_name = room;
                    room_index = index;
                }
            }
            if (scene_name == null)
            {
                Debug.LogError("No scene for the next stage of " + level + " " + type);
                scene_name = string.Empty;
            }
            ddSystem.photonView.RPC("RpcComfirmNextScene", PhotonTargets.All, scene_name, room_name, room_index);
        }

        public void RpcComfirmNextScene(string scene_name, string room_name, int room_index)
        {
            next_scene_name = scene_name;
            room_scene_name = room_name;
            if (cur_stage == null)
            {
                return;
            }
            if (!isInRoom)
            {
                RoomIndex = room_index;
                if (ddSystem.profileMgr != null)
                {
                    ddSystem.profileMgr.RoomIndex = room_index;
                }
            }
            for (int i = 0; i < cur_stage.exit_ways.Count; i++)
            {
                StageWay way = cur_stage.exit_ways[i];
                if (way == null || way.isToNextLayer)
                {
                    continue;
                }
                way.isRoomWay = (i == room_index);
                way.to_scene_name = way.isRoomWay ? room_name : scene_name;
            }
            if (!isInRoom)
            {
                EffectiveStageChangeSub.GetInstance().NewEffetiveStage();
            }
        }

        #region stage change
        public void StageWayActive(StageWay stageWay)
        {
            if (IsStageChanging || stageWay == null)
            {
                return;
            }
            IsStageChanging = true;
            active_way = stageWay;
            last_exit_dir = stageWay.inputToMove;
            cur_stage.lasted_activated_stageWay = stageWay;
            ready_player_list.Clear();
            BeforeStageChangeSub.getInstance().BeforeStageChange(stageWay);
            if (ddSystem.inputCtrl != null)
            {
                ddSystem.inputCtrl.IgnoreInput(true);
            }
            if (ddSystem.camCtrl != null)
            {
                ddSystem.camCtrl.beginStageTransition(stageWay.inputToMove);
            }
            else
            {
                beginStageChange();
            }
        }

        /// <summary>
        /// Halfway through the camera's pan: this client is ready to load the next scene.
        /// </summary>
        public void beginStageChange()
        {
            if (active_way != null && active_way.isToNextLayer)
            {
                ToNextLevelCallBack();
                return;
            }
            string scene_name = active_way != null && !string.IsNullOrEmpty(active_way.to_scene_name) ? active_way.to_scene_name : next_scene_name;
            int next_index = stageIndex + 1;
            if (isInRoom && scene_name == last_scene_name)
            {
                isInRoom = false;
                isBackFromRoom = true;
                next_index = stageIndex;
                KeepOldStage();
            }
            else if (active_way != null && active_way.isRoomWay)
            {
                EnterRoom();
            }
            else
            {
                NewStageChangeSub.GetInstance().NewStageChanged(active_way);
                KeepOldStage();
            }
            pending_scene_name = scene_name;
            pending_stage_index = next_index;
            ddSystem.photonView.RPC("RpcGetReadyForLoadScene", PhotonTargets.MasterClient);
        }

        private int pending_stage_index;

        /// <summary>
        /// On the master: a client is ready; once all are, every client changes scene.
        /// </summary>
        public void OnEventGetReadyForLoadScene(int player_id)
        {
            if (!ready_player_list.Contains(player_id))
            {
                ready_player_list.Add(player_id);
            }
            int player_count = PhotonNetwork.room != null ? PhotonNetwork.room.PlayerCount : 1;
            if (ready_player_list.Count >= player_count)
            {
                ready_player_list.Clear();
                ddSystem.photonView.RPC("RpcChangeScene", PhotonTargets.All, pending_scene_name, level, pending_stage_index);
            }
        }

        public void RpcChangeScene(string scene_name, StageLevel stageLevel, int stage_index)
        {
            level = stageLevel;
            IsStageChanging = true;
            ChangeScene(scene_name, stage_index);
        }

        /// <summary>
        /// The level's last stage is done: the next level begins with its first stage.
        /// </summary>
        public void ToNextLevelCallBack()
        {
            bool isLastLevelOver = level == StageLevel.level_5 && type == StageType.Normal;
            if (level < StageLevel.level_hidden)
            {
                level = level + 1;
            }
            type = (active_way != null && active_way.isToDLCLayer) ? StageType.DLC : StageType.Normal;
            DIR exit_dir = active_way != null ? active_way.inputToMove : DIR.RIGHT;
            NewStageChangeSub.GetInstance().NewStageChanged(active_way);
            KeepOldStage();
            // The last level's way out leads to the Duke's secret room of the round played, where
            // the round ends; the third round's room leads on into the hidden level.
            pending_scene_name = isLastLevelOver ? FinalChapterScene() : PickScene("scenes", exit_dir);
            pending_stage_index = 1;
            ddSystem.photonView.RPC("RpcGetReadyForLoadScene", PhotonTargets.MasterClient);
        }

        /// <summary>
        /// The final chapter of the round the party plays (the lowest round of its records).
        /// </summary>
        private string FinalChapterScene()
        {
            int round = ddSystem.gameDataMgr.GetGameRound();
            if (round <= 1)
            {
                return "chapterFinal_dukeSecretRoom_firstRound";
            }
            return round == 2 ? "chapterFinal_dukeSecretRoom_secondRound" : "chapterFinal_dukeSecretRoom_thirdRound";
        }

        public void UpdateStageLevelAndIndex(int stage_level, int stage_index)
        {
            level = (StageLevel)stage_level;
            stageIndex = stage_index;
        }

        private void ChangeScene(string scene_name, int stage_index)
        {
            stageIndex = stage_index;
            ResetEveryClientsLoadSceneOverTag();
            Debug.Log("Stage change to " + scene_name + " " + level + " " + stageIndex);
            // The elves and ghost armour a hero owns, and the heroes, wait in the bag manager's temp
            // layers for the new stage (GameSceneChange moves them in with ElfPropsToNextSceneAfter).
            if (ddSystem.bagMgr != null)
            {
                ddSystem.bagMgr.ElfPropsToNextScenePre();
            }
            PhotonNetwork.LoadLevel(scene_name);
        }

        /// <summary>
        /// The stage left keeps its heroes until they are moved into the new stage.
        /// </summary>
        private void KeepOldStage()
        {
            if (cur_stage == null)
            {
                return;
            }
            GameObject old_stage = cur_stage.gameObject;
            DontDestroyOnLoad(old_stage);
            old_stage.name = "stage_toDelete";
            old_stage.transform.position += new Vector3(0f, 200f, 0f);
            LastStageObj = old_stage;
        }

        private void EnterRoom()
        {
            KeepOldStage();
            isInRoom = true;
            last_scene_name = cur_stage.stageName;
            last_scene_stage = cur_stage.gameObject;
            last_scene_stage.name = "stage_last";
            stage_list_obj.Add(last_scene_stage);
        }

        /// <summary>
        /// Called by GameSceneChange once the heroes are in the new stage.
        /// </summary>
        public void SceneChangeCallBack()
        {
            if (LastStageObj != null && LastStageObj == last_scene_stage)
            {
                // The hall waits, out of view, for the party to come back from the room.
                last_scene_stage.SetActive(false);
            }
            else
            {
                DestroyOldStageObj();
            }
            LastStageObj = null;
            active_way = null;
            IsStageChanging = false;
            StageChangedSub.getSingleton().StageChanged(cur_stage != null ? cur_stage.lasted_activated_stageWay : null);
            ConfirmNextStage();
        }

        public void DestroyOldStageObj()
        {
            StartCoroutine(DestroyOldStageObjProcess());
        }

        private IEnumerator DestroyOldStageObjProcess()
        {
            // Waits for the load that follows, so the renamed stage outlives its own scene.
            yield return new WaitForSeconds(1f);
            GameObject old_stage = GameObject.Find("stage_toDelete");
            while (old_stage != null)
            {
                old_stage.name = "stage_deleted";
                Destroy(old_stage);
                old_stage = GameObject.Find("stage_toDelete");
            }
        }

        /// <summary>
        /// Destroys every stage kept for later (halls left for a side room).
        /// </summary>
        public void DestroyStageListObj()
        {
            for (int i = 0; i < stage_list_obj.Count; i++)
            {
                if (stage_list_obj[i] != null)
                {
                    Destroy(stage_list_obj[i]);
                }
            }
            stage_list_obj.Clear();
            last_scene_stage = null;
            last_scene_name = null;
            isInRoom = false;
            isClientDestroyAllStage = true;
        }
        #endregion

        #region scene loaded
        public void ResetEveryClientsLoadSceneOverTag()
        {
            isEveryClientsLoadSceneOver = false;
            loaded_player_list.Clear();
        }

        /// <summary>
        /// Online: this client has loaded the scene; the master tells everyone once all have.
        /// </summary>
        public void OneClientLoadSceneOver()
        {
            ddSystem.photonView.RPC("RpcOneClientLoadSceneOver", PhotonTargets.MasterClient, PhotonNetwork.player.ID);
        }

        public void OneClientLoadSceneOverCheckOnServer(int player_id)
        {
            if (!loaded_player_list.Contains(player_id))
            {
                loaded_player_list.Add(player_id);
            }
            if (loaded_player_list.Count >= PhotonNetwork.room.PlayerCount)
            {
                loaded_player_list.Clear();
                ddSystem.photonView.RPC("RpcEveryClientsLoadSceneOver", PhotonTargets.All);
            }
        }

        public void EveryClientsLoadSceneOver()
        {
            isEveryClientsLoadSceneOver = true;
        }
        #endregion

        #region bgm
        private AudioCategory SceneBGM()
        {
            switch (level)
            {
                case StageLevel.level_2:
                    return AudioCategory.sceneBGM_courtyard;
                case StageLevel.level_3:
                    return AudioCategory.sceneBGM_cave;
                case StageLevel.level_4:
                case StageLevel.level_hidden:
                    return AudioCategory.sceneBGM_skullDungeon;
                case StageLevel.level_5:
                    return AudioCategory.sceneBGM_demonCastle;
                default:
                    return AudioCategory.sceneBGM_goblinTower;
            }
        }

        public void PlaySceneBGM()
        {
            ddSystem.RpcChangeBGM(SceneBGM().ToString());
        }

        /// <summary>
        /// Loads the music of the current level; plays it when isPlay.
        /// </summary>
        public void LoadBGM(bool isPlay)
        {
            StartCoroutine(LoadBGMProcess(isPlay));
        }

        private IEnumerator LoadBGMProcess(bool isPlay)
        {
            ResourceRequest request = Resources.LoadAsync("Audio/AudioSyncLoad_" + level + "_Normal");
            while (!request.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (request.asset != null)
            {
                Instantiate(request.asset);
            }
            if (isPlay)
            {
                PlaySceneBGM();
            }
        }

        /// <summary>
        /// The boss music of a level is keyed "bossBGM_" + the level in the audio manager.
        /// </summary>
        public void PlayBossBGM()
        {
            ddSystem.audioMgr.playBkgMusic("bossBGM_" + level);
        }
        #endregion
    }
}
