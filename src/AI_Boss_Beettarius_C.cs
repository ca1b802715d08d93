/*
 * Drives a boss monster's behaviour frame by frame. Once painting ends, a four-state machine
 * (Ready, Rest, MoveToTarget, MoveAwayTarget) runs on the Photon master client only, steering
 * through monster.moveHandler and choosing among cooldown-timed attacks. Each attack routine
 * counts its own timer down, arms a flag at zero, and fires only when the animation allows it and
 * a randomly picked hero is inside that attack's distance band. Firing pushes the other timers
 * back so attacks don't stack. Below 38% HP the boss turns angry: shorter intervals, faster
 * movement, anger particles and a demon AOE. The AOE spawns a ring of explosions and then starts a
 * field that keeps casting explosions near heroes through an RPC sent to all clients.
 */
using System.Collections;
using UnityEngine;
using OPS.Obfuscator.Attribute;


namespace Solvenex
{

    public class AI_Boss_Beettarius_C : BossAI
    {
        /// <summary>
        /// Copied from the boss's own damageObject in BeginDemonAoe and reused by
        /// OnEventCastDemonExplode. It stays 0 in any instance where BeginDemonAoe has not yet run.
        /// </summary>
        int demon_power_explode_damage = 0;


        // 怨노세븨了영끓
        public ParticleSystem anger_gas;
        /// <summary>
        /// Both particle systems are optional and every use checks them for null. They are started
        /// when anger begins and stopped when the boss is seen dead.
        /// </summary>
        public ParticleSystem anger_halo;



        /// <summary>
        /// Update does nothing until PaintingEnd sets this.
        /// </summary>
        bool m_isStart = false;
        bool isAngry = false;
        /// <summary>
        /// Latched the first frame the monster is found not alive; from then on Update returns
        /// immediately.
        /// </summary>
        bool m_isBossDIe = false;


        //  飧걺막
        Monster monster;
        MonsterAnim monsterAnim;
        DDSystem ddSystem;


        //  묩掠좆
        BeettariusState m_state = BeettariusState.Ready;
        /// <summary>
        /// Shared countdown whose meaning depends on m_state: time left in Ready, in Rest, or in a
        /// move state. The attack routines also overwrite it when they drop the boss into Rest.
        /// </summary>
        float m_state_timer = 0f;


        /// <summary>
        /// Refreshed once per second in Update and overwritten by each attack with its victim.
        /// Every movement state steers relative to it.
        /// </summary>
        Transform move_target = null;
        /// <summary>
        /// Counts down to the next retarget in Update; starting at 0 makes the first master-client
        /// frame pick a target at once.
        /// </summary>
        float reset_move_target_timer = 0f;
        /// <summary>
        /// Counts down to the next dust puff while moving; both move routines share it.
        /// </summary>
        float move_smoke_timer = 0f;


        /// <summary>
        /// Seconds of continuous blocking while fleeing. After 0.5 s it flips isMoveAway_blockMove,
        /// which shifts the flight aim point 5 units sideways.
        /// </summary>
        float moveAway_blockTimer = 0;
        bool isMoveAway_blockMove = false;
        Vector3 moveAway_toPos;


        // 昑묩닸선
        float normal_atk_interval = 3f;
        /// <summary>
        /// Each attack has this same pattern: an interval (scaled in Start and on anger), a
        /// countdown timer, and a flag that latches when the timer expires.
        /// </summary>
        float normal_atk_timer = 0f;
        /// <summary>
        /// Stays true after expiry until an attack actually fires, so an expired attack keeps
        /// waiting frame after frame for a hero to be in range.
        /// </summary>
        bool doNormalAtk = false;
        /// <summary>
        /// Last victim of the normal attack. It is only ever assigned, so it keeps steering the
        /// dash whenever attack0 plays later.
        /// </summary>
        Transform normal_atk_target = null;


        // 潼랙닸선
        float sagittarius_atk_interval = 5f;
        float sagittarius_atk_timer = 0f;
        /// <summary>
        /// Sagittarius attack has no dash target of its own; it only turns toward the hero and
        /// plays attack1.
        /// </summary>
        bool doSagittariusAtk = false;


        // 朞岺닸선
        float jump_atk_interval = 5f;
        float jump_atk_timer = 0f;
        bool doJumpAtk = false;
        /// <summary>
        /// Last victim of the jump attack, used to aim the dash while attack2 plays.
        /// </summary>
        Transform jumpAtkTarget = null;


