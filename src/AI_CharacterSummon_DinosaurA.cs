/*
 * Runs a summoned pet monster that follows its master, attacks or charges at nearby targets, seeks
 * out chicken or dumpling supplies on the floor, and after eating enough of them replaces itself
 * with a larger prefab. Update drives the per-frame flow: a revive check on every client with an
 * active view, then, on the owning client only, eating, charge movement or following the master.
 * The attack and move overrides choose between a normal attack and a charge whose direction
 * run_dir and duration run_timer are then consumed by Update. Eating completes in the EvtEatMeat
 * event, which counts meals and starts growUp; CreateBiggerObj spawns the larger pet, and
 * EvtGrowUp moves it into place and destroys this one. The pet subscribes to StageChangedSub in
 * Start and unsubscribes in OnDestroy, and onNotify resets its flags, revives it and rechecks for
 * a boss battle on each stage change.
 */
using UnityEngine;
using System.Collections;
using Solvenex;
using static Solvenex.Debuff;
using OPS.Obfuscator.Attribute;
using System.Collections.Generic;




namespace Solvenex
{

/// <summary>
/// 宠物【斥候兽】AI
/// </summary>
public class AI_CharacterSummon_DinosaurA : AI_CharacterSummon_Monster, Observer
{


    /// <summary>
    /// 变大后形象预制体
    /// </summary>
    public GameObject bigger_one_prefab;

    /// <summary>
    /// 战胜怪物成长所需食物
    /// </summary>
    public int eatMeat_2_grow;


    /// <summary>
    /// Growth stage of this pet, starting at 1 on every instance; CreateBiggerObj raises the
    /// spawned larger pet's level by one. Update scales both follow distances with it, so a level 2
    /// pet starts following at 4.0 instead of 3.0.
    /// </summary>
    [System.NonSerialized]
    public int level = 1;
  

    /// <summary>
    /// 是否移动到玩家位置
    /// </summary>
    bool isMoveToMaster;


    /// <summary>
    /// 是否觅食进食
    /// </summary>
    bool isToEatMeat;


    /// <summary>
    /// 食物
    /// </summary>
    Supply meat_supply;


    /// <summary>
    /// 已进食食物的数量
    /// </summary>
    int eatMeat_number;


    /// <summary>
    /// 是否准备生长
    /// </summary>
    bool isToGrowUp;


    /// <summary>
    /// 是否怪物都死亡来恢复死亡
    /// </summary>
    bool isEnemiesDie_2_recover;


    /// <summary>
    /// 是否boss战发生
    /// </summary>
    bool isBossBattle;


    Props _bigEgg;

    public Props bigEgg
    { get { return _bigEgg; } }

    /// <summary>
    /// Larger pet created by CreateBiggerObj; EvtGrowUp creates it if it is still null, then moves
    /// it onto this pet's position.
    /// </summary>
    GameObject biggerObj;








    protected override void Start()
    {
        base.Start();

        // Set after base.Start, so this value replaces whatever duration the base class assigned.
        this.exist_duration = float.MaxValue;

        eatMeat_number = 0;
        this.skill_rate = 6.0f;

        // With the DinosaurMaster daily task active, the skill and attack intervals are re-rolled,
        // move speed is scaled by 1 to 1.2, and MonsterData hp and attack are multiplied by 1.5
        // and rounded up. For example, hp 101 becomes 152, and maxHp is then synced to the new hp.
        if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.DinosaurMaster))
        {
            this.skill_rate = Random.Range(5.5f, 6.5f);//施法频数
            this.attack_rate = Random.Range(1.4f, 2.0f);        //攻击间隔
            monster.MoveSpeed = monster.MoveSpeed * Random.Range(1, 1.2f);

            var monsterData = monster.GetComponent<MonsterData>();

            monsterData.hp = Mathf.CeilToInt(monsterData.hp * 1.5f);
            monsterData.attack = Mathf.CeilToInt(monsterData.attack * 1.5f);
            monster.propertiesInspector.maxHp = monsterData.hp;
        }


