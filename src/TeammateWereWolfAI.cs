/*
 * Drives a werewolf form for a teammate. Setup disables the teammate's own TeammateAI and runs
 * this AI in its place; WolfOver restarts the original AI on the master client. Init tunes melee
 * ranges, attack rate by stage level, a three-hit combo and a higher special-attack rate. Attack,
 * SpecialAttack and Move make the per-frame decisions against attack_target. A successful special
 * attack arms canEatBlood, so the next collision during the skill heals the teammate by a share of
 * the damage. StopAI also calls WolfAnimOver(3f) on the TeammateWereWolf.
 */
using UnityEngine;

namespace Solvenex
{
    public class TeammateWereWolfAI : TeammateAI
    {
        private TeammateAI teammate_ai;
        private TeammateWereWolf teammateWolf;

        private Vector2 spAtk_size;
        private GameStage stage;
        private bool canEatBlood = false;
        public TeammateWereWolfAI()
            : base()
        { }

        public override void Start()
        {
            // Random stop distance between 1.5 and 3, chosen per instance.
            notFoundTarget_stopDist = Random.Range(1.5f, 3f);
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            teammateWolf = GetComponent<TeammateWereWolf>();
            
            anim = GetComponent<TeammateWereWolfAnim>();
            stage = GameObject.Find("stage").GetComponent<GameStage>();
            teammateWolf.Setup(teammate);
            // The form's duration varies per instance: a duration of 10 becomes anything from 8 to
            // 12.
            teammateWolf.duration = Random.Range(teammateWolf.duration * 0.8f, teammateWolf.duration * 1.2f);
            teammate.GetComponent<Animator>().Play("idle",0,0);
            // Only the master client starts the AI here.
            if (PhotonNetwork.isMasterClient)
                StartAI();
        }

        public void Setup(Teammate t)
        {
            teammate = t;
            teammate_ai = teammate.GetComponent<TeammateAI>();
            // The teammate's normal AI stays off while this one controls it; WolfOver restarts it.
            teammate_ai.enabled = false;
            StartAI();
        }
        public HeroBase GetTeammate()
        {
            return teammate;
        }

        void WolfOver()
        {
            if (PhotonNetwork.isMasterClient)
                teammate_ai.StartAI();
        }

        public override void Update()
        {
            base.Update();
            // Once the stage reports all monsters killed, StopAI, and with it WolfAnimOver, is
            // called every frame.
            if (stage.isAllMonserKill)
            {
                StopAI();
            }
        }

        protected override void Init()
        {
            isInit = true;
            attack_size = new Vector2(2.0f, 0.5f);
            dashAttack_size = new Vector2(3f, 0.5f);

            spAtk_size = new Vector2(1.5f, 0.5f);

            isMeelWeapon = true;

            // Attacks speed up on higher stage levels: level 2 gives 1.7 - 0.4 = 1.3.
            attack_rate = 1.7f - (int)ddSystem.stageCtrl.level * 0.2f;
            teammate.MoveSpeed = 4.5f;
            //强制3连击
            max_comboTime = 3;

            //提升特殊攻击频率
            spAttack_rate = 4f;
        }

        public override void Attack()
        {
            base.Attack();

            // While the special attack's one-second preparation timer runs, no other attack
            // starts.
            if (doSpAttackPreparedTimer > 0)
                return;
            if (anim.isRuning())
            {
                // While running, an attack started within dashAttack_size.x of the target is the
                // dash attack.
                if (dist_2_target < dashAttack_size.x && anim.attackA())
                {
                    Debug.Log("dash atk");
                }
            }
            if (doAttack)
            {
                // Target box: within half of attack_size.y vertically (0.25) and within
                // attack_size.x horizontally (2).
                if (diff_y_abs < attack_size.y / 2f && diff_x_abs < attack_size.x)
                {
                    if (anim.attackA())
                    {
                        doAttack = false;
                        TurnToTarget();
                    }
                }
            }
            else
            {
                // When no normal attack is due, the special attack is tried instead.
                SpecialAttack();
            }
        }

        protected override void SpecialAttack()
        {
            base.SpecialAttack();

            if (!doSpAttack)
                return;
            // Needs the target within 1.5 horizontally and 0.25 vertically.
            if (dist_2_target < spAtk_size.x && diff_y_abs < spAtk_size.y / 2f)
            {
                if (anim.SP_Attack())
                {
                    doSpAttack = false;
                    // Holds movement through IsCanMove, and further attacks in Attack, for one
                    // second.
                    doSpAttackPreparedTimer = 1f;
                    TurnToTarget();

                    anim.SetBoolParament("sp_over", true);
                    anim.SetBoolParament("to_move", false);
                    // Arms the life steal for the next collision handled by attackCollided.
                    canEatBlood = true;
                }
            }
        }

        public override void ResetTarget()
        {
            base.ResetTarget();

            if (null == attack_target)
                attack_target = MyAI.getNearestTransform(monster_layer.transform, transform, 9f);

            // A random discovered monster within 3.5 takes priority; otherwise the nearest one
            // within 9 is used.
            Transform trans = MyAI.getRandomTransformDiscovered(monster_layer, transform, 3.5f);
            if (trans != null)
            {
                attack_target = trans;
            }
            else
            {
                attack_target = MyAI.getNearestTransform(monster_layer.transform, transform, 9f);
            }
        }

        //强制锁定目标，不再进行随机
        public void GetNearestTarget()
        {
            attack_target = MyAI.getNearestTransform(monster_layer.transform, transform, 9f);
        }

