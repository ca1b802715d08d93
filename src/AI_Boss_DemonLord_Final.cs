/*
 * Drives the final demon lord boss, a body with two separately animated hands, as a
 * Photon-networked Unity component. Every active client keeps the hands' DamageInfo in step with
 * their animation states. Only the master client picks a random living hero, ticks the per-attack
 * cooldowns and starts attacks chosen by the target's height zone and horizontal distance. A
 * shared one-second doAtk_timer lets only one attack begin at a time. Hand charges are mirrored to
 * the other clients by RPC, and explosion waves are broadcast to all clients, the top-smash one
 * with a seed that fixes its random pattern. The Evt methods spawn bullets and explosions, switch
 * the hands into smash states and run the death sequence, which locks input, drops souls, and
 * later restores input and moves the exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class AI_Boss_DemonLord_Final : BossAI
    {
        private enum BossState
        {
            Idle,
            Atk
        }

        /// <summary>
        /// Left hand. Its Animator plays the top charge (attack0) and the top smash (attack1), and
        /// UpdateHandDamageInfo retunes its DamageInfo for each.
        /// </summary>
        public GameObject lHand_obj;
        /// <summary>
        /// Right hand. It has the same two states, used for the bottom charge and the wide bottom
        /// smash.
        /// </summary>
        public GameObject rHand_obj;


        /// <summary>
        /// Targets above this marker's y count as the top zone in UpdateAtk. Targets above
        /// boss_atk_bottom_p but not above this one count as middle, and the rest as bottom.
        /// </summary>
        public Transform boss_atk_top_p;
        public Transform boss_atk_bottom_p;

        private DDSystem ddSystem;

        private MonsterAnim monsterAnim;

        private Monster monster;

        private Animator lHand_animator;

        private Animator rHand_animator;

        private DamageInfo lHand_damage_info;

        private DamageInfo rHand_damage_info;

        private DamageInfo body_damage_info;


        /// <summary>
        /// Gates everything in Update past the hand damage refresh. BeginDelay sets it four seconds
        /// after it is started.
        /// </summary>
        [NonSerialized]
        public bool isBegin;

        /// <summary>
        /// Latch so that ChangeBossUI runs once, on the first frame after the body leaves its born
        /// state.
        /// </summary>
        private bool isChangeBossUI;

        /// <summary>
        /// Latched on the first frame the monster is found dead, so the die animations and the soul
        /// drop start only once.
        /// </summary>
        private bool isBossDie;

        /// <summary>
        /// Each hand's full-path state hash from the previous frame, so hand damage values are
        /// rewritten only when a hand enters a new state.
        /// </summary>
        private int last_lHand_action_hash;

        private int last_rHand_action_hash;

        /// <summary>
        /// Passed to each spawned bullet as its born_height.
        /// </summary>
        private float bullet_start_height = 3f;

        /// <summary>
        /// Each attack has an interval (its cooldown) and a timer counting down. An attack may
        /// start only once its timer is at or below zero, and starting it resets the timer to the
        /// interval.
        /// </summary>
        private float atk_charge_top_interval;

        private float atk_charge_top_timer;

        private float atk_smash_top_interval;

        private float atk_smash_top_timer;

        private float atk_charge_middle_interval;

        private float atk_charge_middle_timer;

        private float atk_bullet_middle_interval;

        private float atk_bullet_middle_timer;

        private float atk_charge_bottom_interval;

        private float atk_charge_bottom_timer;

        private float atk_smash_bottom_interval;

        private float atk_smash_bottom_timer;

        /// <summary>
        /// Global lockout shared by all six attacks. Any attack sets it to one second, and while it
        /// is positive no other attack can start. Once it drops below zero it also triggers a new
        /// target pick.
        /// </summary>
        private float doAtk_timer;


        /// <summary>
        /// Multipliers on propertiesInspector.attack. With attack 100 the int cast gives 85 top
        /// charge, 90 top smash, 70 bullet, 85 bottom charge, 110 bottom smash and 75 per
        /// explosion.
        /// </summary>
        private float atk_charge_top_damage_factor;

        private float atk_smash_top_damage_factor;

        private float atk_bullet_middle_damage_factor;

        private float atk_charge_bottom_damage_factor;

        private float atk_smash_bottom_damage_factor;

        private float atk_evil_explosion_damage_factor;



        /// <summary>
        /// Scratch list, cleared and refilled with living heroes each time a new target is picked.
        /// </summary>
        private List<Creature> atk_suit_targets;

        /// <summary>
        /// Current target. The master copies its position into monster.ExtraObj_Attack_pos every
        /// frame, and that position aims bullets and top-smash explosions.
        /// </summary>
        private Transform atk_target;


        public GameObject bullet_prefab;

        /// <summary>
        /// EvtDie disables every BoxCollider2D under this object and the wall collider, and enables
        /// skull_move_collider.
        /// </summary>
        public GameObject common_move_collider_obj;

        public GameObject wall_collider_obj;


        public BoxCollider2D skull_move_collider;

        /// <summary>
        /// Activated by EvtDieOver when the death sequence ends.
        /// </summary>
        public GameObject way_tip_effect_obj;

        /// <summary>
        /// Set by EvtDieOver so that OnDestroy does not run it a second time.
        /// </summary>
        private bool isEvtDieOver;

        public Animator screen_cover;

        /// <summary>
        /// Fetched in Awake so both references exist before Start and Update use them.
        /// </summary>
        private void Awake()
        {
            monsterAnim = GetComponent<MonsterAnim>();
            monster = GetComponent<Monster>();
        }

        /// <summary>
        /// Caches the hands, the system and the three damage objects, then sets the attack
        /// cooldowns, first timers and damage factors before the fight.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            lHand_animator = lHand_obj.GetComponent<Animator>();
            rHand_animator = rHand_obj.GetComponent<Animator>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            lHand_damage_info = lHand_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            rHand_damage_info = rHand_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            body_damage_info = base.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // A lone hero gets slightly longer cooldowns. With two or more heroes the charge
            // intervals drop to 5 seconds and the bottom smash to 2.5.
            if (ddSystem.heros.Count == 1)
            {
                atk_charge_top_interval = 5.5f;
                atk_smash_top_interval = 3f;
                atk_charge_middle_interval = 5.5f;
                atk_bullet_middle_interval = 4f;
                atk_charge_bottom_interval = 5.5f;
                atk_smash_bottom_interval = 3f;
            }
            else
            {
                atk_charge_top_interval = 5f;
                atk_smash_top_interval = 3f;
                atk_charge_middle_interval = 5f;
                atk_bullet_middle_interval = 4f;
                atk_charge_bottom_interval = 5f;
                atk_smash_bottom_interval = 2.5f;
            }
            // The game setting scales every cooldown. For example, a 5.5-second interval with
            // CD_Interval 0.8 becomes 4.4.
            atk_charge_top_interval *= GameSettingMgr.singleton.CD_Interval;
            atk_smash_top_interval *= GameSettingMgr.singleton.CD_Interval;
            atk_charge_middle_interval *= GameSettingMgr.singleton.CD_Interval;
            atk_bullet_middle_interval *= GameSettingMgr.singleton.CD_Interval;
            atk_charge_bottom_interval *= GameSettingMgr.singleton.CD_Interval;
            atk_smash_bottom_interval *= GameSettingMgr.singleton.CD_Interval;
            // First timers are drawn between one second and the full interval. This keeps the six
            // attacks from all becoming ready together, and none can fire before one second of
            // ticking.
            atk_charge_top_timer = UnityEngine.Random.Range(1f, atk_charge_top_interval);
            atk_smash_top_timer = UnityEngine.Random.Range(1f, atk_smash_top_interval);
            atk_charge_middle_timer = UnityEngine.Random.Range(1f, atk_charge_middle_interval);
            atk_bullet_middle_timer = UnityEngine.Random.Range(1f, atk_bullet_middle_interval);
            atk_charge_bottom_timer = UnityEngine.Random.Range(1f, atk_charge_bottom_interval);
            atk_smash_bottom_timer = UnityEngine.Random.Range(1f, atk_smash_bottom_interval);
            atk_charge_top_damage_factor = 0.85f;
            atk_smash_top_damage_factor = 0.9f;
            atk_bullet_middle_damage_factor = 0.7f;
            atk_charge_bottom_damage_factor = 0.85f;
            atk_smash_bottom_damage_factor = 1.1f;
            atk_evil_explosion_damage_factor = 0.75f;
            atk_suit_targets = new List<Creature>();
            // Nightmare shortens the intervals after the first timers were drawn, so it only
            // affects reloads. A 5.5-second charge becomes 3.85 seconds and a 3-second smash
            // becomes 1.8.
            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                atk_charge_top_interval = atk_charge_top_interval * 0.7f;
                atk_charge_middle_interval = atk_charge_middle_interval * 0.7f;
                atk_charge_bottom_interval = atk_charge_bottom_interval * 0.7f;
                atk_bullet_middle_interval = atk_bullet_middle_interval * 0.7f;
                atk_smash_top_interval = atk_smash_top_interval * 0.6f;
                atk_smash_bottom_interval = atk_smash_bottom_interval * 0.6f;
            }
            // All three parts start from the beginning of their unactivated state.
            GetComponent<Animator>().Play("unactivated", 0, 0f);
            lHand_animator.Play("unactivated", 0, 0f);
            rHand_animator.Play("unactivated", 0, 0f);
        }

        /// <summary>
        /// Sets isBegin after four seconds, letting Update go past its early return.
        /// </summary>
        private IEnumerator BeginDelay()
        {
            yield return new WaitForSeconds(4f);
            isBegin = true;
            Debug.Log("boss p2 begin");
        }

        
        /// <summary>
        /// Runs in a fixed order. First, every active client refreshes hand damage. Then it waits
        /// for isBegin and for the body to leave born, swaps the boss UI once and handles death
        /// once. Otherwise the AI runs on the master client only.
        /// </summary>
        private void Update()
        {
            if (!photonView.isActived)
            {
                return;
            }
            // Runs before the isBegin gate, so hand damage matches the hand animations on every
            // client, including non-masters and before the fight begins.
            UpdateHandDamageInfo();
            if (!isBegin)
            {
                return;
            }
            if (!monsterAnim.isNotInState("born"))
            {
                return;
            }
            if (!isChangeBossUI)
            {
                isChangeBossUI = true;
                ChangeBossUI();
            }
            if (isBossDie)
            {
                return;
            }
            // Death is detected by polling IsAlive. The isBossDie latch above makes this branch
            // run once.
            if (!monster.IsAlive)
            {
                isBossDie = true;
                GetComponent<Animator>().Play("die", 0, 0f);
                lHand_animator.Play("die", 0, 0f);
                rHand_animator.Play("die", 0, 0f);
                // The null checks let the death path continue when the noumenon or its collider is
                // missing.
                if (null != monster.NoumenonTransform)
                {
                    BoxCollider2D component = monster.NoumenonTransform.GetComponent<BoxCollider2D>();
                    if (null != component)
                    {
                        component.enabled = false;
                        component.isTrigger = false;
                    }
                }
                StartCoroutine(dropSoulDelay());
            }
            else if (PhotonNetwork.isMasterClient)
            {
                UpdateAtk();
                UpdatePreventPlayerRight();
                if (null != atk_target)
                {
                    // Refreshed every frame, so bullets and explosions aim at where the target is
                    // now, not where it stood when chosen.
                    monster.ExtraObj_Attack_pos = atk_target.position;
                }
            }
        }


        /// <summary>
        /// Rewrites a hand's DamageInfo only on the frame its state hash changes, so each entry
        /// into attack0 or attack1 sets the values once. Example: with attack 100, the left charge
        /// deals 85 with width 1.2, and the right smash deals 110 with width 8.
        /// </summary>
        private void UpdateHandDamageInfo()
        {
            AnimatorStateInfo currentAnimatorStateInfo = lHand_animator.GetCurrentAnimatorStateInfo(0);
            AnimatorStateInfo currentAnimatorStateInfo2 = rHand_animator.GetCurrentAnimatorStateInfo(0);
            if (last_lHand_action_hash != currentAnimatorStateInfo.fullPathHash)
            {
                // On the left hand, attack0 is the top charge and attack1 is the top smash.
                if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack0"))
                {
                    lHand_damage_info.damage = (int)((float)monster.propertiesInspector.attack * atk_charge_top_damage_factor);
                    lHand_damage_info.hard_value = 25;
                    lHand_damage_info.damage_width = 1.2f;
                    lHand_damage_info.back_dis = 0.5f;
                    lHand_damage_info.fell_dowm_dis = 1f;
                }
                else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack1"))
                {
                    lHand_damage_info.damage = (int)((float)monster.propertiesInspector.attack * atk_smash_top_damage_factor);
                    lHand_damage_info.hard_value = 25;
                    lHand_damage_info.damage_width = 1f;
                    lHand_damage_info.back_dis = 0.5f;
                    lHand_damage_info.fell_dowm_dis = 1.5f;
                }
            }
            if (last_rHand_action_hash != currentAnimatorStateInfo2.fullPathHash)
            {
                // On the right hand, attack0 is the bottom charge and attack1 is the bottom smash.
                if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.attack0"))
                {
                    rHand_damage_info.damage = (int)((float)monster.propertiesInspector.attack * atk_charge_bottom_damage_factor);
                    rHand_damage_info.hard_value = 25;
                    rHand_damage_info.damage_width = 1.2f;
                    rHand_damage_info.back_dis = 0.5f;
                    rHand_damage_info.fell_dowm_dis = 1f;
                }
                else if (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.attack1"))
                {
                    rHand_damage_info.damage = (int)((float)monster.propertiesInspector.attack * atk_smash_bottom_damage_factor);
                    rHand_damage_info.hard_value = 25;
                    rHand_damage_info.damage_width = 8f;
                    rHand_damage_info.back_dis = 0.5f;
                    rHand_damage_info.fell_dowm_dis = 1.5f;
                }
            }
            // Stored every frame, even when no attack state was entered. Going back to idle and
            // into the same attack again therefore counts as a new entry.
            last_lHand_action_hash = currentAnimatorStateInfo.fullPathHash;
            last_rHand_action_hash = currentAnimatorStateInfo2.fullPathHash;
        }
        

        /// <summary>
        /// Waits five seconds after death, then scatters souls around a point 1.2 left of and 0.8
        /// below the boss. Items are unlocked one second later.
        /// </summary>
        private IEnumerator dropSoulDelay()
        {
            yield return new WaitForSeconds(5f);
            Vector3 soul_p = transform.position;
            soul_p.x -= 1.2f;
            soul_p.y -= 0.8f;
            // Each of the m_dropSoulNum souls rolls 0 to 99 against m_dropSoulProb, so the
            // probability acts as a percent. A value of 40 gives each soul a 40% chance.
            if (PhotonNetwork.isMasterClient && monster.m_dropSoulNum != 0)
            {
                for (int i = 0; i < monster.m_dropSoulNum; i++)
                {
                    int num = UnityEngine.Random.Range(0, 100);
                    if (num < monster.m_dropSoulProb)
                    {
                        Soul soul = ddSystem.soulMgr.GetSoul();
                        Vector3 position = soul_p;
                        position.x += UnityEngine.Random.Range(-1f, 1f);
                        position.y += UnityEngine.Random.Range(-0.5f, 0.5f);
                        soul.transform.position = position;
                        soul.gameObject.SetActive(true);
                        DropEntity component = soul.GetComponent<DropEntity>();
                        float rh = UnityEngine.Random.Range(-6f, 6f);
                        float rv = UnityEngine.Random.Range(-3f, 3f);
                        component.Drop(rh, rv, position);
                    }
                }
            }
            if (PhotonNetwork.isMasterClient && monster.m_dropSoulNum != 0)
            {
                // Big souls get no roll; exactly m_dropBigSoulNum of them are spawned.
                for (int j = 0; j < monster.m_dropBigSoulNum; j++)
                {
                    Soul bigSoul = ddSystem.soulMgr.GetBigSoul();
                    Vector3 position2 = soul_p;
                    position2.x += UnityEngine.Random.Range(-1f, 1f);
                    position2.y += UnityEngine.Random.Range(-0.5f, 0.5f);
                    bigSoul.transform.position = position2;
                    bigSoul.gameObject.SetActive(true);
                    DropEntity component2 = bigSoul.GetComponent<DropEntity>();
                    float rh = UnityEngine.Random.Range(-6f, 6f);
                    float rv = UnityEngine.Random.Range(-3f, 3f);
                    component2.Drop(rh, rv, position2);
                }
            }
            yield return new WaitForSeconds(1f);
            monster.ItemUnLock();
        }

        /// <summary>
        /// Points the boss stage controller and the boss UI at this monster alone, and sets the
        /// stage's boss_die_recover_input_timer to five seconds.
        /// </summary>
        private void ChangeBossUI()
        {
            BossStageCtrl component = GameObject.Find("BossStageCtrl").GetComponent<BossStageCtrl>();
            List<Monster> list = new List<Monster>();
            list.Add(monster);
            UIMgr component2 = GameObject.Find("UI_Root").GetComponent<UIMgr>();
            component.ChanegBoss(list);
            component2.bossUICtrl.ChangeBoss(list);
            component.boss_die_recover_input_timer = 5f;
        }
        

        /// <summary>
        /// When the global lockout has expired, a random living hero is drawn from the stage's hero
        /// layer. The lockout stays negative until an attack starts, so the target is redrawn every
        /// frame until one does. With no living hero the method returns and no cooldown ticks.
        /// </summary>
        private void UpdateAtk()
        {
            doAtk_timer -= Time.deltaTime;
            if (doAtk_timer < 0f)
            {
                atk_target = null;
                atk_suit_targets.Clear();
                for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
                {
                    Transform child = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i);
                    if (null != child)
                    {
                        Creature component = child.GetComponent<Creature>();
                        if (null != component && component.IsAlive)
                        {
                            atk_suit_targets.Add(component);
                        }
                    }
                }
                if (atk_suit_targets.Count == 0)
                {
                    return;
                }
                atk_target = atk_suit_targets[UnityEngine.Random.Range(0, atk_suit_targets.Count)].transform;
                if (null == atk_target)
                {
                    return;
                }
            }
            // Which attacks can progress depends on the three animators. If all three are idle,
            // any attack can start. If the body is idle while a hand is charging, only the middle
            // follow-ups can start.
            AnimatorStateInfo currentAnimatorStateInfo = monsterAnim.animator.GetCurrentAnimatorStateInfo(0);
            AnimatorStateInfo currentAnimatorStateInfo2 = lHand_animator.GetCurrentAnimatorStateInfo(0);
            AnimatorStateInfo currentAnimatorStateInfo3 = rHand_animator.GetCurrentAnimatorStateInfo(0);
            if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") && currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.idle") && currentAnimatorStateInfo3.fullPathHash == Animator.StringToHash("Base Layer.idle"))
            {
                // Cooldowns tick only while all three parts are idle, so time spent attacking does
                // not count toward the next attack.
                atk_charge_top_timer -= Time.deltaTime;
                atk_smash_top_timer -= Time.deltaTime;
                atk_charge_middle_timer -= Time.deltaTime;
                atk_bullet_middle_timer -= Time.deltaTime;
                atk_charge_bottom_timer -= Time.deltaTime;
                atk_smash_bottom_timer -= Time.deltaTime;
                if (doAtk_timer < 0f)
                {
                    // Zone choice example: with markers at y 2 and y -1, a target at y 3 is top, a
                    // target at y 0 is middle and a target at y -2 is bottom.
                    if (atk_target.position.y > boss_atk_top_p.position.y)
                    {
                        UpdateAtkTop();
                    }
                    else if (atk_target.position.y > boss_atk_bottom_p.position.y)
                    {
                        UpdateAtkMiddle();
                    }
                    else
                    {
                        UpdateAtkBottom();
                    }
                }
            }
            else if (currentAnimatorStateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") && (currentAnimatorStateInfo2.fullPathHash == Animator.StringToHash("Base Layer.attack0") || currentAnimatorStateInfo3.fullPathHash == Animator.StringToHash("Base Layer.attack0")))
            {
                atk_charge_middle_timer -= Time.deltaTime;
                atk_bullet_middle_timer -= Time.deltaTime;
                if (doAtk_timer < 0f)
                {
                    float num = Mathf.Abs(base.transform.position.x - atk_target.position.x);
                    // Beyond 8 units the bullet is tried first and the middle charge is the
                    // fallback. At 8 units or closer, only the middle charge is tried.
                    if (num > 8f)
                    {
                        UpdateMiddleBullet();
                        UpdateMiddleCharge();
                    }
                    else
                    {
                        UpdateMiddleCharge();
                    }
                }
            }
        }

        /// <summary>
        /// The Update* attack calls form a priority list. Each returns at once if the lockout is
        /// set or its own cooldown is not done, so the first ready attack in the list fires and the
        /// rest do nothing this frame. The coin flip decides which of the first two gets priority.
        /// </summary>
        private void UpdateAtkTop()
        {
            float num = Mathf.Abs(base.transform.position.x - atk_target.position.x);
            // A target more than 6 units away horizontally gets the bullet as an option. A nearer
            // target gets the top charge or the top smash.
            if (num > 6f)
            {
                int num2 = UnityEngine.Random.Range(0, 2);
                if (num2 == 0)
                {
                    UpdateTopCharge();
                    UpdateMiddleBullet();
                }
                else
                {
                    UpdateMiddleBullet();
                    UpdateTopCharge();
                }
                UpdateTopSmash();
                return;
            }
            int num3 = UnityEngine.Random.Range(0, 2);
            if (num3 == 0)
            {
                UpdateTopCharge();
                UpdateTopSmash();
            }
            else
            {
                UpdateTopSmash();
                UpdateTopCharge();
            }
        }

        /// <summary>
        /// Far targets get the middle charge or the bullet, then the top smash. Near targets above
        /// world y 0 try the top smash before the bottom smash, and near targets at or below y 0
        /// try them the other way round.
        /// </summary>
        private void UpdateAtkMiddle()
        {
            float num = Mathf.Abs(base.transform.position.x - atk_target.position.x);
            if (num > 6f)
            {
                int num2 = UnityEngine.Random.Range(0, 2);
                if (num2 == 0)
                {
                    UpdateMiddleCharge();
                    UpdateMiddleBullet();
                }
                else
                {
                    UpdateMiddleBullet();
                    UpdateMiddleCharge();
                }
                UpdateTopSmash();
            }
            else if (atk_target.position.y > 0f)
            {
                int num3 = UnityEngine.Random.Range(0, 2);
                if (num3 == 0)
                {
                    UpdateMiddleCharge();
                    UpdateTopSmash();
                }
                else
                {
                    UpdateTopSmash();
                    UpdateMiddleCharge();
                }
                UpdateBottomSmash();
            }
            else
            {
                int num4 = UnityEngine.Random.Range(0, 2);
                if (num4 == 0)
                {
                    UpdateMiddleCharge();
                    UpdateBottomSmash();
                }
                else
                {
                    UpdateBottomSmash();
                    UpdateMiddleCharge();
                }
                UpdateTopSmash();
            }
        }

        /// <summary>
        /// The bottom zone follows the top zone's pattern with the right hand's charge, and the top
        /// smash is always the last fallback.
        /// </summary>
        private void UpdateAtkBottom()
        {
            float num = Mathf.Abs(base.transform.position.x - atk_target.position.x);
            if (num > 6f)
            {
                int num2 = UnityEngine.Random.Range(0, 2);
                if (num2 == 0)
                {
                    UpdateBottomCharge();
                    UpdateMiddleBullet();
                }
                else
                {
                    UpdateMiddleBullet();
                    UpdateBottomCharge();
                }
                UpdateTopSmash();
                return;
            }
            int num3 = UnityEngine.Random.Range(0, 2);
            if (num3 == 0)
            {
                UpdateBottomCharge();
                UpdateBottomSmash();
            }
            else
            {
                UpdateBottomSmash();
                UpdateBottomCharge();
            }
            UpdateTopSmash();
        }

        /// <summary>
        /// The top charge plays on the left hand directly, so it is sent to the other clients by
        /// RPC. The three body attacks go through monsterAnim instead.
        /// </summary>
        private void UpdateTopCharge()
        {
            if (doAtk_timer > 0f || atk_charge_top_timer > 0f)
            {
                return;
            }
            doAtk_timer = 1f;
            atk_charge_top_timer = atk_charge_top_interval;
            lHand_animator.CrossFade("attack0", 0.1f);
            // PhotonTargets.Others skips the master, which already crossfaded locally above.
            photonView.RPC("RpcUpdateTopCharge", PhotonTargets.Others);
        }

        [PunRPC]
        private void RpcUpdateTopCharge()
        {
            lHand_animator.CrossFade("attack0", 0.1f);
        }

        /// <summary>
        /// Body attack2 begins the top smash. The hand's own smash follows when EvtDoSmashTop
        /// switches it to attack1.
        /// </summary>
        private void UpdateTopSmash()
        {
            if (doAtk_timer > 0f || atk_smash_top_timer > 0f)
            {
                return;
            }
            doAtk_timer = 1f;
            atk_smash_top_timer = atk_smash_top_interval;
            monsterAnim.attack2();
        }

        /// <summary>
        /// Body attack0 is the middle charge, whose explosions EvtChargeMiddleExplosion spawns.
        /// </summary>
        private void UpdateMiddleCharge()
        {
            if (doAtk_timer > 0f || atk_charge_middle_timer > 0f)
            {
                return;
            }
            doAtk_timer = 1f;
            atk_charge_middle_timer = atk_charge_middle_interval;
            monsterAnim.attack0();
        }

        /// <summary>
        /// Body attack1 is the bullet attack, fired through EvtBulletMiddleCast.
        /// </summary>
        private void UpdateMiddleBullet()
        {
            if (doAtk_timer > 0f || atk_bullet_middle_timer > 0f)
            {
                return;
            }
            doAtk_timer = 1f;
            atk_bullet_middle_timer = atk_bullet_middle_interval;
            monsterAnim.attack1();
        }

        private void UpdateBottomCharge()
        {
            if (doAtk_timer > 0f || atk_charge_bottom_timer > 0f)
            {
                return;
            }
            doAtk_timer = 1f;
            atk_charge_bottom_timer = atk_charge_bottom_interval;
            rHand_animator.CrossFade("attack0", 0.1f);
            photonView.RPC("RpcUpdateBottomCharge", PhotonTargets.Others);
        }

        [PunRPC]
        private void RpcUpdateBottomCharge()
        {
            rHand_animator.CrossFade("attack0", 0.1f);
        }

        /// <summary>
        /// Body attack3 begins the bottom smash, which EvtDoSmashBottom hands to the right hand.
        /// </summary>
        private void UpdateBottomSmash()
        {
            if (doAtk_timer > 0f || atk_smash_bottom_timer > 0f)
            {
                return;
            }
            doAtk_timer = 1f;
            atk_smash_bottom_timer = atk_smash_bottom_interval;
            monsterAnim.attack3();
        }

        /// <summary>
        /// Only the master starts the wave. It sends it to all clients, itself included, so every
        /// client runs the same coroutine.
        /// </summary>
        [DoNotRename]
        private void EvtChargeMiddleExplosion()
        {
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("OnEventChargeMiddleExplosion", PhotonTargets.All, UnityEngine.Random.Range(-2147483647, 2147483646));
            }
        }

        [PunRPC]
        protected void OnEventChargeMiddleExplosion(int seed)
        {
            StartCoroutine(EumeratorChargeMiddleExplosion(seed));
        }

        /// <summary>
        /// Builds 30 points in 10 columns of 3 rows, stepping 1.5 units left from 2 units left of
        /// the boss (x offsets -2 to -15.5), and detonates one column at a time. The pause between
        /// columns starts at 0.33 seconds and shrinks by 0.02 each time, down to 0.17 before the
        /// last column, so the wave speeds up and its pauses total 2.25 seconds.
        /// </summary>
        private IEnumerator EumeratorChargeMiddleExplosion(int seed)
        {
            List<Vector3> explosion_list = new List<Vector3>();
            for (int i = 0; i < 10; i++)
            {
                explosion_list.Add(new Vector3(-2f - (float)i * 1.5f, 0.3f));
                explosion_list.Add(new Vector3(-2f - (float)i * 1.5f, -0.5f));
                explosion_list.Add(new Vector3(-2f - (float)i * 1.5f, -1.3f));
            }
            // Damage is computed once, when the wave starts.
            int e_damage = (int)((float)monster.propertiesInspector.attack * atk_evil_explosion_damage_factor);
            float wait_time = 0.33f;
            for (int i2 = 0; i2 < explosion_list.Count; i2++)
            {
                // Every third point begins a new column. The first column starts without waiting.
                if (i2 != 0 && i2 % 3 == 0)
                {
                    yield return new WaitForSeconds(wait_time);
                    wait_time -= 0.02f;
                }
                // Offsets are added to the boss position at each spawn, so later columns follow
                // the boss if it has moved.
                BornDemonExplosion(explosion_list[i2] + base.transform.position, e_damage);
            }
            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// Aims at ExtraObj_Attack_pos with a jitter of -2.5 to 2 in x and -0.5 to 0.5 in y, and
        /// launches from the body's damage object.
        /// </summary>
        [DoNotRename]
        private void EvtBulletMiddleCast()
        {
            Vector3 extraObj_Attack_pos = monster.ExtraObj_Attack_pos;
            extraObj_Attack_pos.x += UnityEngine.Random.Range(-2.5f, 2f);
            extraObj_Attack_pos.y += UnityEngine.Random.Range(-0.5f, 0.5f);
            BornBullet(body_damage_info.transform.position, extraObj_Attack_pos);
        }

        /// <summary>
        /// Spawns a bullet under the stage's temp_objs_layer. It faces right when t_pos.x is
        /// greater than the spawn x, and left otherwise, equal x included. It then gets its target,
        /// start height, speed 10 and damage.
        /// </summary>
        private void BornBullet(Vector3 born_pos, Vector3 t_pos)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(bullet_prefab);
            gameObject.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            gameObject.transform.position = born_pos;
            Entity component = gameObject.GetComponent<Entity>();
            if (t_pos.x > gameObject.transform.position.x)
            {
                component.changeDir(1);
            }
            else
            {
                component.changeDir(-1);
            }
            Anim_MagicCrystal_Bullet component2 = gameObject.GetComponent<Anim_MagicCrystal_Bullet>();
            component2.SendMessage("MsgSetupAttackPos", t_pos);
            component2.born_height = bullet_start_height;
            component2.speed = 10f;
            DamageInfo component3 = gameObject.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            component3.tag = "eDamage_collider";
            // With attack 100, the bullet deals 70.
            component3.damage = (int)((float)monster.propertiesInspector.attack * atk_bullet_middle_damage_factor);
        }

        /// <summary>
        /// Switches the left hand into attack1, which UpdateHandDamageInfo sets up with top-smash
        /// damage.
        /// </summary>
        [DoNotRename]
        private void EvtDoSmashTop()
        {
            lHand_animator.CrossFade("attack1", 0.1f);
        }

        [DoNotRename]
        private void EvtDoSmashBottom()
        {
            rHand_animator.CrossFade("attack1", 0.1f);
        }

        /// <summary>
        /// Public because the left hand's component forwards its smash event here. Only the master
        /// sends the broadcast.
        /// </summary>
        public void EvtTopSmashExplosion()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            photonView.RPC("OnEventTopSmashExplosion", PhotonTargets.All, UnityEngine.Random.Range(-2147483647, 2147483646));
        }

        [PunRPC]
        protected void OnEventTopSmashExplosion(int seed)
        {
            // Seeding Unity's shared random state with the master's seed makes every client roll
            // the same explosion pattern. It also resets the global sequence that all other random
            // calls draw from.
            UnityEngine.Random.InitState(seed);
            int num = (int)((float)monster.propertiesInspector.attack * atk_evil_explosion_damage_factor);
            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Normal)
            {
                // Normal mode scans a 17 by 6 grid of world positions, x from -2 to 14 and y from
                // -3 to 2. Each cell is kept on a 50% roll if MyMath.DistanceYHalf to the target
                // is under 6.
                for (int i = -2; i < 15; i++)
                {
                    for (int j = -3; j < 3; j++)
                    {
                        int num2 = UnityEngine.Random.Range(0, 100);
                        if (num2 < 50)
                        {
                            Vector3 position = new Vector3(i, j, 0f);
                            Vector3 extraObj_Attack_pos = monster.ExtraObj_Attack_pos;
                            float num3 = MyMath.DistanceYHalf(position, extraObj_Attack_pos);
                            if (num3 < 6f)
                            {
                                BornDemonExplosion(position, num);
                            }
                        }
                    }
                }
            }
            else if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                for (int k = -2; k < 15; k++)
                {
                    for (int l = -3; l < 3; l++)
                    {
                        int num4 = UnityEngine.Random.Range(0, 100);
                        if (num4 < 70 || k == -2)
                        {
                            Vector3 position2 = new Vector3(k, l, 0f);
                            Vector3 extraObj_Attack_pos2 = monster.ExtraObj_Attack_pos;
                            float num5 = MyMath.DistanceYHalf(position2, extraObj_Attack_pos2);
                            if (num5 < 7f)
                            {
                                BornDemonExplosion(position2, num);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes a demon explosion effect from the effects manager, places it at target_p, and
        /// gives its damage object the given damage and the eDamage_collider tag.
        /// </summary>
        private void BornDemonExplosion(Vector3 target_p, int damage)
        {
            GameObject effectByName = ddSystem.effectsMgr.getEffectByName("demon_power_explode");
            effectByName.transform.position = target_p;
            DamageInfo component = effectByName.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            component.damage = damage;
            component.tag = "eDamage_collider";
        }

        /// <summary>
        /// Swaps the arena colliders for the death sequence and blocks all input until EvtDieOver
        /// restores it.
        /// </summary>
        [DoNotRename]
        private void EvtDie()
        {
            BoxCollider2D[] componentsInChildren = common_move_collider_obj.GetComponentsInChildren<BoxCollider2D>();
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                componentsInChildren[i].enabled = false;
            }
            skull_move_collider.enabled = true;
            wall_collider_obj.GetComponent<BoxCollider2D>().enabled = false;
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
        }

        /// <summary>
        /// Ends the death sequence. Input goes to the over menu if the game is over and back to
        /// play otherwise. Every hero resets its facing, the way tip appears, and the stage's first
        /// exit is moved to (18, 0, 0).
        /// </summary>
        [DoNotRename]
        private void EvtDieOver()
        {
            isEvtDieOver = true;
            if (GameSettingMgr.singleton.isGameOver)
            {
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.OverMenu;
            }
            else
            {
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
            }
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                ddSystem.heros[i].moveHandler.needResetDir = true;
            }
            way_tip_effect_obj.gameObject.SetActive(true);
            Transform transform = ddSystem.stageCtrl.cur_stage.exit_ways[0].transform;
            transform.transform.position = new Vector3(18f, 0f, 0f);
        }

        /// <summary>
        /// If the boss is destroyed before EvtDieOver has run, it runs here, so input set to IGNORE
        /// by EvtDie is not left that way.
        /// </summary>
        private void OnDestroy()
        {
            if (isEvtDieOver)
            {
                return;
            }
            EvtDieOver();
        }

        /// <summary>
        /// Adds the body's die animation to the base death handling.
        /// </summary>
        public override void BossDie()
        {
            base.BossDie();
            monsterAnim.die();
        }

        /// <summary>
        /// Records the kill in the profile and saves it on this client.
        /// </summary>
        protected override void OnEventBossDieOnLocal()
        {
            base.OnEventBossDieOnLocal();
            ddSystem.profileMgr.IsKillMonster = true;
            ddSystem.profileMgr.SaveProfile(true);
        }

        /// <summary>
        /// Replays the screen cover's born animation from its start.
        /// </summary>
        [DoNotRename]
        private void flashScreen()
        {
            screen_cover.Play("born", 0, 0f);
        }

        /// <summary>
        /// Clamps each hero to x of at most 14.5; for example, a hero at 15.2 is put back at 14.5.
        /// It runs only on the master, from Update.
        /// </summary>
        private void UpdatePreventPlayerRight()
        {
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                Hero hero = ddSystem.heros[i];
                if (null != hero && hero.transform.position.x >= 14.5f)
                {
                    Vector3 position = hero.transform.position;
                    position.x = 14.5f;
                    hero.transform.position = position;
                }
            }
        }
    }
}