        //关卡变动观察事件绑定
        StageChangedSub.getSingleton().addObserver(this);



        // 判断是否为Boss战
        if (GameObject.Find("BossStageCtrl") != null)
        {
            // isBossBattle enables the blocked-attack branch in attack; delayConfirmBossBattle
            // checks it again after each stage change.
            isBossBattle = true;
        }
        else
        {
            isBossBattle = false;
        }


        // 完全消化一切
        if (this.master.IsOwner && this.bigger_one_prefab == null)
            ddSystem.achievementMgr.GainAchievement(AchievementType.It_eat_up_all_of_my_meat);
    }








    protected override void Update()

    {
        base.Update();


        // The early returns run in a fixed order. Everything before the isMine check, including
        // the revive check, runs on each client with an active view; movement and eating only run
        // on the owning client.
        if (!photonView.isActived)
        {
            return;
        }


        //未拥有有者时
        if (master == null)
        {
            return;
        }


        //当前场景如果正在转换 则无操作
        if (ddSystem.stageCtrl.IsStageChanging)
        {
            return;
        }



        if (this.monster == null)
        {
            return;
        }




        //死亡后存活，说明当前怪物已死但宠物还未死
        if (!this.monster.IsAlive && !isEnemiesDie_2_recover)
        {
            // When the pet is dead and no active, living Creature remains in the stage's monster
            // layer, the pet revives after a delay. isEnemiesDie_2_recover keeps the coroutine
            // from being started again every frame until delayToRevive clears the flag.
            bool isAllDie = true;
            foreach (Transform enemy in ddSystem.stageCtrl.cur_stage.monster_layer)
            {
                var ene = enemy.GetComponent<Creature>();
                if (ene != null && ene.gameObject.activeSelf && ene.IsAlive)
                {
                    isAllDie = false;
                    break;
                }
            }

            if (isAllDie)
            {
                isEnemiesDie_2_recover = true;
                StartCoroutine(delayToRevive());
            }

        }






        if (!photonView.isMine)
        {
            return;
        }

        if (!this.monster.IsAlive)
        {
            return;
        }

        // A growing pet stays still; within this class, isToGrowUp is cleared only by onNotify on
        // a stage change.
        if (isToGrowUp)
        {
            return;
        }







        if (isToEatMeat)
        {
            // The pet gives up on the meat if it was destroyed, already picked up, or lies above y
            // 100.
            if (meat_supply == null || meat_supply.isPickup || meat_supply.transform.position.y > 100)
            {
                this.meat_supply = null;
                this.isToEatMeat = false;
            }
            else
            {
                // Steering toward the meat only happens on frames where anim.move() returns true.
                var isMove = anim.move();
                if (isMove)
                {
                    var meat_cord = meat_supply.transform.position - transform.position;
                    var meat_cord2d = (Vector2)meat_cord;

                    if (this.monster.getDir() * meat_cord2d.x < 0)
                    {
                        this.monster.moveHandler.needTurn = true;
                    }
                    // When the vertical gap is larger than the horizontal one, x is mirrored, and
                    // then y is doubled before normalizing. An offset of (1, 3) becomes (-1, 6),
                    // which is then scaled to MoveSpeed length.
                    if (Mathf.Abs(meat_cord2d.x) < Mathf.Abs(meat_cord2d.y))
                    {
                        meat_cord2d.x *= -1;
                    }
                    meat_cord2d.y *= 2;

                    meat_cord2d = meat_cord2d.normalized * this.monster.MoveSpeed;
                    this.monster.moveHandler.offset_x = meat_cord2d.x;
                    this.monster.moveHandler.offset_y = meat_cord2d.y;

                    // Within 0.4 (DistanceYHalf), the pet plays attack1 and stops seeking, but it
                    // keeps meat_supply, because EvtEatMeat consumes the meat afterwards through
                    // that field.
                    var dist = MyMath.DistanceYHalf(transform.position, meat_supply.transform.position);
                    if (dist < 0.4f)
                    {
                        anim.attack1();
                        isToEatMeat = false;
                    }
                }
            }
        }
        else
        {
            // While in the run state that attack starts, the pet moves along run_dir at 2.2 times
            // MoveSpeed until run_timer runs out. The pet then idles, and m_isCalculHardValue,
            // which was cleared when the charge began, is restored.
            if (!anim.isNotInState("run"))
            {
                //宠物正在冲刺，设置其速度为2.2倍速度
                var anim2d = run_dir * this.monster.MoveSpeed * 2.2f;
                this.monster.moveHandler.offset_x = anim2d.x;
                this.monster.moveHandler.offset_y = anim2d.y;
                if (this.monster.getDir() * anim2d.x < 0)
                {
                    this.monster.moveHandler.needTurn = true;
                }



                // 防止误杀小兵
                run_timer -= Time.deltaTime;
                if (run_timer < 0)
                {
                    anim.idle();
                    monster.m_isCalculHardValue = true;
                }

            }
            else if (this.attack_target == null)
            {
                if (!anim.isNotInState("idle") || !anim.isNotInState("move"))     //正在攻击和施法的时候不进行移动
                {
                    // Following uses two level-scaled thresholds: it starts beyond 2 + level and
                    // stops within 0.5 + 0.5 × level. At level 1 these are 3.0 and 1.0, so the pet
                    // does not flip between following and idling at a single boundary.
                    if (!this.isMoveToMaster)
                    {
                        anim.idle();

                        float dist2master = MyMath.DistanceYHalf(transform.position, master.transform.position);

                        if (dist2master > 2.0f + 1.0f * level)
                        {
                            isMoveToMaster = true;
                        }
                    }
                    else
                    {

                        var isMove = anim.move();
                        if (isMove)
                        {


                            var m_cord2d = (Vector2)(master.transform.position - transform.position);


                            // The vertical offset is doubled before normalizing, as in the
                            // approach to meat, which gives vertical gaps more weight in the
                            // resulting velocity.
                            m_cord2d.y *= 2;
                            m_cord2d = m_cord2d.normalized * this.monster.MoveSpeed;
                            this.monster.moveHandler.offset_x = m_cord2d.x;
                            this.monster.moveHandler.offset_y = m_cord2d.y;


                            if (this.monster.getDir() * m_cord2d.x < 0)
                            {
                                this.monster.moveHandler.needTurn = true;
                            }




                            float dist2master = MyMath.DistanceYHalf(transform.position, master.transform.position);

                            if (dist2master < 0.5f + 0.5f * level)
                            {
                                this.isMoveToMaster = false;
                            }
                        }

                    }


                    // Only pets that need meat to grow (eatMeat_2_grow above 0) and have no
                    // current meat scan the item layer. The scan takes the first active Chicken or
                    // Dumpling within 8 in child order, not the nearest one.
                    if (this.eatMeat_2_grow > 0 && meat_supply == null)
                    {
                        for (int i = 0; i < ddSystem.stageCtrl.cur_stage.item_layer.childCount; ++i)
                        {
                            var item = ddSystem.stageCtrl.cur_stage.item_layer.GetChild(i);

                            if (item != null && item.gameObject.activeSelf)
                            {
                                var supply = item.GetComponent<Supply>();

                                if (supply != null)
                                {
                                    if (supply.supplyType == Supply.SupplyType.Chicken || supply.supplyType == Supply.SupplyType.Dumpling)
                                    {
                                        var dist2meat = MyMath.DistanceYHalf(supply.transform.position, transform.position);

                                        if (dist2meat < 8.0f)
                                        {
                                            meat_supply = supply;
                                            isToEatMeat = true;
                                            break;
                                        }

                                    }
                                }

                            }

                        }
                    }
                }
            }

        }
    }




    /// <summary>
    /// An empty override, so nothing happens here when no target is found; the return to the master
    /// is handled in Update instead.
    /// </summary>
    protected override void notFoundTargetMove()
    {
    }




    /// <summary>
    /// 设置已进食肉食物数量
    /// </summary>
    /// <param name="num"></param>
    public void SetEatedMeatNum(int num)
    {
        // Overwrites the meal count that EvtEatMeat compares against eatMeat_2_grow.
        this.eatMeat_number = num;
    }





    /// <summary>
    /// 延迟复活宠物
    /// </summary>
    IEnumerator delayToRevive()
    {
        // After 2.5 s the pet is revived only if it is still in its dead animation, with hp
        // refilled and its noumenon collider re-enabled as a trigger. The flags are reset either
        // way, and isMoveToMaster sends the pet back toward its master.
        yield return new WaitForSeconds(2.5f);
        if (anim.IsInDeadAnim())
        {
            monster.SetIsAlive(true);

            monster.IsSyncPos = true;
            monster.isHadDead = false;
            monster.propertiesInspector.CurrentHp = monster.propertiesInspector.maxHp;
            anim.animator.CrossFade("born", 0.1f);
            transform.Find("noumenon").GetComponent<BoxCollider2D>().enabled = true;
            transform.Find("noumenon").GetComponent<BoxCollider2D>().isTrigger = true;
        }
        isEnemiesDie_2_recover = false;
        this.isMoveToMaster = true;      //浮而不动、恢复移动
    }





    /// <summary>
    /// 吃肉事件触发
    /// </summary>
    [DoNotRenameAttribute]
    void EvtEatMeat()
    {
        // Only the master client consumes the meat. Each meal increments eatMeat_number and the
        // master's BigEgg curValue, and when the count reaches eatMeat_2_grow (for example, the
        // third meal with eatMeat_2_grow 3) growth starts and isToGrowUp freezes Update.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }


        if (!this.monster.IsAlive)
        {
            return;
        }


        if (this.meat_supply != null && !this.meat_supply.isPickup)
        {
            this.meat_supply.isPickup = true;
            this.meat_supply.DestorySelf();
            this.meat_supply = null;
            this.eatMeat_number++;

            var egg = (Props)ddSystem.bagMgr.GetBagSystem(master.NetId).GetTreasureByType(Props.TreasureCategory.BigEgg);
            egg.curValue++;

            if (this.eatMeat_number >= eatMeat_2_grow)
            {
                this.isToGrowUp = true;
                StartCoroutine(this.growUp());
            }
        }
        // Cleared whether or not a meal happened, so the next Update's search, which needs
        // meat_supply to be null, can pick new meat.
        this.meat_supply = null;
    }



    /// <summary>
    /// 生长协同
    /// </summary>
    IEnumerator growUp()
    {
        // The larger pet is created before the half-second wait, so biggerObj normally exists by
        // the time EvtGrowUp needs it. If the pet is still alive, the owner also fires the BigEgg
        // passive trigger.
        this.CreateBiggerObj();
        yield return new WaitForSeconds(0.5f);
        if (monster.IsAlive)
        {
            anim.animator.Play("skill");

            if (this.master.IsOwner)
            {
                BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(this.master.NetId);
                PassivePropsTriggerSub.GetInstance().PassivePropsTrigger((Props)bagSystem.GetTreasureByType(Props.TreasureCategory.BigEgg));
            }
        }
    }


    /// <summary>
    /// 生长时创建的物体
    /// </summary>
    void CreateBiggerObj()
    {
        // Only the master client spawns the larger pet. It is created over the network with the
        // master's NetId in the token, parented beside this pet, given the same facing, started on
        // born, and given a level one higher; the master's BigEgg level also rises.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        var tok1 = new EntityToken();
        tok1.sync_view_id = master.NetId;


        // PhotonNetwork.Instantiate loads by prefab name, so bigger_one_prefab must be findable
        // under that name in Resources.
        var obj = PhotonNetwork.Instantiate(this.bigger_one_prefab.name, new Vector3(600, 600, 0), Quaternion.identity, 0, tok1.data);
        obj.transform.parent = this.transform.parent;
        obj.GetComponent<Entity>().changeDir(this.monster.getDir());
        obj.GetComponent<Animator>().Play("born");
        obj.GetComponent<AI_CharacterSummon_DinosaurA>().level++;

        // The larger pet starts at a fixed x and y with this pet's z; EvtGrowUp later moves it to
        // this pet's position.
        var pos = new Vector3(600, 600, 0);
        pos.z = this.transform.position.z;        //保持同层级(网络策划需求)
        obj.transform.position = pos;

        this.biggerObj = obj;

        var egg = (Props)ddSystem.bagMgr.GetBagSystem(this.master.NetId).GetTreasureByType(Props.TreasureCategory.BigEgg);
        egg.level++;
    }



    /// <summary>
    /// 生长动画帧事件 
    /// </summary>
    [DoNotRenameAttribute]
    void EvtGrowUp()
    {
        // On the master client this makes sure the larger pet exists, moves it onto this pet, and
        // then destroys this pet. During a stage change, the larger pet stays at its spawn point
        // and this pet is scaled to zero instead.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }


        if (biggerObj == null)
        {
            CreateBiggerObj();
        }


        //关卡切换过程会导致大体型宠物出现在屏幕异常的位置
        if (ddSystem.stageCtrl.IsStageChanging)
        {
            transform.localScale = Vector3.zero;
        }
        else if (null != biggerObj)
        {
            biggerObj.transform.position = this.transform.position;
        }


        monster.DestorySelf();
    }






    /// <summary>
    /// 关卡切换时重设位置
    /// </summary>
    void ResetPosAfterStageChange()
    {
        this.transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;


        if (ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay == null)
        {
            transform.position = ddSystem.stageCtrl.cur_stage.entry_way.transform.position;
        }
        else
        {
            transform.position = ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay.transform.position;
        }



        // Taken together, the pet ends on the last activated way. If there is none, it ends on the
        // entry way, shifted opposite to its inputToMove direction: LEFT gives +2 x, RIGHT gives
        // -2 x, DOWN gives +1.3 y, and UP gives -1.3 y.
        if (ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay == null)
        {
            StageWay inputWay = ddSystem.stageCtrl.cur_stage.entry_way;
            Vector3 offset = Vector3.zero;
            switch (inputWay.inputToMove)
            {
                case DIR.LEFT:
                    {
                        offset.x += 2;
                    }
                    break;
                case DIR.RIGHT:
                    {
                        offset.x -= 2;
                    }
                    break;
                case DIR.DOWN:
                    {
                        offset.y += 1.3f;
                    }
                    break;
                case DIR.UP:
                    {
                        offset.y -= 1.3f;
                    }
                    break;
            }
            transform.position = inputWay.transform.position + offset;
        }
        else
        {
            transform.position = ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay.transform.position;
        }


        // The pet faces the same way as the first hero in ddSystem.heros.
        var entity = (transform).GetComponent<Entity>();
        if (entity != null)
            entity.changeDir(ddSystem.heros[0].getDir());
    }

    /// <summary>
    /// 关卡 切换  时的重绑定操作
    /// </summary>
    /// <param name="obEvent"></param>
    public void onNotify(ObEvent obEvent)
    {
        // On StageChanged, an inactive pet is repositioned first, and then the targeting, eating,
        // growth, revive and follow flags are cleared. A dead pet is revived here; the owner also
        // fires the BigEgg passive and sends RpcReBorn to the other clients. Hp is refilled,
        // facing matches the master, and the boss check runs again after one second.
        if (transform == null)
        {
            return;
        }


        if (master == null)
        {
            return;
        }

        if (obEvent.type == ObEventType.StageChanged) //关卡切换
        {
            //从波动的地图回来时
            if (!gameObject.activeInHierarchy)
            {
                ResetPosAfterStageChange();
            }


            this.attack_target = null;  // 置空
            this.meat_supply = null;  //置空
            this.isToEatMeat = false;
            this.isToGrowUp = false;
            this.isEnemiesDie_2_recover = false;
            this.isMoveToMaster = false;


            if (!monster.IsAlive)
            {
                monster.IsAlive = true;
                monster.IsSyncPos = true;
                monster.isHadDead = false;
                anim.animator.CrossFade("born", 0.1f);
                transform.Find("noumenon").GetComponent<BoxCollider2D>().enabled = true;
                transform.Find("noumenon").GetComponent<BoxCollider2D>().isTrigger = true;

                if (this.master.IsOwner)
                {
                    BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(this.master.NetId);
                    PassivePropsTriggerSub.GetInstance().PassivePropsTrigger((Props)bagSystem.GetTreasureByType(Props.TreasureCategory.BigEgg));
                    photonView.RPC("RpcReBorn", PhotonTargets.Others);
                }
            }
            monster.propertiesInspector.CurrentHp = monster.propertiesInspector.maxHp;

            monster.changeDir(master.getDir());
            monster.moveHandler.needResetDir = true;

            StartCoroutine(delayConfirmBossBattle());
        }
    }

    /// <summary>
    /// Runs on the other clients when onNotify sends it, repeating the local revive steps. The
    /// BigEgg passive only fires where master.IsOwner holds.
    /// </summary>
    [PunRPC]
    void RpcReBorn()
    {
        monster.IsAlive = true;
        monster.IsSyncPos = true;
        monster.isHadDead = false;
        anim.animator.CrossFade("born", 0.1f);
        transform.Find("noumenon").GetComponent<BoxCollider2D>().enabled = true;
        transform.Find("noumenon").GetComponent<BoxCollider2D>().isTrigger = true;

        if (this.master.IsOwner)
        {
            BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(this.master.NetId);
            PassivePropsTriggerSub.GetInstance().PassivePropsTrigger((Props)bagSystem.GetTreasureByType(Props.TreasureCategory.BigEgg));
        }
    }




    /// <summary>
    /// Waits one second before looking for BossStageCtrl, so an object created shortly after the
    /// stage change is still found.
    /// </summary>
    IEnumerator delayConfirmBossBattle()
    {
        yield return new WaitForSeconds(1.0f);
        if (GameObject.Find("BossStageCtrl") != null)
        {
            isBossBattle = true;
        }
        else
        {
            isBossBattle = false;
        }
        Debug.Log("is boss battle         " + isBossBattle);
    }


    /// <summary>
    /// Unsubscribes from StageChangedSub; OnDestroy calls it, so a destroyed pet stops receiving
    /// onNotify.
    /// </summary>
    public void ClearSelfFromSub()
    {
        StageChangedSub.getSingleton().removeObserver(this);
    }

    void OnDestroy()
    {
        ClearSelfFromSub();
    }




    /// <summary>
    /// After the base reset, the pet targets whichever is nearer: the closest monster or the
    /// closest hero of another team, each within 8. If only one exists it is chosen, and if neither
    /// exists attack_target becomes null; a tie goes to the monster.
    /// </summary>
    protected override void resetTarget()
    {
        base.resetTarget();

        Transform target_monster = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.monster_layer, transform, 8f);
        Transform target_player = MyAI.getNearestTransformWtihOtherTeam(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 8f, this.monster.MyTeamType);

        if (target_monster == null) attack_target = target_player;
        else if (target_player == null) attack_target = target_monster;
        else
        {
            if (MyMath.Distance(transform.localPosition, target_monster.localPosition) > MyMath.Distance(transform.localPosition, target_player.localPosition)) attack_target = target_player;
            else attack_target = target_monster;
        }
    }




    /// <summary>
    /// Movement is skipped while eating, growing or charging. In kLoverTargetDistance mode a single
    /// roll of 0 to 9 is used: a 0 starts a 0.5 to 1.5 s rest and, being under 5, also an approach.
    /// The pet approaches when it is farther than 0.7, when the roll is under 5, or when no skill
    /// is ready; otherwise the move-away branch runs.
    /// </summary>
    protected override void move()
    {
        //吃肉、生长的时候不移动
        if (this.isToEatMeat || this.isToGrowUp)       //即目前去吃肉
        {
            return;
        }



        //若处于冲刺状态，可能是多次触发
        if (!anim.isNotInState("run"))
        {
            return;
        }

        base.move();

        if (m_moveType == kMoveType.kLoverTargetDistance)
        {
            int num = Random.Range(0, 10);

            if (num == 0)
            {
                beginRest(Random.Range(0.5f, 1.5f));
            }


            if (dist_2_target > 0.7f || num < 5 || !doSkill)
            {
                this.beginMoveToTargetYPrefered(Random.Range(1f, 2f), 5, 0.7f);
            }
            else
            {
                //执行冲刺技能
                this.beginMoveAwayTargetXAwayYNear(Random.Range(0.5f, 2.0f));
            }
        }


        //解除技能或者移动卡住
        //计算怪物自身的速度与怪物偏差速度
        if (monster.moveHandler.isBlock())
        {
            // A reported block overrides the chosen move with a 2 s block move.
            this.beginBlockMove(2.0f);
        }
    }




    /// <summary>
    /// Nothing happens while eating or growing, and after base.attack it returns during a charge.
    /// The branches in order are: attack0 when within AttackDis with a y gap under 0.2; a charge
    /// when a skill is ready, the target is farther than 2 and the y gap is under 0.7; or, in a
    /// boss battle while blocked, attack0 at any distance.
    /// </summary>
    protected override void attack()
    {
        //吃肉、生长的时候不移动
        if (this.isToEatMeat || this.isToGrowUp)       //即目前去吃肉
        {
            return;
        }


        base.attack();

        if (!anim.isNotInState("run"))
        {
            return;
        }


        if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 0.2f && anim.isCanAtk())
        {
            doAttack = false;

            //驯服宠物优化 攻击判定时转向
            this.turnToTarget();

            anim.attack0();
        }
        else if (doSkill && dist_2_target > 2f && diff_y_abs < 0.7f && anim.isCanSkill()) //执行冲撞技能
        {
            doSkill = false;
            anim.run();
            monster.DoAttack("run", false);
            // This is restored in Update when run_timer runs out.
            monster.m_isCalculHardValue = false;
            //冲刺方向矢量计算
            run_dir = (Vector2)(this.attack_target.position - this.transform.position);
            // When the vertical offset dominates, x is raised to |y| with x's sign (0 counts as
            // positive), then y is doubled and the vector normalized. An offset of (0.5, -2)
            // becomes (2, -4), giving a direction of about (0.45, -0.89).
            if (Mathf.Abs(run_dir.x) < Mathf.Abs(run_dir.y))
            {
                if (run_dir.x < 0f)
                {
                    run_dir.x = -Mathf.Abs(run_dir.y);
                }
                else
                {
                    run_dir.x = Mathf.Abs(run_dir.y);
                }
            }
            run_dir.y *= 2;
            run_dir = run_dir.normalized;



            //防止误杀小兵
            this.run_timer = Random.Range(1.0f, 2.0f);
        }
        else if (doAttack && this.isBossBattle && monster.moveHandler.isBlock())              //宠物会卡在hero的面前，由于宠物的更新判定在hero后面，导致宠物无法进入攻击判定区间
        {
            doAttack = false;

            //驯服宠物优化 攻击判定时转向
            this.turnToTarget();
            anim.attack0();


            Debug.Log("boss battle attack");
        }
    }

    /// <summary>
    /// These are set when attack starts a charge and read by Update while the run state lasts.
    /// </summary>
    float run_timer;
    Vector2 run_dir = Vector2.zero;
}

}
