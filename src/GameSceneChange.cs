/*
 * Prepares a newly loaded stage scene and finishes the move into it. Awake records the stage
 * position and scene name in the profile unless a profile is being loaded. Start binds the scene's
 * GameStage, saves, reports load completion and raises the effective-stage-loaded event. Update
 * then polls isEveryClientsLoadSceneOver and keeps the camera parked until that flag is set. After
 * that it hides the loading icon, runs the master-only festival spawn and calls init once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

namespace Solvenex
{
    public class GameSceneChange : MonoBehaviour
    {
        private bool isInit;
        private DDSystem ddSystem;

        /// <summary>
        /// Chance out of 100 that a mouseman spawns near a monster in an ordinary scene; it is
        /// compared against Random.Range(0, 100), which yields 0 to 99.
        /// </summary>
        private int _showDigManProp = 50;           //出现小鼹鼠的概率
        /// <summary>
        /// Lower chance used in scenes whose name contains "room", and for the spawn near an NPC
        /// when the stage has no monsters.
        /// </summary>
        private int _showDigManInRoomProp = 8;      //出现小鼹鼠的概率
        private int _showTwoDigManProp = 30;        //出现两只小鼹鼠的概率
        void Awake()
        {
            DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            //如果是读档，可以获得stage的index level type
            if (!GameSettingMgr.singleton.isLoadProfile)
            {
                // On a fresh stage entry the stage controller's index, level and type are copied
                // into the profile here, before Start saves it; when loading a profile the stored
                // values are kept.
                ddSystem.profileMgr.profileHolder.stageIndex = ddSystem.stageCtrl.stageIndex;
                ddSystem.profileMgr.profileHolder.stageLevel = ddSystem.stageCtrl.level;
                ddSystem.profileMgr.profileHolder.stageType = ddSystem.stageCtrl.type;
                ddSystem.profileMgr.StageName = SceneManager.GetActiveScene().name;
                UIMgr.Instance.SetLoadingIcon(true);
            }

            Debug.Log("GameSceneChange Awake");
        }

        // Use this for initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.gameSceneChange = this;
            StageChange();

            if (!GameSettingMgr.singleton.isLoadProfile)
            {
                // Chapter scenes save with SaveProfile(false); other scenes first clear
                // IsKillMonster and then save with SaveProfile(true).
                if (ddSystem.profileMgr.StageName.Contains("chapter"))
                {
                    ddSystem.profileMgr.SaveProfile(false);
                }
                else
                {
                    ddSystem.profileMgr.IsKillMonster = false;
                    ddSystem.profileMgr.SaveProfile(true);
                }
                OffLineDataMgr.singleton.SaveData();
            }

            // Local play has no other clients to wait for, so after half a second it calls
            // EveryClientsLoadSceneOver directly; online play only reports this client through
            // OneClientLoadSceneOver.
            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                StartCoroutine(DelayLoadSceneOverOnLocalPlay());
            }
            else
            {
                ddSystem.stageCtrl.OneClientLoadSceneOver();
            }

            EffectiveStageLoadedSub.GetInstance().EffectiveStageLoaded();
        }

        IEnumerator DelayLoadSceneOverOnLocalPlay()
        {
            yield return new WaitForSeconds(0.5f);
            ddSystem.stageCtrl.EveryClientsLoadSceneOver();    
        }

        // Update is called once per frame
        void Update()
        {
            // init runs once per StageChange: StageChange clears isInit, and it is set again here
            // just before init, so later frames skip this block.
            if (!isInit)
            {
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    UIMgr.Instance.SetLoadingIcon(false);
                    ChineseSpringFestival();
                    isInit = true;
                    init();
                }
                else
                {
                    // The camera is held at (0, -100, 0) on every frame of the wait; init later
                    // hands it to CameraCtrl.beginToNextStage.
                    Camera.main.transform.position = new Vector3(0, -100, 0);
                }

            }
        }

        IEnumerator DelayLoadChestState()
        {
            yield return new WaitForSeconds(0.5f);
            if (!GameSettingMgr.singleton.isLoadProfile)
            {

            }
        }

        /// <summary>
        /// Only the master client continues, so the mouseman is created once through
        /// PhotonNetwork.Instantiate. The window runs from lunar month 12 day 29 through lunar
        /// month 1 day 15: month 12 day 30 and month 1 day 10 pass, while month 1 day 16 or any
        /// month from 2 to 11 returns early.
        /// </summary>
        private void ChineseSpringFestival()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            bool show_dig_man = true;

            LunarDate lunarDate = new LunarDate(System.DateTime.Now);

            int day = lunarDate.Day;
            int month = lunarDate.Month;
            if (month > 1 && month < 12)
            {
                show_dig_man = false;
            }

            if (month == 12 && day < 29)
            {
                show_dig_man = false;
            }

            if (month == 1 && day > 15)
            {
                show_dig_man = false;
            }

            if (!show_dig_man)
            {
                return;
            }


            StartCoroutine(ChineseSpringFestival_Process());
        }


        IEnumerator ChineseSpringFestival_Process() {
            // Waits frame by frame until the stage's PossibleChoiceObject reports IsComplete, then
            // half a second more, so monster_layer is counted after that setup finishes; a stage
            // without the component skips the wait.
            PossibleChoiceObject possibleObj = ddSystem.stageCtrl.cur_stage.GetComponentInChildren<PossibleChoiceObject>();
            while (possibleObj != null && possibleObj.IsComplete == false)
            {
                yield return new WaitForEndOfFrame();
            }

            //初始化完成后，找到最后一个怪物的孩子
            yield return new WaitForSeconds(0.5f);
            //获得怪物个数
            int monster_count = ddSystem.stageCtrl.cur_stage.monster_layer.childCount;
            Debug.Log("ChineseSpringFestival_Process " + monster_count);

            // Boss, chapter and Challenge scenes never get a mouseman; they are matched by
            // substring of the active scene name.
            string sceneName = SceneManager.GetActiveScene().name;
            if (sceneName.Contains("boss_demon_after_guard_1"))
            {
                yield break;
            }

            if(sceneName.Contains("boss"))
            {
                yield break;
            }

            if (sceneName.Contains("chapter"))
            {
                yield break;
            }

            if (sceneName.Contains("Challenge"))
            {
                yield break;
            }

            if (monster_count > 0)
            {
               
                // Example: in a scene whose name contains "room", rand 5 spawns but rand 20 does
                // not; elsewhere rand 20 spawns because it is below 50.
                int dig_odds = _showDigManProp;
                if (sceneName.Contains("room"))
                {
                    dig_odds = _showDigManInRoomProp;
                }

                int rand = Random.Range(0, 100);
                if (rand < dig_odds)
                {

                    //在怪物层找一个随机怪物的孩子周围生成随机点。
                    //仅执行一个rpc实例化方法
                    int lastSpawnChildIndex = BornMouseMan(-1);
                    //按概率生成两只,前提是有多只怪物
                    int second_rand = Random.Range(0, 100);
                    // The second spawn passes the first spawn's index, so a different monster
                    // child is chosen when more than one exists.
                    if (second_rand < _showTwoDigManProp)
                    {
                        BornMouseMan(lastSpawnChildIndex);
                    }
                    
                }
            }
            else
            {
                int dig_odds = _showDigManInRoomProp;

                int rand = Random.Range(0, 100);
                if (rand < dig_odds)
                {
                    Npc npc = ddSystem.stageCtrl.cur_stage.other_layer.GetComponentInChildren<Npc>();
                    if (npc != null)
                    {
                        Vector3 born_pos = npc.transform.position;
                        // The offset has a random direction of unit length scaled to 0.3 to 0.8
                        // units, so the mouseman never lands exactly on the anchor.
                        Vector3 offset_pos = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(0.3f, 0.8f);
                        born_pos += offset_pos;
                        PhotonNetwork.Instantiate("mouseman", born_pos, Quaternion.identity, 0);
                    }
                }
            }

        }

        //只实例化一个小鼹鼠，返回生成的坐标点对应的下标
        int BornMouseMan(int except_child_index) {
            // Picks a random child of monster_layer as the anchor; if it equals
            // except_child_index, the next child is taken, wrapping after the last. Example: with
            // 3 children and except 2, a roll of 2 gives (2 + 1) % 3 = 0. The chosen index is
            // returned so a second call can avoid it.
            int monster_child_count = ddSystem.stageCtrl.cur_stage.monster_layer.childCount;
            //获得生成位置的下标
            int index = Random.Range(0, monster_child_count);
            if (index == except_child_index) {
                index = (except_child_index + 1) % monster_child_count;
            }

            //从下标获得位置物体
            Transform born_pos_parent = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(index);
            Vector3 born_pos = born_pos_parent.position;
            Vector3 offset_pos = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(0.3f, 0.8f);
            born_pos += offset_pos;
            PhotonNetwork.Instantiate("mouseman", born_pos, Quaternion.identity, 0);
            return index;
        }

        void init()
        {
            DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            foreach (var hero in ddSystem.heros)
            {
                if (hero != null)
                {
                    hero.transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
                    hero.InterruptTalking();
                    hero.toNextStage();
                    hero.ResetSyncPosTimer = 1;
                    hero.SetIsCanBeAttacked(true);

                }
            }

            // Errors from ElfPropsToNextSceneAfter are only logged, so a failure there does not
            // stop the camera, stage callback and FPS checker steps below.
            try
            {
                ddSystem.bagMgr.ElfPropsToNextSceneAfter();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            CameraCtrl camCtrl = Camera.main.GetComponent<CameraCtrl>();
            camCtrl.beginToNextStage();

            ddSystem.stageCtrl.SceneChangeCallBack();

            FPSChecker.Instance.StartChecker();
        }

        /// <summary>
        /// Rebinds the stage controller to the GameStage on the object named "stage" and stores the
        /// main camera's CameraCtrl. It clears isInit so Update runs init again once loading
        /// completes.
        /// </summary>
        public void StageChange()
        {
            DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            ddSystem.camCtrl = Camera.main.GetComponent<CameraCtrl>();

            GameStage cur_stage = GameObject.Find("stage").GetComponent<GameStage>();

            ddSystem.stageCtrl.setCurrentStage(cur_stage);

            isInit = false;
        }

    }
}