        // 토侊AOE
        float demon_aoe_interval = 6f;
        float demon_aoe_timer = 0f;
        /// <summary>
        /// demon_aoe_timer starts at 0 and is reset to 0 on anger, so the AOE is armed as soon as
        /// the boss becomes angry.
        /// </summary>
        bool doDemonAoe = false;
        /// <summary>
        /// Set once, after the first AOE finishes, and never cleared here; from then on Update
        /// ticks the field every master-client frame.
        /// </summary>
        bool is_demon_field = false;
        /// <summary>
        /// Seconds until the next field explosion: 3 s after the AOE, then 0.5–2 s between casts.
        /// </summary>
        float demon_field_timer = 0f;


        /// <summary>
        /// Ready waits for heroes, Rest idles, MoveToTarget chases move_target, and MoveAwayTarget
        /// backs off from it.
        /// </summary>
        enum BeettariusState
        {
            Ready = 0,
            Rest,
            MoveToTarget,
            MoveAwayTarget,
        }


        /// <summary>
        /// Sets m_isStart, which opens the gate at the top of Update; until then the boss neither
        /// moves nor attacks.
        /// </summary>
        [DoNotRename]
        public override void PaintingEnd()
        {
            base.PaintingEnd();
            m_isStart = true;
        }
        /// <summary>
        /// Adds the attack1 animation on top of the base start animation.
        /// </summary>
        public override void StartAnim()
        {
            base.StartAnim();
            monsterAnim.attack1();

        }
        /// <summary>
        /// Caches components and finds DDSystem on the scene object named "system". Scales every
        /// interval by the global CD_Interval factor, then randomizes the first timers so the
        /// attacks do not all fire together. For example, with CD_Interval 1 the sagittarius timer
        /// starts between 2.5 and 7.5 s. The demon AOE timer is left at 0.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            monster = GetComponent<Monster>();
            monsterAnim = GetComponent<MonsterAnim>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            // The demon AOE interval is scaled here but is not shortened on anger.
            normal_atk_interval *= GameSettingMgr.singleton.CD_Interval;
            sagittarius_atk_interval *= GameSettingMgr.singleton.CD_Interval;
            jump_atk_interval *= GameSettingMgr.singleton.CD_Interval;
            demon_aoe_interval *= GameSettingMgr.singleton.CD_Interval;

            normal_atk_timer = UnityEngine.Random.Range(0,normal_atk_interval);
            sagittarius_atk_timer = UnityEngine.Random.Range(0.5f, 1.5f) * sagittarius_atk_interval;
            jump_atk_timer = UnityEngine.Random.Range(0.5f, 1.5f) * jump_atk_interval;

            // Ready gets a 20 s timeout before the boss starts acting without any trigger.
            m_state = BeettariusState.Ready;
            m_state_timer = 20f;

        }

