/*
 * Spawns and drops a normal stage's reward chests on the master client. After every client has
 * loaded, BornChestOnStart creates networked chests far away at (1000, 1000). Once all monsters
 * are killed and half a second passes, Update starts the drop by broadcasting RpcFallToGround.
 * First comes a chest near the heroes, then a second on higher difficulty, then a clover extra
 * near the first, one second apart. If the chests were not created at the start,
 * InitNullChestToBorn spawns and drops them together. A loaded profile that records a dropped
 * chest spawns nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
//这个程序是本场景生成宝箱的程序
public class NormalSceneBornChest : MonoBehaviour {
    public GameObject chest_prefab;
    /// <summary>
    /// Candidate drop points; bornChest uses the one nearest to any hero.
    /// </summary>
    public List<Transform> born_pos;     //4个宝箱的生成位置

    public GameObject chest_silver;
    public GameObject chest_golden;
    /// <summary>
    /// These are weights, not percentages: GetRandomChest draws from their sum, so 60, 30 and 10
    /// give a 60/30/10 split out of 100.
    /// </summary>
    public int wooden_possibility;
    public int silver_possibility;
    public int golden_possibility; //出现银和金箱子的概率

    DDSystem ddSystem;
    /// <summary>
    /// hasSpawnChest stops Update once the drop has started; isBornChest below makes sure the
    /// half-second branch starts a drop coroutine only once.
    /// </summary>
    private bool hasSpawnChest = false;     //是否chest已经创建

    private GameObject chest_obj;
    private GameObject chest_obj_2;

    private bool beginCheck = false;

    private float all_die_timer;
    private GameObject other_chest_obj;
    private bool isBornChest;

    /// <summary>
    /// Offset of the second chest from the first, kept so the extra chest can be placed twice as
    /// far in the same direction.
    /// </summary>
    private float offset_x_obj2 = 0;
    private float offset_y_obj2 = 0;

    // Use this for initialization
    void Start () {
        GameObject system = GameObject.Find("system");
        if (system != null) {
            ddSystem = system.GetComponent<DDSystem>();
        }

        if (!GameSettingMgr.singleton.isLoadProfile)
        {
            //因为怪物没有死，客户端加载了chest，应该在怪物死亡后client发送rpc，让所有宝箱delete自己并实例化新宝箱。
            if (PhotonNetwork.isMasterClient)
            {
                StartCoroutine(BornChestOnStartDelay());
            }
            StartCoroutine(BeginCheckDelay());
        }
        else
        {
            if (ddSystem != null && ddSystem.profileMgr.isHadDropChest)
            {
                
            }
            else
            {
                if (PhotonNetwork.isMasterClient)
                {
                    StartCoroutine(BornChestOnStartDelay());
                }
                StartCoroutine(BeginCheckDelay());
            }
        }
       
    }

    IEnumerator BornDelay() {
        yield return new WaitForSeconds(1f);
        if (chest_obj != null) {
            chest_obj.transform.position = born_pos[0].position;
        }
        
        if (chest_obj_2 != null)
        {
            chest_obj_2.transform.position = born_pos[0].position;
        }
    }

    IEnumerator BeginCheckDelay()
    {
        yield return new WaitForSeconds(1f);
        beginCheck = true;
    }

	void Update () {
        if (!beginCheck) {
            return;
        }

        if (hasSpawnChest) {
            return;
        }

        if (PhotonNetwork.isMasterClient && ddSystem.stageCtrl.cur_stage.isAllMonserKill)
        {
            //添加0.5秒的缓冲，确保board1 board2的状态改变(monster)
            if (all_die_timer < 0.5f)
            {
                all_die_timer += Time.deltaTime;
            }
            else
            {
                if (isBornChest)
                {
                    return;
                }
                isBornChest = true;
                //如果箱子没有初始化 添加延时方法
                if (chest_obj == null)
                {
                    // chest_obj can still be null when the pre-spawn never ran, for example when
                    // this client was not master at Start, so the full spawn-and-drop sequence is
                    // started instead.
                    StartCoroutine(InitNullChestToBorn());
                }
                else
                {
                    //否则直接出箱子
                    hasSpawnChest = true;
                    StartCoroutine(bornChestDelay());
                    ddSystem.profileMgr.IsKillMonster = true;
                }
            }
        }
	}

    GameObject GetRandomChest() {
        GameObject chest = null;
        // Random tiers apply only when the base prefab is named "woodChest" and both silver and
        // golden prefabs are assigned; otherwise the base prefab is used. Example with weights 60,
        // 30, 10: rand 0–59 gives wood, 60–89 silver, 90–99 gold.
        if (this.chest_prefab.name.Equals("woodChest") && this.chest_silver !=null && chest_golden !=null) {
            int rand = Random.Range(0, wooden_possibility + silver_possibility + golden_possibility);
            if (rand < wooden_possibility) {
                chest = chest_prefab;
            } else if (rand < wooden_possibility + silver_possibility) {
                chest = chest_silver;
            } else {
                chest = chest_golden;
            }
        } else {
            chest = chest_prefab;
        }

        return chest;
    }

    void BornChestOnStart() {
        //在开局就触发这个。
        //先随机宝箱 chest
        GameObject obj = GetRandomChest();

        // Networked instances are created off screen at (1000, 1000) and stay there until an
        // RpcFallToGround call moves them.
        chest_obj = PhotonNetwork.Instantiate(obj.name, new Vector3(1000f,1000f,0), Quaternion.identity, 0);
        chest_obj.transform.position = new Vector3(1000f, 1000f, 0);

         //副本3钥匙生成两个宝箱
        if (DDSystem.GameDifficulty > 2)
        {
            obj = GetRandomChest();
            chest_obj_2 = PhotonNetwork.Instantiate(obj.name, new Vector3(1000f, 1000f, 0), Quaternion.identity, 0);
            chest_obj_2.transform.position = new Vector3(1000f, 1000f, 0);
        }

        //用四叶草触发生成
        foreach (Hero hero in this.ddSystem.heros)
        {
            // Only one extra chest is created even if several heroes have the clover flag, and it
            // reuses the last prefab chosen above rather than rolling a new one.
            if (hero.IsCanBornOtherChest)
            {
                other_chest_obj = PhotonNetwork.Instantiate(obj.name, new Vector3(1000f, 1000f, 0), Quaternion.identity, 0);
                other_chest_obj.transform.position = new Vector3(1000f, 1000f, 0);
                break;
            }
        }


        // Each created object is flagged IsNeedSave on whichever of Chest or PedestalForAward it
        // carries, with Chest taking precedence.
        if (chest_obj != null)
        {
            Chest chest = chest_obj.GetComponent<Chest>();
            PedestalForAward pedestal = chest_obj.GetComponent<PedestalForAward>();
            if (chest != null)
            {
                chest.IsNeedSave = true;
            }
            else if (pedestal != null)
            {
                pedestal.IsNeedSave = true;
            }
        }


        if (chest_obj_2 != null)
        {
            Chest chest = chest_obj_2.GetComponent<Chest>();
            PedestalForAward pedestal = chest_obj_2.GetComponent<PedestalForAward>();
            if (chest != null)
            {
                chest.IsNeedSave = true;
            }
            else if (pedestal != null)
            {
                pedestal.IsNeedSave = true;
            }
        }

        //其他宝箱
        if (other_chest_obj != null)
        {
            Chest chest = other_chest_obj.GetComponent<Chest>();
            PedestalForAward pedestal = other_chest_obj.GetComponent<PedestalForAward>();
            if (chest != null)
            {
                chest.IsNeedSave = true;
            }
            else if (pedestal != null)
            {
                pedestal.IsNeedSave = true;
            }
        }
    }

    IEnumerator BornChestOnStartDelay()
    {
        yield return new WaitForSeconds(1f);

        // After an initial second, polls once per second until isEveryClientsLoadSceneOver is set;
        // only then are the chests instantiated.
        while(true)
        {
            if(ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
            {
                break;
            }

            yield return new WaitForSeconds(1f);
        }

        BornChestOnStart();
    }

    private System.Collections.IEnumerator InitNullChestToBorn()
    {
        yield return new WaitForSeconds(1f);

        while (true)
        {
            if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
            {
                break;
            }

            yield return new WaitForSeconds(1f);
        }
        
        // Creates the chests, then marks the spawn done and IsKillMonster set before running the
        // same timed drop as bornChestDelay.
        BornChestOnStart();

        hasSpawnChest = true;

        ddSystem.profileMgr.IsKillMonster = true;

        yield return new WaitForSeconds(0.5f);
        bornChest();
        //副本3 的钥匙生成两个宝箱
        if (DDSystem.GameDifficulty > 2)
        {
            yield return new WaitForSeconds(1f);
            bornChest2();
        }

        //再1秒后 召唤其他的宝箱
        yield return new WaitForSeconds(1f);
        BornOherChest();
    }

    /// <summary>
    /// Drop timeline: the first chest at 0.5 s, the second 1 s later when difficulty is above 2,
    /// and the extra chest 1 s after that.
    /// </summary>
    IEnumerator bornChestDelay() {
        yield return new WaitForSeconds(0.5f);
        bornChest();
        //副本3 的钥匙生成两个宝箱
        if (DDSystem.GameDifficulty > 2)
        {
            yield return new WaitForSeconds(1f);
            bornChest2();
        }

        //再1秒后 召唤其他的宝箱
        yield return new WaitForSeconds(1f);
        BornOherChest();
    }

    void BornOherChest() {
        if (other_chest_obj != null)
        {
            // Example: if the second chest was offset by (-1, 0.4), the extra chest lands at (-2,
            // 0.8) from the first chest.
            Vector3 target_pos = chest_obj.transform.position;
            if (chest_obj_2 != null)
            {
                target_pos += new Vector3(offset_x_obj2 * 2, offset_y_obj2*2);

            }
            else
            {
                // Random.Range(-1, 1) is the integer overload and returns -1 or 0, so after the
                // clamp offset_x is -1 or 0.5. offset_y stays in [-0.7, -0.4) or (0.4, 0.7), or
                // becomes 0.4 when its magnitude is at most 0.4.
                float offset_x = Random.Range(-1, 1);
                float offset_y = Random.Range(-0.7f, 0.7f);
                offset_x = Mathf.Abs(offset_x) > 0.5f ? offset_x : 0.5f;
                offset_y = Mathf.Abs(offset_y) > 0.4f ? offset_y : 0.4f;
                target_pos += new Vector3(offset_x, offset_y);
            }
            other_chest_obj.BroadcastMessage("RpcFallToGround", target_pos);

            // The clover is consumed only after the extra chest has been dropped: each flagged
            // hero has its flag cleared and its fourLeafClover triggered.
            foreach (Hero hero in this.ddSystem.heros)
            {
                if (hero.IsCanBornOtherChest)
                {
                    hero.IsCanBornOtherChest = false;
                    hero.fourLeafClover.Trigger();
                }
            }
        }
    }

    void bornChest2()
    {
        // Places the second chest next to the first using the same clamped offsets as
        // BornOherChest, and stores them for that method.
        if (DDSystem.GameDifficulty > 2 && chest_obj_2 != null)
        {
            //在第一个宝箱周围生成
            Vector3 target_pos = chest_obj.transform.position;
            float offset_x = Random.Range(-1, 1);
            float offset_y = Random.Range(-0.7f, 0.7f);
            offset_x = Mathf.Abs(offset_x) > 0.5f ? offset_x : 0.5f;
            offset_y = Mathf.Abs(offset_y) > 0.4f ? offset_y : 0.4f;

            offset_x_obj2 = offset_x;
            offset_y_obj2 = offset_y;

            target_pos += new Vector3(offset_x, offset_y);
            chest_obj_2.BroadcastMessage("RpcFallToGround", target_pos); 
        }

    }

    //有概率产生随机箱子
    void bornChest() {
        Vector3 target_station = Vector3.zero;
        float target_min_dis = float.MaxValue;

        bool isSpawnByDailyTask = false;

        //20%概率在本机玩家附近生成
        if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.ChestKill))
        {
            int randChase = UnityEngine.Random.Range(0, 100);

            if(randChase < 20)
            {
                isSpawnByDailyTask = true;

                // If several heroes are owned here, the last one in the list wins; with none, the
                // drop point is near the origin.
                Vector3 targetPlayerPos = Vector3.zero;
                foreach (var hero in ddSystem.heros)
                {
                    if (hero.IsOwner)
                    {
                        targetPlayerPos = hero.transform.position;
                    }
                }

                target_station.x = targetPlayerPos.x + UnityEngine.Random.Range(-0.5f, 0.5f);
                target_station.y = targetPlayerPos.y + UnityEngine.Random.Range(-0.5f, 0.5f);
            }
        }

        if (!isSpawnByDailyTask)
        {
            // Otherwise every drop point is checked against every non-null hero, and the point
            // with the smallest distance to any hero is kept; with no heroes or points the chest
            // falls to Vector3.zero.
            foreach (var born_pos_x in born_pos)
            {
                foreach (Hero hero in ddSystem.heros)
                {
                    if (hero == null)
                    {
                        continue;
                    }

                    float dis = MyMath.Distance(hero.transform.position, born_pos_x.transform.position);
                    //找到最近的出生点
                    if (dis < target_min_dis)
                    {
                        target_station = born_pos_x.transform.position;
                        target_min_dis = dis;
                    }
                }
            }
        }
        if (chest_obj != null)
        {
            chest_obj.BroadcastMessage("RpcFallToGround", target_station);
        }
    }
}
}
