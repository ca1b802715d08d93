/*
 * Holds a stage's layout data and entity layers, and decides when the stage counts as cleared.
 * Awake finds the layer transforms under the entity child and skips the monster checks in scenes
 * whose name contains chapter. Start finds DDSystem on the system object and starts a coroutine
 * that keeps Update idle until every client has loaded, or until it stops waiting when no stage
 * controller is found. Update then sweeps stray monsters on a timer and, after a second with none
 * left, marks the stage cleared. From then on the master client reports the clear to DDSystem
 * every 3 seconds. SetEntryWay shows the entry way opposite the exit used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Solvenex
{
    public class GameStage : MonoBehaviour
    {
       
        public StageLevel level;
        public DictionaryOfGameLanguageAndString    stage_name;
        [System.NonSerialized]
        public string stageName;   //场景名称 stage1  stage2 stage3
      
        /// <summary>
        /// Bounds used by IsInStageRegion, each widened by offSet_x or offSet_y; up_ground_y acts
        /// as the upper y limit.
        /// </summary>
        public float camera_min_x = 0;
        public float camera_max_x = 0;
        public float camera_min_y = 0;
        public float up_ground_y = 0;
        public StageWay entry_way = null;  //入口
        public List<StageWayObjects> entry_way_objects;
        public List<StageWay> exit_ways;
        [System.NonSerialized]
        public StageWay lasted_activated_stageWay;  //最后激活的区域  用于保存等会跳转新场景时需要在该场景开启对应区域

        [System.NonSerialized]
        public Transform entity_layer;
        [System.NonSerialized]
        public Transform hero_layer;
        [System.NonSerialized]
        public Transform monster_layer;
        [System.NonSerialized]
        public Transform other_layer;
        [System.NonSerialized]
        public Transform item_layer;
        [System.NonSerialized]
        public Transform effect_layer;
        [System.NonSerialized]
        public Transform props_layer;
        [System.NonSerialized]
        public Transform temp_objs_layer;
        private DDSystem ddSystem;
        /// <summary>
        /// Scene active at Awake; the master reports a clear only while this is still the active
        /// scene.
        /// </summary>
        private string belongScene; 
        [System.NonSerialized]
        public bool isAllMonserKill = false;
        /// <summary>
        /// Once true, the monster checks in Update stop; only the master's clear reporting, which
        /// runs before this check, keeps going.
        /// </summary>
        [System.NonSerialized]
        public bool stopUpdate = false;
        private float stopUpdatetimer = 0;


        /// <summary>
        /// Counts down to the next out-of-region sweep; it starts at 4 and is reset to
        /// checkMonsterInterval after each sweep.
        /// </summary>
        private float checkMonsterTimer = 4;
        private float rpcAllKill_timer = 3;
        [System.NonSerialized]
        public Vector3 original_pos;

        private bool isStartCheck = false;
        private const float checkMonsterInterval = 4;

        void Awake()
        {
            // Layers are found by fixed child names. Update enumerates monster_layer directly, so
            // the entity/monster path has to exist.
            this.entity_layer = transform.Find("entity");
            this.hero_layer = entity_layer.Find("hero");
            this.monster_layer = entity_layer.Find("monster");
            this.other_layer = entity_layer.Find("other");
            this.item_layer = entity_layer.Find("item");
            this.effect_layer = entity_layer.Find("effect");
            this.props_layer = entity_layer.Find("props");
            this.temp_objs_layer = entity_layer.Find("temp_objs");

            this.stageName = SceneManager.GetActiveScene().name;
            // Stages in these scenes never run Update's own monster check, so only
            // MasterConfirmStageClear can mark them cleared.
            if(this.stageName.Contains("chapter"))
            {
                stopUpdate = true;
            }

            belongScene = SceneManager.GetActiveScene().name;
        }
        void Start()
        {
            GameObject ddsystem = GameObject.Find("system");
            if(ddsystem!=null)
            {
                ddSystem= ddsystem.GetComponent<DDSystem>();
                ddSystem.stageCtrl.DeleteRanStage(SceneManager.GetActiveScene().name);
            }
            StartCoroutine(MonsterCheck());
            original_pos = transform.position;
        }
        public float offSet_x = 10;
        public float offSet_y = 6;

        /// <summary>
        /// Waits 3 seconds, then polls every second until the stage controller reports that every
        /// client has loaded. If DDSystem or its stageCtrl is missing, it waits 3 more seconds and
        /// stops waiting. Either way, it then turns on the checks in Update.
        /// </summary>
        IEnumerator MonsterCheck()
        {
            yield return new WaitForSeconds(3);
            while (true)
            {
                if(ddSystem!=null&&ddSystem.stageCtrl!=null)
                {
                    if(ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                        break;
                    yield return new WaitForSeconds(1);
                }
                else
                {
                    yield return new WaitForSeconds(3);
                    break;
                }
            }
            isStartCheck = true;

        }
        /// <summary>
        /// Marks the stage cleared from outside and stops the monster checks. Resetting the timer
        /// to 3 puts the master's first report 3 seconds later.
        /// </summary>
        public void MasterConfirmStageClear()
        {
            stopUpdate = true;
            isAllMonserKill = true;
            rpcAllKill_timer = 3;
        }
        void Update()
        {
            if (!isStartCheck)
                return;

            // Only the master client reports, and only for an object named stage in the scene it
            // was created in. It repeats every 3 seconds for as long as isAllMonserKill stays
            // true.
            if (PhotonNetwork.isMasterClient)
            {
                if (isAllMonserKill )
                {
                    if (name == "stage")
                    {
                        if (belongScene == SceneManager.GetActiveScene().name)
                        {
                            rpcAllKill_timer
                                -= Time.deltaTime;
                            if (rpcAllKill_timer < 0)
                            {
                                rpcAllKill_timer =
                                    3;
                                ddSystem.MasterConfirmStageClear();
                            }
                        }
                    }
                }
            }
            if (stopUpdate)
                return;

            bool isAllGone = true;
            
            // When the timer reaches 0 it is reset to 4 in the same frame, so a sweep runs every 4
            // seconds.
            if(checkMonsterTimer>0)
            {
                checkMonsterTimer -= Time.deltaTime;
                if(checkMonsterTimer <= 0)
                {
                    checkMonsterTimer = checkMonsterInterval;
                    foreach(Transform monster_trans in monster_layer)
                    {
                        Monster monster = monster_trans.GetComponent<Monster>();
                        // Bosses and dead monsters are skipped. Any other monster outside the
                        // widened bounds is reparented to the current stage's transform before
                        // DestorySelf is called.
                        if(monster!=null&&monster.m_isBoss==false&&monster.IsAlive)
                        {
                            if(!IsInStageRegion(monster_trans.position))
                            {
                                Debug.LogError(monster_trans + " is outside of the stage , cam min_x" + ddSystem.camCtrl.cam_min_x + " , cam max_x : " + ddSystem.camCtrl.cam_max_x);

                                monster_trans.transform.parent = ddSystem.stageCtrl.cur_stage.transform;
                                monster.DestorySelf();
                            }
                               
                        }
                    }

                    
                }
            }
            

            

            // A monster keeps the stage open only if it has an active photonView, is alive, is
            // active in the hierarchy and has x below 49. The first such monster ends the search.
            foreach(Transform monster_trans in monster_layer)
            {
                Creature monster = monster_trans.GetComponent<Creature>();
                if(monster!=null && monster.photonView!=null && monster.photonView.isActived && monster.IsAlive && monster.gameObject.activeInHierarchy)
                {             
                    if(monster.transform.position.x < 49)
                    {
                        isAllGone = false;
                        break;  //还有怪物还活着
                    }
                }
            }
            
            // The stage must stay empty for more than one continuous second before it is marked
            // cleared. Any live monster resets the timer to 0; e.g. at 60 fps that is about 61
            // empty frames in a row.
            if(isAllGone)
            {
                this.stopUpdatetimer += Time.deltaTime;
                if(this.stopUpdatetimer>1.0f)
                {
                    isAllMonserKill = true;
                    stopUpdate = true;
                    rpcAllKill_timer = 3;
                    Debug.LogWarning("Master All Monster Killed  stopUpdate  " + SceneManager.GetActiveScene().name);
                }
            }
            else 
            {
                stopUpdatetimer = 0;
            }
        }

        private bool IsInStageRegion(Vector3 pos)
        {
            // E.g. with camera_min_x 0, camera_max_x 40, camera_min_y 0, up_ground_y 5 and the
            // default offsets, x must lie in [-10, 50] and y in [-6, 11].
            if(pos.x < camera_min_x-offSet_x || pos.x > camera_max_x+offSet_x || pos.y < camera_min_y-offSet_y || pos.y > up_ground_y+offSet_y)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Maps the exit direction to its opposite, so left becomes right and up becomes down. A
        /// direction outside these four cases is used unchanged. Every entry way whose inputToMove
        /// matches is shown and the rest are hidden, and entry_way ends as the last match. With no
        /// entry way objects, nothing changes.
        /// </summary>
        public void SetEntryWay(DIR exitDir)
        {
            if(entry_way_objects==null||entry_way_objects.Count==0)
                return;

            DIR entryDir = exitDir;

            switch (exitDir)
            {
                case DIR.LEFT:
                    entryDir = DIR.RIGHT;
                    
                    break;
                
                case DIR.RIGHT:
                    entryDir = DIR.LEFT;
                    break;

                case DIR.UP:
                    entryDir = DIR.DOWN;
                    break;

                case DIR.DOWN:
                    entryDir = DIR.UP;
                    break;
            }

            for(int i=0;i<entry_way_objects.Count;i++)
            {
                if(entry_way_objects[i].stageWay.inputToMove == entryDir)
                {
                    entry_way = entry_way_objects[i].stageWay;
                    entry_way_objects[i].ShowStageWay();

                    Debug.Log("StageCtrlDIR: Result: " + entry_way.name);
                }
                else
                {
                    entry_way_objects[i].HideStageWay();
                    Debug.Log("StageCtrlDIR: Hide: " + entry_way_objects[i].stageWay.name);
                }
            }
        }
    }
}