        protected override bool IsCanMove()
        {
            // Movement is also held while either the special-attack or the skill preparation timer
            // runs.
            return base.IsCanMove() && doSpAttackPreparedTimer <= 0 && doSkillPrepared_Timer <= 0f;
        }

        public override void Move()
        {
            base.Move();
            // A new move is chosen only when no move is running.
            if (m_moveType == MoveType.NONE)
            {
                // Roll of 0–99: 0–14 rests for 0.5–1 s, 15–79 picks a move by distance to the
                // target, and 80–99 uses the three-way approach. The crowd check below takes
                // priority over the roll.
                int randomNum = Random.Range(0, 100);
                // With three or more enemies within 3 units, the AI locks onto the nearest one and
                // moves away from it.
                if (AroundEnemyNum(monster_layer, 3f) >= 3)
                {
                    Debug.Log("away ");
                    GetNearestTarget();
                    float dis_x_min = transform.position.x - ddSystem.stageCtrl.cur_stage.camera_min_x;
                    float dis_x_max = transform.position.x - ddSystem.stageCtrl.cur_stage.camera_max_x;

                    float to_angle = transform.position.x - attack_target.transform.position.x;
  
                    // The last argument is true when the wolf is left of camera_min_x with the
                    // target to its right, or right of camera_max_x with the target to its left;
                    // otherwise it is false.
                    if (dis_x_min<0 && to_angle<0)
                    {
                        this.beginMoveAwayForTarget(Random.Range(1f, 2f), Random.Range(3f, 5f), Random.Range(0f,0.15f),true);
                    }
                    else if (dis_x_max>0 && to_angle>0)
                    {
                        this.beginMoveAwayForTarget(Random.Range(1f, 2f), Random.Range(3f, 5f), Random.Range(0f, 0.15f), true);
                    }
                    else
                        this.beginMoveAwayForTarget(Random.Range(1f, 2f), Random.Range(3f, 5f), Random.Range(0f, 0.15f), false);
                   
                }
                else if (randomNum < 15)
                    beginRest(Random.Range(0.5f, 1f));
                else if (randomNum < 80)
                {
                    // Distance bands: under 0.5 back off, under 3 close in or sidestep, farther
                    // away run at the target.
                    if (dist_2_target < 0.5f)
                    {
                        if (randomNum < 5)
                            beginMoveAwayForTarget(Random.Range(1f, 2f), Random.Range(3f, 5f), Random.Range(0f,0.15f),false);
                        else
                            beginMoveAwayTargetXAwayYNear(Random.Range(0.5f, 2f));
                    }
                    else if (dist_2_target < 3f)
                    {
                        if (isMeelWeapon)
                        {
                            if (doAttack)
                            {
                                // With an attack due, it closes in preferring to line up on y;
                                // otherwise it drifts away in x.
                                beginMoveToTargetYPrefered(3f, 5, 1.3f);
                            }
                            else
                            {
                                beginMoveAwayTargetXAwayYNear(Random.Range(0.5f, 1f));
                            }
                        }
                        else
                        {
                            beginMoveAwayTargetXAwayYNear(Random.Range(0.5f, 2f));
                        }
                    }
                    else
                    {
                        if (isMeelWeapon)
                        {
                            beginRunToTargetYPrefered(3f, 1.3f, 5);
                        }
                        else
                        {
                            beginMoveAroundForTargetOneSideAnotherWay(2f, Random.Range(4.5f, 7f),Random.Range(0f,0.15f));
                        }
                    }
                }
                else
                {
                    beginMoveToTargetThreeWay(3f, 2.5f);
                }
            }

            // Checked every frame, even while a move is running.
            if (teammate.moveHandler.isBlock())
                this.beginBlockMove(2f);
        }
        protected override void BeAttackedManyTimes()
        {
            Debug.Log("BeAttackedManyTimes");
            base.BeAttackedManyTimes();
            // Parsed as (!doAttack && !doSkill) || dist_2_target > attack_size.x, so the wolf
            // dodges unless it is busy attacking within reach of the target.
            if (!doAttack && !doSkill || dist_2_target > attack_size.x)
            {
                this.beginMoveAwayTargetYAwayXNear(Random.Range(0.5f, 1.5f), attack_size.x);
            }
        }
   

        void attackCollided()
        {
            if (!teammate.IsAlive)
                return;
            // Heals at most once per special attack: SpecialAttack sets canEatBlood and the heal
            // clears it.
            if (!canEatBlood)
                return;
            if (anim.IsDoingSkill())
            {
                DamageInfo damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

                // Integer math: damage 45 with a 30 percent rate gives 1350 / 100 = 13, and the
                // remainder is dropped.
                int recover_hp = damageInfo.damage * teammateWolf.wolf_special_attack_healing_percent / 100;//结算吸血

                teammate.propertiesInspector.CurrentHp += recover_hp;
                GameObject obj = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");

                // Parented to the wolf so the effect follows it, placed slightly forward on z.
                obj.transform.parent = transform;
                obj.transform.localPosition = new Vector3(0,0,-0.2f);

                teammate.DamageValueShow(recover_hp, false, Debuff.DebuffType.None);
                ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_supply.ToString(), false, false, true);
                canEatBlood = false;
            }
        }

        public override void StopAI()
        {
            base.StopAI();

            teammateWolf.WolfAnimOver(3f);
        }
    }
}