        /// <summary>
        /// Guards run in order: not started, already dead, missing Monster, newly dead. Anger is
        /// evaluated on every client; all AI decisions below are made only by the master client.
        /// </summary>
        void Update()
        {
            if (!m_isStart)
            {
                return;
            }

            if (m_isBossDIe)
            {
                return;
            }

            if (monster == null)
            {
                return;
            }

            if (!monster.IsAlive)
            {
                // Latching death here stops the particles exactly once and skips all later frames.
                m_isBossDIe = true;
                if (anger_gas != null)
                {
                    anger_gas.Stop();
                }

                if (anger_halo != null)
                {
                    anger_halo.Stop();
                }
                return;
            }


            // ⊥嶠경
            if (!isAngry
                && monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp * 0.38f
                )
            {
                // One-way switch. With maxHp 1000 it triggers when CurrentHp drops below 380.
                // Normal, sagittarius and jump intervals shrink to 90% and move speed rises to
                // 1.1x. Timers that are already running keep their values until their next reset.
                isAngry = true;
                normal_atk_interval *= 0.9f;
                sagittarius_atk_interval *= 0.9f;
                jump_atk_interval *= 0.9f;
                monster.moveSpeed_factor = 1.1f;
                Debug.Log(transform.name + "is angry");
                demon_aoe_timer = 0f;

                if (anger_gas != null)
                {
                    anger_gas.Play();
                }

                if (anger_halo != null)
                {
                    anger_halo.Play();
                }

            }

            // Everything below, including state changes, attacks and RPCs, runs only on the Photon
            // master client.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            // 칵훰矜狼
            {
                // Ready switches to Rest with 1 s when any hero is within 12 units horizontally,
                // when HP is below max (timer capped at 1 s), or when the 20 s timeout expires.
                if (m_state == BeettariusState.Ready)
                {
                    m_state_timer -= Time.deltaTime;
                    // 앵첼덜쯤쇳콘
                    foreach (Hero hero in ddSystem.heros)
                    {
                        if (hero == null)
                        {
                            continue;
                        }

                        if (Mathf.Abs(hero.transform.position.x - transform.position.x) < 12f)
                        {
                            m_state = BeettariusState.Rest;
                            m_state_timer = 1f;
                            break;
                        }
                    }

                    // 냘도잚謹굳샙깃땡，殮북攣瞳徼喇茄君
                    if (monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp)
                    {
                        m_state = BeettariusState.Rest;
                        // Min keeps a shorter remaining timer; with 20 s left it becomes 1 s.
                        m_state_timer = Mathf.Min(m_state_timer, 1f);
                    }
                    else if (m_state_timer < 0)
                    {
                        // The timer is already negative here, so Rest picks a movement state on
                        // its next frame.
                        m_state = BeettariusState.Rest;
                    }
                }
                else if (m_state == BeettariusState.Rest)
                {
                    // If move_target is null, Rest stays in place even after the timer expires,
                    // until the once-per-second retarget finds someone.
                    monsterAnim.idle();
                    m_state_timer -= Time.deltaTime;
                    if (m_state_timer < 0)
                    {
                        if (move_target != null)
                        {
                            float dist = MyMath.Distance(transform.position, move_target.position);
                            // For example, with the jump attack armed and the target 2.5 units
                            // away, the boss backs off, since the jump needs 4 to 7 units of
                            // distance.
                            if (dist < 1f
                                || (doJumpAtk && dist < 3f))
                            {
                                m_state = BeettariusState.MoveAwayTarget;
                            }
                            else
                            {
                                m_state = BeettariusState.MoveToTarget;
                            }
                            m_state_timer = UnityEngine.Random.Range(2f, 5f);
                        }
                    }

                    // 털뙤앵쐐，殮북털뙤윈嵐소친戟侶蹶셥닫
                    if (move_target != null)
                    {
                        // Checked every Rest frame regardless of the timer: a target closer than
                        // 2.2 forces an immediate retreat and overrides the transition chosen
                        // above.
                        float dist = MyMath.DistanceYHalf(transform.position, move_target.position);
                        if (dist < 2.2f)
                        {
                            m_state = BeettariusState.MoveAwayTarget;
                            m_state_timer = UnityEngine.Random.Range(0.5f, 1.5f);
                        }
                    }

                    // All three attacks, plus the AOE when angry, are polled in every state except
                    // Ready, so the boss can strike while idling or moving.
                    UpdateNormalAtk();
                    UpdateSagittariusAtk();
                    UpdateJumpAtk();

                    if (isAngry)
                    {
                        UpdateDemonAoe();
                    }
                }
                else if (m_state == BeettariusState.MoveToTarget)
                {
                    UpdateMoveToTarget();
                    UpdateNormalAtk();
                    UpdateSagittariusAtk();
                    UpdateJumpAtk();
                    if (isAngry)
                    {
                        UpdateDemonAoe();
                    }
                }
                else if (m_state == BeettariusState.MoveAwayTarget)
                {
                    UpdateMoveAwayTarget();
                    UpdateNormalAtk();
                    UpdateSagittariusAtk();
                    UpdateJumpAtk();
                    if (isAngry)
                    {
                        UpdateDemonAoe();
                    }
                }

                // 離땍콱낀냥錄곗쌈돨커깃
                reset_move_target_timer -= Time.deltaTime;
                // Every second, the nearest hero_layer child becomes the target, but
                // GetHelpingHero wins when it returns one. If both are null, the old move_target
                // is kept.
                if (reset_move_target_timer < 0)
                {
                    reset_move_target_timer = 1f;
                    Transform tm1 = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer,transform);
                    Transform tm2 = GetHelpingHero();
                    if (tm2 != null)
                    {
                        tm1 = tm2;
                    }


                    if (null != tm1)
                    {
                        move_target = tm1;
                    }
                }

                // The demon field ticks independently of the movement state.
                if (is_demon_field)
                {
                    UpdateDemonField();
                }
            }
        }


        /// <summary>
        /// Chases move_target. When the timer expires it sets Rest but still steers this frame,
        /// because there is no return there. The close-range and same-column checks do return
        /// early.
        /// </summary>
        void UpdateMoveToTarget()
        {
            if (move_target == null)
            {
                return;
            }

            m_state_timer -= Time.deltaTime;
            if (m_state_timer < 0f)
            {
                m_state = BeettariusState.Rest;
                m_state_timer = UnityEngine.Random.Range(0.5f, 1.5f);
            }

            float dist = MyMath.DistanceYHalf(transform.position, move_target.position);
            float dist_x = Mathf.Abs(move_target.position.x - transform.position.x);
            float dist_y = Mathf.Abs(move_target.position.y - transform.position.y);
            // Within 2 units, rest for 0.5–1 s instead of pushing into the hero.
            if (dist < 2f)
            {
                m_state = BeettariusState.Rest;
                m_state_timer = UnityEngine.Random.Range(0.5f, 1f);
                return;
            }

            // Nearly the same column but on a different row: back off to regain a horizontal
            // angle, with the block flag reset so the flight starts fresh.
            if (dist_x < 1 && dist_y > 0.5f)
            {
                m_state = BeettariusState.MoveAwayTarget;
                m_state_timer = UnityEngine.Random.Range(0.5f, 1f);
                isMoveAway_blockMove = false;
                return;
            }

            // Steering is applied only when monsterAnim.move() accepts the move; otherwise this
            // frame sets no offsets.
            bool b_setMove = monsterAnim.move();
            if (b_setMove)
            {
                // dir
                Vector3 dir = move_target.position - transform.position;
                // Weights vertical error 5x so rows line up first. For example, a gap of (4, 1)
                // becomes (4, 5) before it is normalized.
                dir.y *= 5f;

                // 뤠淚뚤棺橙꼇콘혼醵똑땍，賈痰1酷

                // 啾포궐뚤棺좆꼇콘혼醵똑땍，直諾肝攣瞳麟디路
                if (!monster.moveHandler.canLeft
                    || !monster.moveHandler.canRight)
                {
                    if (transform.position.y < -1.0f)
                    {
                        dir.y = 4f;
                    }
                    else if (transform.position.y > 1.0f)
                    {
                        dir.y = -4f;
                    }
                    else if (transform.position.x < 23f)
                    {
                        if (transform.position.x > 17f)
                        {
                            if (Mathf.Abs(transform.position.y) < 1f)
                            {
                                if (transform.position.y > 0)
                                {
                                    dir.y = 4f;
                                }
                                else
                                {
                                    dir.y = -4f;
                                }
                            }
                        }
                    }
                }

                // Normalizing makes the speed exactly MoveSpeed whatever the distance.
                dir = dir.normalized * monster.MoveSpeed;
                monster.moveHandler.offset_x = dir.x;
                monster.moveHandler.offset_y = dir.y;
                // A negative product means the horizontal motion opposes the current facing, so a
                // turn is requested.
                if (dir.x * monster.getDir() < 0f)
                {
                    monster.moveHandler.needTurn = true;
                }

                // 酮몸퓻겼렘랬
                move_smoke_timer -= Time.deltaTime;
                // Drops a puff of smoke every 0.1–0.2 s, jittered around the feet.
                if (move_smoke_timer < 0)
                {
                    move_smoke_timer = UnityEngine.Random.Range(0.1f, 0.2f);
                    Vector3 tempsmokePos = transform.position;
                    tempsmokePos.x += UnityEngine.Random.Range(-0.5f, 0.5f);
                    tempsmokePos.y += UnityEngine.Random.Range(-0.3f, 0.2f);
                    monster.BornSmoke(tempsmokePos);
                }
            }
        }
        /// <summary>
        /// Retreats from move_target at 1.5x speed until the timer expires or the distance exceeds
        /// 5, then returns to Rest with the block flag cleared.
        /// </summary>
        void UpdateMoveAwayTarget()
        {
            if (move_target == null)
            {
                return;
            }

            // 륏轎窟쎪努삔，殮북렘첼혤폅쌈岬
            if (!isMoveAway_blockMove && monster.moveHandler.isBlock())
            {
                moveAway_blockTimer += Time.deltaTime;
                if (moveAway_blockTimer > 0.5f)
                {
                    isMoveAway_blockMove = true;
                    m_state_timer = UnityEngine.Random.Range(2f, 4f);
                }
            }
            else
            {
                moveAway_blockTimer = 0f;
            }

            m_state_timer -= Time.deltaTime;
            if (m_state_timer < 0f)
            {
                m_state = BeettariusState.Rest;
                m_state_timer = UnityEngine.Random.Range(0.5f, 1.5f);
                isMoveAway_blockMove = false;
                return;
            }

            float dist = MyMath.Distance(transform.position, move_target.position);
            if (dist > 5f)
            {
                m_state = BeettariusState.Rest;
                m_state_timer = UnityEngine.Random.Range(0.5f, 1.5f);
                isMoveAway_blockMove = false;
                return;
            }

            bool b_setMove = monsterAnim.move();
            if (b_setMove)
            {
                // dir
                Vector3 dir_tm = move_target.position;

                // In sidestep mode the aim point moves 5 units: to the right of the target when
                // the boss is past x = 20, to the left otherwise. The x component is negated
                // below.
                if (isMoveAway_blockMove)
                {
                    if (transform.position.x > 20f)
                    {
                        dir_tm.x += 5f;
                    }
                    else
                    {
                        dir_tm.x -= 5f;
                    }
                }

               

                Vector3 dir = dir_tm - transform.position;
                // Keeps at least as much horizontal as vertical motion. For example, (0.5, 2)
                // becomes (2, 2), then (2, 3) after y is scaled by 1.5. An x of exactly 0 takes
                // the negative branch.
                if (Mathf.Abs(dir.x) < Mathf.Abs(dir.y))
                {
                    if (dir.x > 0)
                    {
                        dir.x = Mathf.Abs(dir.y);
                    }
                    else
                    {
                        dir.x = -Mathf.Abs(dir.y);
                    }
                }
                dir.y *= 1.5f;

                dir = dir.normalized * monster.MoveSpeed*1.5f;
                // Only x is negated, so the boss moves away horizontally while still drifting
                // toward the aim point's row.
                monster.moveHandler.offset_x = -1f * dir.x;
                monster.moveHandler.offset_y = dir.y;
                // Uses the un-negated x, so the boss turns to face the target while backing away.
                if (dir.x * monster.getDir() < 0f)
                {
                    monster.moveHandler.needTurn = true;
                }

                // 酮몸퓻겼렘랬
                move_smoke_timer -= Time.deltaTime;
                if (move_smoke_timer < 0)
                {
                    move_smoke_timer = UnityEngine.Random.Range(0.1f, 0.2f);
                    Vector3 tempsmokePos = transform.position;
                    tempsmokePos.x += UnityEngine.Random.Range(-0.5f, 0.5f);
                    tempsmokePos.y += UnityEngine.Random.Range(-0.3f, 0.2f);
                    monster.BornSmoke(tempsmokePos);
                }
            }
        }

        /// <summary>
        /// Normal attack needs the hero 1.7–3.2 units away horizontally and within 0.5 vertically.
        /// A miss leaves it armed for a retry next frame, with another random hero.
        /// </summary>
        void UpdateNormalAtk()
        {
            normal_atk_timer -= Time.deltaTime;
            if (normal_atk_timer < 0)
            {
                doNormalAtk = true;
            }

            if (doNormalAtk)
            {
                if (monsterAnim.isCanAtk())
                {
                    Creature obj = getRandomHero();
                    if (obj != null && obj.IsAlive)
                    {
                        float dist_x = Mathf.Abs(transform.position.x - obj.transform.position.x);
                        float dist_y = Mathf.Abs(transform.position.y - obj.transform.position.y);
                        if (dist_x < 3.2f && dist_x > 1.7f && dist_y < 0.5f)
                        {
                            doNormalAtk = false;
                            // With interval 3 and CD_Interval 1, the next attack is 2.4–3.6 s
                            // away; the other timers are pushed back 0.5–1 s.
                            normal_atk_timer = UnityEngine.Random.Range(0.8f, 1.2f) * normal_atk_interval;

                            // 燎姦닸선
                            sagittarius_atk_timer += UnityEngine.Random.Range(0.5f, 1f);
                            jump_atk_timer += UnityEngine.Random.Range(0.5f, 1f);
                            demon_aoe_timer += UnityEngine.Random.Range(0.5f, 1f);

                            monsterAnim.attack0();
                            turnToTarget(obj.transform);
                            move_target = obj.transform;
                            normal_atk_target = obj.transform;

                            // Range(0, 10) gives 0–9, so this is a 50% chance to pause in Rest
                            // after striking.
                            if (UnityEngine.Random.Range(0, 10) < 5)
                            {
                                m_state = BeettariusState.Rest;
                                m_state_timer = UnityEngine.Random.Range(0.5f, 1.5f);
                            }
                        }
                    }

                }

            }


            // 庇뚤혤貢쭹
            if (normal_atk_target != null)
            {
                // 都뚤谿땍狼돕커깃窟넋
                if (monster.isDashFont && !monsterAnim.isNotInState("attack0"))
                {
                    Vector2 temp_dir = Vector2.zero;
                    temp_dir.x = monster.getDir();
                    temp_dir.y = normal_atk_target.position.y - transform.position.y;
                    monster.dash_dir = temp_dir;
                    photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);

                    float dash_dist = MyMath.Distance(transform.position, normal_atk_target.position);
                    if (dash_dist < 1.5f)
                    {
                        monster.dashFront_speed = 0;
                        photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, monster.dashFront_speed);
                    }
                }
            }
        }

        /// <summary>
        /// Sagittarius attack needs 2–5 units horizontally and within 0.5 vertically. It plays
        /// attack1 and delays the other attacks by 1–2 s.
        /// </summary>
        void UpdateSagittariusAtk()
        {
            sagittarius_atk_timer -= Time.deltaTime;
            if (sagittarius_atk_timer < 0)
            {
                doSagittariusAtk = true;
            }

            if (doSagittariusAtk)
            {
                if (monsterAnim.isCanAtk())
                {
                    Creature obj = getRandomHero();
                    if (obj != null && obj.IsAlive)
                    {
                        float dist_x = Mathf.Abs(transform.position.x - obj.transform.position.x);
                        float dist_y = Mathf.Abs(transform.position.y - obj.transform.position.y);
                        if (dist_x < 5f && dist_x > 2f && dist_y < 0.5f)
                        {
                            doSagittariusAtk = false;
                            sagittarius_atk_timer = UnityEngine.Random.Range(0.8f, 1.2f) * sagittarius_atk_interval;

                            // 燎姦닸선
                            normal_atk_timer += UnityEngine.Random.Range(1f, 2f);
                            jump_atk_timer += UnityEngine.Random.Range(1f, 2f);
                            demon_aoe_timer += UnityEngine.Random.Range(1f, 2f);

                            monsterAnim.attack1();
                            turnToTarget(obj.transform);
                            move_target = obj.transform;

                            if (UnityEngine.Random.Range(0, 10) < 5)
                            {
                                m_state = BeettariusState.Rest;
                                m_state_timer = UnityEngine.Random.Range(0.5f, 1.5f);
                            }
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Jump attack uses straight-line distance 4–7 with a vertical gap under 2. It plays
        /// attack2 and records jumpAtkTarget for dash steering.
        /// </summary>
        void UpdateJumpAtk()
        {
            jump_atk_timer -= Time.deltaTime;
            if (jump_atk_timer < 0)
            {
                doJumpAtk = true;
            }

            if (doJumpAtk)
            {
                if (monsterAnim.isCanAtk())
                {
                    Creature obj = getRandomHero();
                    if (obj != null && obj.IsAlive)
                    {
                        float dist = MyMath.Distance(transform.position, obj.transform.position);
                        float dist_y = Mathf.Abs(transform.position.y - obj.transform.position.y);
                        if (dist > 4f && dist < 7f && dist_y < 2f)
                        {
                            doJumpAtk = false;
                            jump_atk_timer = UnityEngine.Random.Range(0.8f, 1.2f) * jump_atk_interval;

                            // 燎姦닸선
                            normal_atk_timer += UnityEngine.Random.Range(1f, 1.5f);
                            sagittarius_atk_timer += UnityEngine.Random.Range(1f, 1.5f);
                            demon_aoe_timer += UnityEngine.Random.Range(1f, 1.5f);

                            monsterAnim.attack2();
                            turnToTarget(obj.transform);
                            move_target = obj.transform;
                            jumpAtkTarget = obj.transform;

                            if (UnityEngine.Random.Range(0, 10) < 5)
                            {
                                m_state = BeettariusState.Rest;
                                m_state_timer = UnityEngine.Random.Range(0.5f, 1.5f);
                            }
                        }
                    }

                }

            }

            // 朞岺혤貢쭹
            if (jumpAtkTarget != null)
            {
                // 都뚤谿땍狼돕커깃窟넋
                if (monster.isDashFont && !monsterAnim.isNotInState("attack2"))
                {
                    Vector2 temp_dir = Vector2.zero;
                    temp_dir.x = monster.getDir();
                    temp_dir.y = jumpAtkTarget.position.y - transform.position.y;
                    monster.dash_dir = temp_dir;
                    photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);

                    float dash_dist = MyMath.Distance(transform.position, jumpAtkTarget.position);
                    // The jump dash stops tighter, at 1.2 units, than the normal dash's 1.5.
                    if (dash_dist < 1.2f)
                    {
                        monster.dashFront_speed = 0;
                        photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, monster.dashFront_speed);
                    }
                }
            }
        }

        /// <summary>
        /// Polled only while angry. It waits on isCanSkill rather than isCanAtk and picks from
        /// ddSystem.heros instead of hero_layer. It needs a hero within 4 units and 1.5 vertically,
        /// then plays skill(), which is expected to raise EvtBeginDemonAoe.
        /// </summary>
        void UpdateDemonAoe()
        {
            demon_aoe_timer -= Time.deltaTime;
            if (demon_aoe_timer < 0)
            {
                doDemonAoe = true;
            }

            if (doDemonAoe)
            {
                if (monsterAnim.isCanSkill())
                {
                    Hero obj = ddSystem.heros[UnityEngine.Random.Range(0, ddSystem.heros.Count)];
                    if (obj != null && obj.IsAlive)
                    {
                        float dist = MyMath.Distance(obj.transform.position, transform.position);
                        float dist_y = Mathf.Abs(transform.position.y - obj.transform.position.y);
                        if (dist < 4f && dist_y < 1.5f)
                        {
                            doDemonAoe = false;
                            demon_aoe_timer = UnityEngine.Random.Range(0.8f, 1.2f) * demon_aoe_interval;

                            // 燎姦닸선
                            normal_atk_timer += UnityEngine.Random.Range(0.5f, 1f);
                            sagittarius_atk_timer += UnityEngine.Random.Range(0.5f, 1f);
                            jump_atk_timer += UnityEngine.Random.Range(0.5f, 1f);

                            monsterAnim.skill();
                            turnToTarget(obj.transform);
                            move_target = obj.transform;

                            if (UnityEngine.Random.Range(0, 10) < 5)
                            {
                                m_state = BeettariusState.Rest;
                                m_state_timer = UnityEngine.Random.Range(0.5f, 1.5f);
                            }

                        }
                    }

                }

            }
        }
        /// <summary>
        /// Runs BeginDemonAoe as a coroutine so its waits span frames.
        /// </summary>
        [DoNotRename]
        void EvtBeginDemonAoe()
        {
            StartCoroutine(BeginDemonAoe());
        }

        /// <summary>
        /// Positions are captured before the first wait, so the ring stays where the boss stood
        /// when the event fired. Offsets are mirrored by facing: ±2.5 ahead and behind, ±1.3 above
        /// and below, and four diagonals.
        /// </summary>
        IEnumerator BeginDemonAoe()
        {

            // 8몸낀똑窟넋
            int dir = monster.getDir();
            Vector3[] effect_pos = new Vector3[8];
            effect_pos[0] = new Vector3(2.5f * dir, 0f) + transform.position;
            effect_pos[1] = new Vector3(1.3f * dir, 0.7f) + transform.position;
            effect_pos[2] = new Vector3(1.3f * dir, -0.7f) + transform.position;
            effect_pos[3] = new Vector3(0f, 1.3f) + transform.position;
            effect_pos[4] = new Vector3(0f, -1.3f) + transform.position;
            effect_pos[5] = new Vector3(-1.3f * dir, 0.7f) + transform.position;
            effect_pos[6] = new Vector3(-1.3f * dir, -0.7f) + transform.position;
            effect_pos[7] = new Vector3(-2.5f * dir, 0f) + transform.position;

            yield return new WaitForSeconds(0.1f);


            // Each explosion copies the boss's damageObject damage and tag. Waits after indices 0,
            // 2, 4, 6 and 7 produce five 0.1 s waves: {0}, {1,2}, {3,4}, {5,6}, {7}.
            for (int i = 0; i < 8; i++)
            {
                // 숩凜좃
                GameObject effect_o = ddSystem.effectsMgr.getEffectByName("demon_power_explode");

                // 몸뒈覽貫零

                effect_o.transform.position = effect_pos[i];

                DamageInfo d_info = effect_o.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

                // 謹屈2샀
                DamageInfo d_info_boss = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                d_info.damage = d_info_boss.damage;

                // DamageInfo뵨etag

                d_info.tag = "eDamage_collider";

                // Saved for the later field explosions, which have no boss damageObject to copy
                // from.
                demon_power_explode_damage = d_info_boss.damage;

                if (i == 0 || i == 2 || i == 4 || i == 6 || i == 7)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            // The field starts only once; repeat AOEs do not restart its timer.
            if (!is_demon_field)
            {
                is_demon_field = true;
                demon_field_timer = 3f;
            }
        }
        /// <summary>
        /// At each expiry, picks a point within ±2 x and ±1 y of a random hero and broadcasts it to
        /// every client, this one included.
        /// </summary>
        void UpdateDemonField()
        {
            if (!is_demon_field)
            {
                return;
            }
            demon_field_timer -= Time.deltaTime;
            if (demon_field_timer < 0)
            {
                demon_field_timer = UnityEngine.Random.Range(0.5f, 2f);
                Creature obj = getRandomHero();
                if (obj != null)
                {
                    Vector3 random_pos = obj.transform.position;
                    random_pos.x += UnityEngine.Random.Range(-2f, 2f);
                    random_pos.y += UnityEngine.Random.Range(-1f, 1f);

                    //  굶膽
                    {
                        photonView.RPC("OnEventCastDemonExplode", PhotonTargets.All,random_pos);
                    }
                }
            }
        }


        // 좔強렴近
        [PunRPC]
        protected void OnEventCastDemonExplode(Vector3 explode_pos)
        {
            // 숩凜좃

            GameObject effect_o = ddSystem.effectsMgr.getEffectByName("demon_power_explode");
            // 몸뒈覽貫零

            Vector3 narmal_pos = explode_pos;
            // Each client spawns the explosion 0.1 below the sent point, using its own
            // demon_power_explode_damage.
            narmal_pos.y -= 0.1f;
            effect_o.transform.position = narmal_pos;

            DamageInfo d_info = effect_o.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

            d_info.damage = demon_power_explode_damage;

            // DamageInfo뵨etag

            d_info.tag = "eDamage_collider";
        }

        /// <summary>
        /// Makes up to six random picks among hero_layer children and keeps the first living one.
        /// GetHelpingHero then overrides that pick whenever it is non-null, without an IsAlive
        /// check here. Returns null if neither finds anyone.
        /// </summary>
        Creature getRandomHero()
        {
            Creature creature = null;

            int random_times = 0;
            // 잚桿앤랙膽생櫓덜쯤
            while (true)
            {
                int num = UnityEngine.Random.Range(0, ddSystem.stageCtrl.cur_stage.hero_layer.childCount);
                // With no children, Range(0, 0) yields 0 and this check skips GetChild, so all six
                // tries fail.
                if (ddSystem.stageCtrl.cur_stage.hero_layer.childCount > 0)
                {
                    Transform tm1 = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(num);
                    if (tm1 != null)
                    {
                        Creature health = tm1.GetComponent<Creature>();
                        if (health.IsAlive)
                        {
                            creature = health;
                            break;
                        }
                    }

                }

                random_times++;
                if (random_times > 5)
                {
                    break;
                }
            }

            // 冷돨琅탠닸契썹，珂矜끝槨琅샙炷
            Transform tm2 = GetHelpingHero();
            if (tm2 != null)
            {
                creature = tm2.GetComponent<Creature>();
            }

            return creature;
        }

        // BOSS岵鍊亶君김憩눗왯돨俚륜눔渡맣랗，燎삔寧몽랬배珂，벌겼AI돨價槨苟呵
        public override void BossDie()
        {
            // The base class handles its own boss-death steps first, then the monster plays its
            // death.
            base.BossDie();

            monster.die();
        }

        /// <summary>
        /// Compares local positions; a target on the side opposite the facing requests a turn, and
        /// a null target does nothing.
        /// </summary>
        void turnToTarget(Transform target)
        {
            if (target != null)
            {
                float diff_x = target.localPosition.x - transform.localPosition.x;
                if (diff_x * monster.getDir() < 0)
                {
                    monster.moveHandler.needTurn = true;
                }
            }
        }
    }
}
