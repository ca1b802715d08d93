/*
 * Runs a networked Unity combat creature over Photon: the owner streams position, speed, body
 * height, animator state and alive flag, and remote copies smooth that motion by speed-limited
 * chasing or by a cubic Bezier prediction. Hits arrive through BeAttacked, BeAttackedByDebuff or
 * the RpcBeAttacked RPC. Damage is cut by defence, adjusted by hero or monster hooks and taken
 * from white HP before HP, while accumulated stun values pick a flinch, knock-back or knock-down.
 * A knock-down advances each frame from UpdateMove through Flying, FellDownTransion and
 * FlyEndInertia. Awake installs the CreatureStatePun that IsAlive, animator speed and the Update
 * property sync share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hunter.Pun;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Solvenex
{
    /// <summary>
    /// Subclasses supply behaviour through the virtual hooks (ToMoveAnim, ToIdleAnim, IsInIdle,
    /// IsCanSyncPos, IsInBeAttackedAnim, CounterAttack, LieOnGround, DieOnGround, RpcBeAttackDie
    /// and others); the base versions here do nothing or return fixed values.
    /// </summary>
    public class Creature : Entity
    {
        #region 成员

        [SerializeField]
        protected Transform _rightFootTransform;
        /// <summary>
        /// Looks up the child path noumenon/Rfoot on first use and caches it. If the child is
        /// absent the field stays null, and the search repeats on every access.
        /// </summary>
        public Transform RightFootTransform
        {
            get
            {
                if (_rightFootTransform == null)
                {
                    _rightFootTransform = transform.Find("noumenon/Rfoot");
                }
                return _rightFootTransform;
            }
        }

        /// <summary>
        /// Local X of the noumenon child, captured in Start. Shaking swings the body around this
        /// value and puts it back here when done.
        /// </summary>
        protected float m_body_startX;                      // 初始化位置

        /// <summary>
        /// When false, hits show zero and deal nothing, unless the hit sets isIgnoreProtect.
        /// GetIsCanBeAttacked also requires the body collider to be enabled.
        /// </summary>
        protected CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_isCanBeAttacked = true; // 可被攻击

        /// <summary>
        /// Base flinch and knock-down thresholds. born copies them into m_beAttackedHardValue and
        /// m_FellDownHardValue, so the initial 2 and 4 below only last until born runs. The
        /// additive stun mode compares against these base values directly.
        /// </summary>
        public int m_beAttackedHardValueBase = 1;          // 默认承受伤害

        public int m_fellDownHadValueBase = 3;             // 默认倒地承受伤害

        protected int m_beAttackedHardValue = 2;           // 默认承受伤害

        protected int m_FellDownHardValue = 4;             // 默认承受伤害

        /// <summary>
        /// Set by born. Update calls born once while this is false, and IsAlive reports true for an
        /// inactive view until it becomes true.
        /// </summary>
        [System.NonSerialized]
        public bool isBorn;                                // 是否已经播放出生动画
        /// <summary>
        /// Lets the owner's Update write PropertiesInspector changes into the shared state and send
        /// them to other clients. While false, those changes stay local to the inspector.
        /// </summary>
        [System.NonSerialized]
        public bool isUpdateCanSendRpc = true;             // 是否可以同步位置

        /// <summary>
        /// Last five received positions, oldest first. The last two are compared to detect a remote
        /// copy that has stopped, and the newest anchors the Bezier prediction.
        /// </summary>
        private Queue<Vector3> m_NetFramePos = new Queue<Vector3>();

        /// <summary>
        /// Seconds since the last received packet: Update adds deltaTime each frame, and
        /// OnPhotonSerializeView resets it to zero on receipt.
        /// </summary>
        private float deltaTimeFromLatestNetFrame;
        /// <summary>
        /// Scales how far GetPredictPosition extrapolates beyond the newest network position; 0.5
        /// means half the expected travel.
        /// </summary>
        private float mineNextFrameFactor = 0.5f;

        [System.NonSerialized]
        public bool m_isCalculHardValue = true;           // 计算承受攻击值

        /// <summary>
        /// Counts consecutive SyncPos calls with zero received speed. Once it passes five, SyncPos
        /// switches to the chasing method.
        /// </summary>
        private float entSpdZero_frameCounter;

        /// <summary>
        /// Cooldown after a forced snap in GetPredictPosition, so a large gap is corrected at most
        /// once every 0.1 s.
        /// </summary>
        private float tugAtTime = 0f;

        /// <summary>
        /// Size of the stun window in frames: only hits at most 300 frames old count toward the
        /// running total.
        /// </summary>
        protected const int hardValueFrameLimit = 300;     // 累计硬直帧数
        /// <summary>
        /// Maps Time.frameCount to the stun value taken in that frame. Frames older than the window
        /// are removed after each hit that does not clear the whole map.
        /// </summary>
        protected Dictionary<int, int> frame_hardValuePair;// 累计硬直帧数，硬直值
        /// <summary>
        /// Chooses the additive stun mode in HardValueCalculate, which uses two running sums
        /// instead of the 300-frame window.
        /// </summary>
        public bool m_isHardValueAddUp = false;            // 是否是硬直值累加
        protected int m_hardValueAddUp_beAttacked = 0;     // 累计减慢值
        protected int m_hardValueAddUp_fellDown = 0;       // 累计硬直值
        protected int beAttackedTimes = 0;                 // 受攻击次数
        /// <summary>
        /// In window mode, a second flinch while this is set clears the stun history and sends
        /// BeAttackedManyTimes 0.6 s later.
        /// </summary>
        public bool m_isClearHardValueWhenBeAttacked = false;  // 受攻击后是否清空硬直值


        //击倒参数
        private FlyType flyType;
        protected Vector3 flyDir;
        /// <summary>
        /// Duration of the current knock-down flight, set in FellDown as the longer of the
        /// distance-based time and the height-based time.
        /// </summary>
        protected float flyTime;        // 击倒某方向时间
        /// <summary>
        /// Reference duration: in FellDown, a 1-unit flight or a 1-unit height takes exactly 0.45
        /// s.
        /// </summary>
        protected float flyTimeBase = 0.45f;
        protected float flyTimeMax = 0.55f;

        protected float m_flyDis;       // 朝某方向飞行的距离 

        protected float flyTimer;      // 飞行计时

        /// <summary>
        /// FellDown sets flySpeed = 4 × (1 + distance / mass), so distance 2 with mass 1 gives 12.
        /// </summary>
        protected float flySpeedBase = 4f;
        protected float flySpeed;       // 飞行的速度  m/
        protected float flyHeightBase = 0.8f;
        protected float flyHeight;      // 飞行的最大高度
        protected float flyHeightMax = 1f;
        /// <summary>
        /// Body local Y when the knock-down started, so the arc rises from wherever the body was,
        /// including mid-air.
        /// </summary>
        protected float startFellDownDeltaY;

        protected float temp_flySpeed;  // 飞行时速度

        /// <summary>
        /// Deceleration applied to temp_flySpeed per second during the flight and during the
        /// landing bounce.
        /// </summary>
        protected float fly_a = 7f;     // 飞行加速度

        [HideInInspector]
        public bool touchWall = false;  // 碰到墙壁 

        /// <summary>
        /// After touchdown the body makes a smaller bounce of floatHeight over floatTime.
        /// FellDownTransion recomputes both from flyTime, so these initial values only hold until
        /// the first landing.
        /// </summary>
        protected bool isFlyEndInertia = false;         // 结束飞行的惯性
        protected float floatHeight = 0.25f;            // 結束飛行的惯性高度  m
        protected float floatTime = 0.3f;               // 結束飛行的惯性時間 s

        protected const float FloatDefautTime = 0.3f;
        protected float floatTimer = 0f;                // 惯性计时

        /// <summary>
        /// Final 0.1 s slide after the bounce, before m_isFellDown is cleared and LieOnGround or
        /// DieOnGround runs.
        /// </summary>
        protected bool isLastFlyEndInertia = false;     // 最后的飞行的惯性
        protected const float LastFlyEndInertia_time = 0.1f;
        protected float LastFlyEndInertia_timer = 0f;   // 最后的飞行的惯性

        /// <summary>
        /// Blocks repeated wall damage within one knock-down. FlyEndInertia clears it when the
        /// bounce ends.
        /// </summary>
        protected bool isAttackWall = false;            // 正在撞墙

        /// <summary>
        /// A wall hit deals attackByWallDamgePercent percent of attackByWallDamge, so 70% of 50 is
        /// 35. HardValueCalculate overwrites attackByWallDamge with the fell-down damage of each
        /// knock-down.
        /// </summary>
        protected int attackByWallDamge = 50;           // 撞墙时受的伤害
        protected int attackByWallDamgePercent = 70;    //撞墙受到的伤害百分比


        //受击参数
        protected bool m_isBeAttacked; // 受击动作阶段
        /// <summary>
        /// Handle to the running knock-back coroutine, so a new hit can stop the old slide before
        /// starting another.
        /// </summary>
        protected IEnumerator KnockBackUpdateIEnumerator;
        /// <summary>
        /// The knock-back slide lasts 0.1 s. jump_height and jump_time shape the small hop in
        /// ShakingOfJump.
        /// </summary>
        private float knockTime = 0.1f;
        private float jump_height = 0.12f;
        private float jump_time = 0.18f;
        /// <summary>
        /// Shaking flips side every 0.04 s and stops after four flips, moving the body at most 0.1
        /// to either side.
        /// </summary>
        private float shakingTime = 0.04f;        // 每次震动时间
        private float shakingOffsetX = 0.1f;      // 最大X偏移
        private const int MaxShakingTime = 4;

        //碰撞盒控制
        private float start_height;              
        /// <summary>
        /// Seconds left before Update re-enables the body BoxCollider2D that
        /// SetBodyColliderHideTime disabled.
        /// </summary>
        private float boxCollider_hideTimer = 0f;

        //伤害物体
        protected Transform damageObject = null;
        /// <summary>
        /// While true, writes to IsCanRun are ignored; see LockIsCanRun.
        /// </summary>
        private bool m_isCanRunLock = false;

        //角色属性
        protected Creature.BasicAttribute basicAttribute;
        /// <summary>
        /// Divides the knock-down distance in FellDown, so a mass of 2 halves how far the creature
        /// flies.
        /// </summary>
        public float mass_base = 1f;  // 质量

        [System.NonSerialized]
        public float attack_damage_factor = 1f;
        [System.NonSerialized]
        public float beAttacked_hardValue_factor = 1f;
        [System.NonSerialized]
        public float fellDown_hardValue_factor = 1f;
        [System.NonSerialized]
        public float attack_hardValue_factor = 1f;


        //生物参数

        protected bool m_isCanRun = true;                                              // 是否可以奔跑
        protected Animator m_Animator;                                                 // 动画控制
        /// <summary>
        /// Base move speed, kept in an obscured type and read or written only through
        /// m_baseMoveSpeed. MoveSpeed applies moveSpeed_factor on top of it.
        /// </summary>
        protected CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_baseMoveSpeed_secret = 5f;   // 移动速度
        [System.NonSerialized]
        public float moveSpeed_factor = 1f;

        protected float m_animatorSpeed_factor = 1f;  // 动画播放速度
        [System.NonSerialized]
        public float baseAnimatorSpeedFactor = 1f;

        [System.NonSerialized]
        public float damage_factor = 1f;                                               // 伤害倍率
        protected float m_attackDis;                                                   // 攻击距离
        protected CreatureType m_creatureType;
        protected TeamType m_teamType;
        protected bool m_isFellDown;
        protected float bodyHeight;      // 身体起始高度
        /// <summary>
        /// Set on each BeAttacked call. For a flying object that has an owner, the owner is stored
        /// instead of the object.
        /// </summary>
        protected Transform lastAttacker;// 上次的攻击者， 排除伙伴 召唤物      
        protected string last_beAttackedAction_name;
        protected string last_attack_prop;

        protected bool isFlyingObj;

        private CodeStage.AntiCheat.ObscuredTypes.ObscuredBool _canFindByMonsterAI = true;              // 怪物可以攻击用玩家
        public bool CanFindByMonsterAI
        {
            get { return _canFindByMonsterAI; }
            set { _canFindByMonsterAI = value; }
        }

        //属性查看器
        public PropertiesInspector propertiesInspector;

        //快速移动变量
        [System.NonSerialized]
        public bool isDashFont;
        /// <summary>
        /// Set by DashFront. UpdateDashFront moves the creature until dashFront_timer passes
        /// dashFront_duration.
        /// </summary>
        [System.NonSerialized]
        public float dashFront_speed;
        [System.NonSerialized]
        public float dashFront_duration;
        private float dashFront_timer;
        /// <summary>
        /// Zero means a dash along the facing on X only. Any other value means a dash along this 2D
        /// direction. RpcSetDashDirInDashFront sets it on remote copies.
        /// </summary>
        [System.NonSerialized]
        public Vector2 dash_dir;      // 怪物冲刺时的方向

        //对话框
        [HideInInspector]
        public DialogBox dialogBox;
        /// <summary>
        /// Anchor found in Start at noumenon/dialogBox. Talking passes it to the dialog box as the
        /// position to show at.
        /// </summary>
        [HideInInspector] // 气泡的Transform
        public Transform tip;
        [NonSerialized]   // 对话时禁止移动/跳跃/翻滚
        public bool m_isTalking;

        // 抵抗的Debuff类型
        [EnumFlags, SerializeField]
        protected Debuff.DebuffTypeFlag _resistanceDebuff;
        #endregion

        #region 生命函数

        /// <summary>
        /// Creates the helper objects in the constructor, so they exist before any Unity callback
        /// runs and before other components read them.
        /// </summary>
        public Creature()
            : base()
        {
            basicAttribute = new BasicAttribute();
            propertiesInspector = new PropertiesInspector();
            m_isFellDown = false;
            frame_hardValuePair = new Dictionary<int, int>();
        }
        /// <summary>
        /// Called once from Update after the view becomes active. It records the body's resting
        /// local Y, which every arc (knock-back, flight, bounce, hop) returns to, and resets the
        /// stun thresholds to their base values.
        /// </summary>
        public virtual void born()
        {
            isBorn = true;
            IsAlive = true;
            bodyHeight = m_NoumenonTransform.localPosition.y;
            m_beAttackedHardValue = m_beAttackedHardValueBase;
            m_FellDownHardValue = m_fellDownHadValueBase;
        }

        /// <summary>
        /// Hides and detaches every child whose name starts with Debuff, then stops stun accounting
        /// and disables the body collider, so the dead body no longer takes part in collisions.
        /// </summary>
        public virtual void die()
        {
            IsAlive = false;
            if (m_NoumenonTransform == null)
                return;

            // Iterates backwards because clearing a child's parent removes it from the child list;
            // counting down keeps the remaining indices valid.
            for (int i = m_NoumenonTransform.childCount - 1; i >= 0; i--)
            {
                Transform child = m_NoumenonTransform.GetChild(i);
                if (child == null)
                {
                    continue;
                }

                if (child.name.StartsWith("Debuff"))
                {
                    Debuff debuff = child.GetComponent<Debuff>();
                    if (debuff != null)
                    {
                        debuff.debuffOver();
                        debuff.transform.parent = null;
                        // Moved far away and deactivated after detaching, so the ended debuff no
                        // longer follows or shows on the body.
                        debuff.transform.localPosition = new Vector3(100, 100, 0);
                        debuff.gameObject.SetActive(false);
                    }
                }
            }

            m_isCalculHardValue = false;

            if (m_NoumenonTransform.GetComponent<Collider2D>())
            {
                m_NoumenonTransform.GetComponent<Collider2D>().enabled = false;
            }
        }

        /// <summary>
        /// Wraps the state created by base.Awake in a CreatureStatePun. Every `as CreatureStatePun`
        /// cast in this class relies on this having run and yields null otherwise.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            entity_state = new CreatureStatePun(entity_state);
        }

        protected override void Start()
        {
            base.Start();

            IsNeedChangeAnimWhenSyncPos = true;

            // Requires a child named noumenon, because the second Find is called on the result of
            // the first.
            damageObject = transform.Find("noumenon").Find("damageObject");

            tip = transform.Find("noumenon/dialogBox");

            m_body_startX = m_NoumenonTransform.transform.localPosition.x;
            m_Animator = GetComponent<Animator>();
            // Seeds the shared animator speed factor from the Animator's own speed. On the owner,
            // this setter also broadcasts the value by RPC.
            AnimatorSpeedFactor = m_Animator.speed;
            IsAlive = true;
        }

        /// <summary>
        /// Order matters here. The packet timer and the last-frame position are recorded before
        /// base.Update, and everything after the active-view check runs only once the photon view
        /// is active.
        /// </summary>
        protected override void Update()
        {
            deltaTimeFromLatestNetFrame += Time.deltaTime;
            moveHandler.lastFrame_pos = transform.localPosition;

            base.Update();

            if (false == photonView.isActived)
                return;
            if (isBorn == false)
            {
                born();
            }

            // Counts down the hide time from SetBodyColliderHideTime and re-enables the collider
            // in the frame the timer reaches zero or below.
            if (boxCollider_hideTimer > 0)
            {
                boxCollider_hideTimer -= Time.deltaTime;
                if (boxCollider_hideTimer <= 0)
                {
                    m_NoumenonTransform.GetComponent<BoxCollider2D>().enabled = true;
                }
            }

            CreatureStatePun creature_state = entity_state as CreatureStatePun;

            //同步本体y
            if (isHasPun && photonView.isActived && !IsChapterEntity)
            {
                if (IsOwner)
                {
                    // 向其他端同步持续的y状态
                    if (isSyncNoumenon_y && m_NoumenonTransform != null)
                    {
                        // The owner copies its body height into the shared state only when it
                        // changed; the serializer then sends it.
                        if (entity_state.noumenon_y != m_NoumenonTransform.localPosition.y)
                        {
                            entity_state.noumenon_y = m_NoumenonTransform.localPosition.y;
                        }
                    }
                }
                else
                {
                    if (m_NoumenonTransform != null && isSyncNoumenon_y)
                    {
                        Vector3 noumenonLocalPos = m_NoumenonTransform.localPosition;

                        if (IsSyncPosUsingLerp)
                        {
                            // The lerp rate scales with how far the received height jumped between
                            // packets, clamped to 1.3–2.4 times syncNoumenonPosLerpFactor. With a
                            // factor of 10, a 0.1 jump gives 5, which is raised to 13; a 0.5 jump
                            // gives 25, which is lowered to 24.
                            float lerpLerpFactor = Mathf.Clamp(Mathf.Abs(entity_state.noumenon_y - entity_state.last_noumenon_y) / 0.2f * syncNoumenonPosLerpFactor, syncNoumenonPosLerpFactor * 1.3f, syncNoumenonPosLerpFactor * 2.4f);
                            float yPosOfnoumenon = Mathf.Lerp(noumenonLocalPos.y, entity_state.noumenon_y, Time.deltaTime * lerpLerpFactor);
                            noumenonLocalPos.y = yPosOfnoumenon;
                        }
                        else
                        {
                            noumenonLocalPos.y = entity_state.noumenon_y;
                        }

                        m_NoumenonTransform.localPosition = noumenonLocalPos;
                    }
                }
            }

            //同步属性状态
            if (!IsOwner)
            {
                // Non-owners mirror the replicated properties into their local inspector. The
                // owner does the reverse: it writes inspector changes into the state and sends
                // each changed field by RPC, addressed by the attribute index of the field's path.
                if (propertiesInspector.maxHp != creature_state.creatureProperty.MaxHP)
                {
                    propertiesInspector.maxHp = creature_state.creatureProperty.MaxHP;
                }
                if (propertiesInspector.attack != creature_state.creatureProperty.Attack)
                {
                    propertiesInspector.attack = creature_state.creatureProperty.Attack;
                }
                if (propertiesInspector.defence != creature_state.creatureProperty.Defence)
                {
                    propertiesInspector.defence = creature_state.creatureProperty.Defence;
                }
                if (propertiesInspector.critical != creature_state.creatureProperty.Critical)
                {
                    propertiesInspector.critical = creature_state.creatureProperty.Critical;
                }
                if (propertiesInspector.WhiteHp != creature_state.creatureProperty.WhiteHp)
                {
                    propertiesInspector.WhiteHp = creature_state.creatureProperty.WhiteHp;
                }
                if (propertiesInspector.CurrentHp != creature_state.currentHp)
                {
                    propertiesInspector.CurrentHp = creature_state.currentHp;
                }
            }
            else
            {
                if (isUpdateCanSendRpc == true)
                {
                    if (propertiesInspector.maxHp != creature_state.creatureProperty.MaxHP)
                    {
                        creature_state.creatureProperty.MaxHP = propertiesInspector.maxHp;
                        // Each RPC carries one field, so changing several fields in one frame
                        // sends several RPCs.
                        photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("creatureProperty.MaxHP"), propertiesInspector.maxHp);
                        // For heroes, a change to max HP or current HP also runs the daily
                        // sacrifice check, which may call rectifyPropertiesInspector.
                        if (this is Hero)
                        {
                            DailyTaskSacrifice();
                        }
                    }
                    if (propertiesInspector.attack != creature_state.creatureProperty.Attack)
                    {
                        creature_state.creatureProperty.Attack = propertiesInspector.attack;
                        photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("creatureProperty.Attack"), propertiesInspector.attack);
                    }
                    if (propertiesInspector.defence != creature_state.creatureProperty.Defence)
                    {
                        creature_state.creatureProperty.Defence = propertiesInspector.defence;
                        photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("creatureProperty.Defence"), propertiesInspector.defence);
                    }
                    if (propertiesInspector.critical != creature_state.creatureProperty.Critical)
                    {
                        creature_state.creatureProperty.Critical = propertiesInspector.critical;
                        photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("creatureProperty.Critical"), propertiesInspector.critical);
                    }
                    if (propertiesInspector.WhiteHp != creature_state.creatureProperty.WhiteHp)
                    {
                        creature_state.creatureProperty.WhiteHp = propertiesInspector.WhiteHp;
                        photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("creatureProperty.WhiteHp"), propertiesInspector.WhiteHp);
                    }
                    if (propertiesInspector.CurrentHp != creature_state.currentHp)
                    {
                        creature_state.currentHp = propertiesInspector.CurrentHp;
                        photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("currentHp"), propertiesInspector.CurrentHp);
                        if (this is Hero)
                        {
                            DailyTaskSacrifice();
                        }
                    }
                }
            }

            // Pushes AnimatorSpeed (the shared factor, capped for players) into the Animator
            // whenever the two differ.
            if (m_Animator != null && m_Animator.speed != AnimatorSpeed)
            {
                m_Animator.speed = AnimatorSpeed;
            }
        }


        /// <summary>
        /// Only heroes take part. When the daily task manager reports the sacrifice task, the
        /// properties are rectified by the subclass hook.
        /// </summary>
        private void DailyTaskSacrifice()
        {
            if (!(this is Hero))
            {
                return;
            }
            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Sacrifice))
            {
                rectifyPropertiesInspector();
            }
        }

        /// <summary>
        /// Updates the minimum X of the third entry in CompressInfoList, which lines up with the
        /// position, the third value OnPhotonSerializeView writes with ddSystem's X bounds. Returns
        /// quietly when the view or the list is missing, or when the list has fewer than three
        /// entries.
        /// </summary>
        public override void ResetPostionMin()
        {
            if (photonView == null)
            {
                return;
            }

            if (photonView.CompressInfoList == null)
            {
                return;
            }

            if (photonView.CompressInfoList.Count < 3)
            {
                return;
            }

            CompressVectorInfo cInfo = null;
            cInfo = (CompressVectorInfo)photonView.CompressInfoList[2];
            cInfo.ResetMinX(ddSystem.PositionMinXValue);
        }

        /// <summary>
        /// Counterpart of ResetPostionMin that updates the maximum X of the same entry.
        /// </summary>
        public override void ResetPostionMax()
        {
            if (photonView == null)
            {
                return;
            }

            if (photonView.CompressInfoList == null)
            {
                return;
            }

            if (photonView.CompressInfoList.Count < 3)
            {
                return;
            }

            CompressVectorInfo cInfo = null;
            cInfo = (CompressVectorInfo)photonView.CompressInfoList[2];
            cInfo.ResetMaxX(ddSystem.PositionMaxXValue);
        }

        /// <summary>
        /// Serializer for the continuous stream. Writer and reader must handle the same six values
        /// in the same order: facing, speed, position, body height, animator state and alive flag.
        /// </summary>
        public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Re-finds the system object when ddSystem has gone, for example after a level change
            // destroyed the previous one. Without a system, the X bounds below fall back to ±60.
            if(ddSystem == null)
            {
                // 修改关卡后 之前的东西要销毁    先这样处理
                GameObject system = GameObject.Find("system");
                if(system != null)
                {
                    ddSystem = system.GetComponent<DDSystem>();
                }
            }


            try
            {
                CreatureStatePun creature_state = entity_state as CreatureStatePun;

                if (stream.isWriting == true)
                {
                    // Values are quantised: speed X within ±35 and Y within ±21, both at 0.01;
                    // position X between ddSystem's bounds and Y within ±20, at 0.01; body height
                    // from 0 to 7.
                    stream.SendNext(entity_state.rootDir, -1, 1, 1);

                    stream.SendNext(
                        entity_state.ent_speed,
                        -35, 35, 0.01f,                       //X速度的最大范围
                        -21, 21, 0.01f);                      //Y速度的最大范围

                    stream.SendNext(
                        (Vector2)entity_state.ent_pos,              // 位置的X，Y，Z
                        ddSystem == null ? -60 : ddSystem.PositionMinXValue,              // 位置的X最小范围
                        ddSystem == null ? 60 : ddSystem.PositionMaxXValue,               // 位置的X最大范围
                        0.01f,                                       //X最小精度
                        -20, 20, 0.01f);                              //Y的最大范围

                    stream.SendNext(entity_state.noumenon_y, 0, 7, 0.01f); //节点的Y

                    stream.SendNext(creature_state.animator_cur_state, int.MinValue, int.MaxValue, 1);
                    stream.SendNext(creature_state.isAlive, 0, 0, 1);
                }
                else
                {
                    // Values are read in the writer's order. Position is read as a Vector2, so
                    // msgPos always has z = 0.
                    entity_state.rootDir = (int)stream.ReceiveNext();

                    double msgTime = info.timestamp;
                    Vector2 msgSpe = (Vector2)stream.ReceiveNext();
                    Vector3 msgPos = (Vector2)stream.ReceiveNext();

                    // The previous body height and animator state are kept before being
                    // overwritten, so Update can size its height lerp from the jump between
                    // packets.
                    entity_state.last_noumenon_y = entity_state.noumenon_y;
                    creature_state.animator_last_state = creature_state.animator_cur_state;

                    entity_state.noumenon_y = (float)stream.ReceiveNext();
                    creature_state.animator_cur_state = (int)stream.ReceiveNext();
                    creature_state.isAlive = (bool)stream.ReceiveNext();

                    // On the first packet the state is seeded with the received values, so the
                    // first history entry holds real data instead of defaults.
                    if (m_OldNetworkPositions.Count == 0)
                    {
                        entity_state.ent_pos = msgPos;
                        entity_state.time = msgTime;
                        entity_state.ent_speed = msgSpe;
                    }

                    // The history receives the state from before this packet, and the state then
                    // takes the new values. The queue is trimmed from the front down to
                    // m_OldNetworkPositions_size.
                    EstimateSpeedData data = new EstimateSpeedData(entity_state.ent_pos, entity_state.time, entity_state.ent_speed);
                    m_OldNetworkPositions.Enqueue(data);

                    entity_state.ent_pos = msgPos;
                    entity_state.time = msgTime;
                    entity_state.ent_speed = msgSpe;


                    m_LastSerializeTime = PhotonNetwork.time;

                    while (m_OldNetworkPositions.Count > m_OldNetworkPositions_size)
                    {
                        m_OldNetworkPositions.Dequeue();
                    }

                    // Resets the time since the latest packet. GetPredictPosition uses it to
                    // extrapolate past the newest position.
                    isGetNewData = 0;
                    deltaTimeFromLatestNetFrame = 0;

                    // Keeps only the five newest positions.
                    m_NetFramePos.Enqueue(msgPos);
                    if(m_NetFramePos.Count > 5)
                    {
                        m_NetFramePos.Dequeue();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while writing or reading is logged and swallowed, so the serializer
                // keeps running on later packets.
                Debug.LogError(ex);
            }
        }


        /// <summary>
        /// Runs the knock-down flight first, then the dash and the camera check, then base
        /// movement.
        /// </summary>
        protected override void UpdateMove()
        {
            //击倒状态
            if (m_isFellDown)
            {
                Flying(Time.deltaTime);
            }
            UpdateDashFront();
            // Fetches the camera controller lazily from the main camera, then calls
            // AvoidOutOfCamera on it every frame.
            if (ddSystem != null && ddSystem.camCtrl == null && DDSystem.MainCamera != null)
            {
                ddSystem.camCtrl = DDSystem.MainCamera.GetComponent<CameraCtrl>();
            }
            if (ddSystem != null && ddSystem.camCtrl != null)
            {
                ddSystem.camCtrl.AvoidOutOfCamera();
            }

            // A dash must move even when movement is disabled, so m_isCanMove is forced true for
            // base.UpdateMove and restored right after.
            bool tempCanMove = m_isCanMove;
            if (isDashFont)
            {
                m_isCanMove = true;
            }
            base.UpdateMove();
            m_isCanMove = tempCanMove;
        }

        #endregion

        #region 同步位置

        /// <summary>
        /// Chooses the smoothing method for a remote copy. The chasing method is used in PVE, when
        /// the remote has reported zero speed for more than five calls in a row, or when no network
        /// recorder exists for the owner; otherwise the Bezier prediction is used.
        /// </summary>
        protected override void SyncPos()
        {
            if (entity_state.ent_speed == Vector2.zero)
            {
                entSpdZero_frameCounter++;
            }
            else
            {
                entSpdZero_frameCounter = 0;
            }

            if (GameSettingMgr.singleton.gameMode == GameMode.PVE || entSpdZero_frameCounter > 5
                       || ddSystem.GetSpecificRecorder(photonView.ownerId) == null)        // PVE或玩家进入idle状态时
            {
                SyncPos_Obsolete();
            }
            else
            {                                                                              // PVP用当前帧数据预测当前位置
                Creature temp_creature = this;
                // Z is kept from the local transform because the prediction works only in 2D.
                Vector3 predictPosition = GetPredictPosition(transform.position);
                predictPosition.z = transform.position.z;                        //同步坐标z与自身坐标z一致
                
                // Steps under 0.01 only sync the facing and leave the position alone, which avoids
                // jitter.
                float v_p_distance = Vector2.Distance(predictPosition, transform.position);
                if (v_p_distance >= 0.01f)
                {
                    // When animation must follow movement, only a state that allows syncing (or
                    // idle) moves. Otherwise, for example during a hit, the creature is sent to
                    // idle and stays where it is.
                    if (IsNeedChangeAnimWhenSyncPos)
                    {
                        if (temp_creature.IsCanSyncPos() || temp_creature.IsInIdle())
                        {                                                                  //idle/skill/replenish 可正常进行同步                    
                            if (temp_creature.IsInIdle())
                            {
                                temp_creature.ToMoveAnim();
                            }
                            // Facing turns toward the movement only for X steps of 0.28 or more;
                            // smaller steps keep the replicated facing through SyncDir.
                            if (predictPosition.x != transform.position.x
                                && Mathf.Abs(predictPosition.x - transform.position.x) >= 0.28f)
                            {                                                              // 防止微抖动
                                changeDir(predictPosition.x > transform.position.x ? 1 : -1);
                            }
                            else
                            {
                                SyncDir();
                            }
                            // Steps longer than 0.1, the value of LastFlyEndInertia_time, also
                            // switch to the move animation.
                            if (v_p_distance > LastFlyEndInertia_time)
                            {
                                temp_creature.ToMoveAnim();
                            }
                            transform.position = predictPosition;
                        }
                        else
                        {                                                          // hit 等状态                          
                            temp_creature.ToIdleAnim();
                            SyncDir();
                        }
                    }
                    else
                    {
                        transform.position = predictPosition;
                        SyncDir();
                    }
                }
                else
                {
                    SyncDir();
                }
            }
        }

        /// <summary>
        /// Chasing method: each frame it moves toward the extrapolated state position at an
        /// estimated speed, or copies the received position directly when lerp syncing is off. With
        /// lerp on and no history yet, nothing moves.
        /// </summary>
        private void SyncPos_Obsolete()
        {
            // 同步位置
            if (IsSyncPosUsingLerp)
            {
                Vector3 nextPosition = entity_state.ent_pos + GetExtrapolatedPositionOffset();

                Creature temp_creature = this;
                if (m_OldNetworkPositions.Count != 0)
                {
                    // 传入最快的速度
                    var temp_speed = GetAverageNetworkSpeed();
                    // The estimate starts from the history's average speed, is raised to the
                    // latest received speed if that is higher, and gets 10% more when the latest
                    // is at least 1.1 × the average. An average of 4 and a latest of 5 give 5,
                    // then 5.5.
                    float curEstimateSpeed = temp_speed.magnitude;

                    // 补偿速度
                    if (temp_speed.magnitude < entity_state.ent_speed.magnitude)
                    {
                        curEstimateSpeed = entity_state.ent_speed.magnitude;
                    }
                    if(entity_state.ent_speed.magnitude >= temp_speed.magnitude * 1.1f)
                    {
                        curEstimateSpeed *= 1.1f;
                    }

                    // 给位置设置最小值
                    float distance00 = Vector2.Distance(transform.position, nextPosition);
                    float min_speed1 = 0f;
                    if (curEstimateSpeed == 0 && distance00 > 0f)
                    {
                        min_speed1 = temp_creature.MoveSpeed;
                    }
                    if(min_speed1 > m_max_Estimatespeed)
                    {
                        min_speed1 = m_max_Estimatespeed;
                    }
                    if (curEstimateSpeed < min_speed1)
                    {
                        curEstimateSpeed = min_speed1;
                    }

                    // 限制最大值
                    if (curEstimateSpeed > m_max_Estimatespeed)
                    {
                        curEstimateSpeed = m_max_Estimatespeed;
                    }
                    // The final speed is capped at m_max_Estimatespeed and then scaled by
                    // syncPosLerpFactor.
                    curEstimateSpeed *= syncPosLerpFactor; // 调整参数


                    // 判断本地的帧数
                    Vector3[] localArray = m_NetFramePos.ToArray();
                    // If the last two received positions are within 0.02 of each other and the
                    // received speed is below 0.1, the remote has stopped. The speed then drops to
                    // zero and the copy holds its position.
                    if(localArray.Length > 2 && Vector2.Distance(localArray[localArray.Length - 1], localArray[localArray.Length - 2]) < 0.02f 
                            && entity_state.ent_speed.magnitude < LastFlyEndInertia_time)
                    {
                        curEstimateSpeed *= 0f;
                    }

                    // A gap of more than 6 units, between the state and either the target or the
                    // current position, snaps straight to the state position instead of chasing.
                    if (Vector2.Distance(entity_state.ent_pos, nextPosition) > 6f ||
                        Vector2.Distance(entity_state.ent_pos, transform.position) > 6f)
                    {                                                           //距离相差比较大是进行一次追赶
                        Vector3 vec = entity_state.ent_pos;
                        vec.z = transform.position.z;                           //同步坐标z与自身坐标z一致
                        transform.position = vec;

                    }
                    else
                    {
                        // Moves at most deltaTime × speed and never past the target.
                        Vector3 curLerpPosition = Vector2.MoveTowards(transform.position, nextPosition, Time.deltaTime * curEstimateSpeed);
                        curLerpPosition.z = transform.position.z;                 //同步坐标z与自身坐标z一致
                        float localNextDis = Vector2.Distance(curLerpPosition, transform.position);
                        if (localNextDis >= 0.01f)
                        {
                            if (IsNeedChangeAnimWhenSyncPos)
                            {
                                if( temp_creature.IsCanSyncPos() || temp_creature.IsInIdle() )
                                {
                                    //idle/skill/replenish 可正常进行同步                    
                                    if (temp_creature.IsInIdle())
                                    {
                                        temp_creature.ToMoveAnim();
                                    }
                                    if (curLerpPosition.x != transform.position.x
                                        && Mathf.Abs(curLerpPosition.x - transform.position.x) >= 0.28f)
                                    {                                           // 防止微抖动
                                        changeDir(curLerpPosition.x > transform.position.x ? 1 : -1);
                                    }
                                    else
                                    {
                                        SyncDir();
                                    }
                                    if (localNextDis > LastFlyEndInertia_time)
                                    {
                                        temp_creature.ToMoveAnim();
                                    }
                                    transform.position = curLerpPosition;
                                }
                                else
                                {                                                //   hit 等状态                          
                                    temp_creature.ToIdleAnim();
                                    SyncDir();
                                }
                            }
                            else
                            {
                                transform.position = curLerpPosition;
                                SyncDir();
                            }
                        }
                        else
                        {
                            SyncDir();
                        }
                    }
                }
            }
            else
            {
                transform.position = entity_state.ent_pos;
                SyncDir();
            }
        }

        /// <summary>
        /// Returns the next position for the Bezier method. Without a recorder for the owner, or
        /// with fewer than three stored positions or packet times, it falls back to the state
        /// position plus the extrapolated offset.
        /// </summary>
        private Vector3 GetPredictPosition(Vector2 currentPosition)
        {
            if (tugAtTime > 0f)
            {
                tugAtTime -= Time.deltaTime;
            }

            Vector3[] oldNetFrame_speedAndPos = m_NetFramePos.ToArray();
            MyPhotonNetRecorder myRecorder = ddSystem.GetSpecificRecorder(photonView.ownerId);

            if (myRecorder == null)
            {
                return entity_state.ent_pos + GetExtrapolatedPositionOffset();
            }
            double[] oldNetFrame_time = myRecorder.m_NetFrameTime.ToArray();
            if (oldNetFrame_speedAndPos.Length < 3 || oldNetFrame_time.Length < 3)
            {
                return entity_state.ent_pos + GetExtrapolatedPositionOffset();
            }

            // 拉扯
            if (Vector2.Distance(currentPosition, entity_state.ent_pos) > 4f && IsAlive
                             && tugAtTime <= 0)
            {
                // More than 4 units away, while alive and with no cooldown running: snap to the
                // state position and start the 0.1 s cooldown.
                Debug.LogWarning("强制拉扯  " + currentPosition + "   " + entity_state.ent_pos);
                tugAtTime = LastFlyEndInertia_time;

                return entity_state.ent_pos;
            }

            // 计算速度
            Vector2 tempSpeed = entity_state.ent_speed;
            // Vertical speed is weighted 1.3 times before the prediction.
            tempSpeed.y *= 1.3f;
            float agv_netTime = myRecorder.GetAverageNetInterval();

            // 计算距离
            Vector2 point0, point1, point2, point3; 
            // Control points: P0 is the current position and P1 is one frame ahead at the received
            // speed. P2 is the newest received position pushed ahead by half the speed times
            // (average packet interval + time since that packet), and P3 is half a frame beyond
            // P2. Speed (2,0), interval 0.1, 0.02 s since the packet and a 0.016 s frame put P2
            // 0.12 ahead and P3 0.016 further.
            point0 = currentPosition;
            point1 = currentPosition + tempSpeed * Time.deltaTime;
            point2 = (Vector2)oldNetFrame_speedAndPos[oldNetFrame_speedAndPos.Length - 1] + 
                            tempSpeed * (agv_netTime + deltaTimeFromLatestNetFrame) * mineNextFrameFactor;
            point3 = point2 + tempSpeed * Time.deltaTime * mineNextFrameFactor;

            // 插值函数选择
            float lerpFuncDistance4 = 0.25f;

            // The curve is taken at t = 0.25 each frame, weighting P0 and P1 about 0.42 each, P2
            // 0.14 and P3 0.016. For a stopped remote, t drops to 0.01 and the copy barely moves.
            if (Vector2.Distance(oldNetFrame_speedAndPos[oldNetFrame_speedAndPos.Length - 1], oldNetFrame_speedAndPos[oldNetFrame_speedAndPos.Length - 2]) < 0.02f 
                 && tempSpeed.magnitude < LastFlyEndInertia_time)
            {
                lerpFuncDistance4 = 0.01f;
            }

            return SmoothMove(point0, point1, point2, point3, lerpFuncDistance4);
        }

        /// <summary>
        /// 三次贝塞尔曲线插值
        /// </summary>
        private Vector2 SmoothMove(Vector2 pos_0, Vector2 pos_1, Vector2 pos_2, Vector2 pos_3, float dt)
        {
            // The dt argument is the curve parameter t, not a time step. Expanding B(t) = (1−t)³P0
            // + 3(1−t)²tP1 + 3(1−t)t²P2 + t³P3 gives these coefficients, so t = 0 returns P0 and t
            // = 1 returns P3.
            Vector2 cubicCoef = pos_3 - 3f * pos_2 + 3f * pos_1 - pos_0;
            Vector2 squareCoef = 3f * pos_2 - 6f * pos_1 + 3f * pos_0;
            Vector2 linearCoef = 3f * pos_1 - 3f * pos_0;

            Vector2 result = Vector2.zero;
            result.x = cubicCoef.x * Mathf.Pow(dt, 3f) + squareCoef.x * dt * dt + linearCoef.x * dt + pos_0.x;
            result.y = cubicCoef.y * Mathf.Pow(dt, 3f) + squareCoef.y * dt * dt + linearCoef.y * dt + pos_0.y;
            return result;
        }

        /// <summary>
        /// The base versions allow syncing, do nothing for the animation switches and report not
        /// idle.
        /// </summary>
        public virtual bool IsCanSyncPos()
        {
            return true;
        }

        /// <summary>
        /// Set true in Start. When false, syncing moves the transform without touching animations.
        /// </summary>
        public bool IsNeedChangeAnimWhenSyncPos { get; set; }

        public virtual void ToMoveAnim()
        {
        }

        public virtual void ToIdleAnim()
        {
        }

        public virtual bool IsInIdle()
        {
            return false;
        }

        #endregion

        #region 受击

        public virtual void DebuffTrigger(Debuff debuff)
        {
        }

        public virtual void SetIsCanBeAttacked(bool isCan)
        {
            m_isCanBeAttacked = isCan;
        }

        /// <summary>
        /// A hit counts only when the protection flag is set and the body collider is enabled.
        /// </summary>
        public bool GetIsCanBeAttacked()
        {
            return m_isCanBeAttacked && BodyCollider.enabled;
        }

        /// <summary>
        /// Applies debuff damage scaled by damage_factor. The full number is shown first, then the
        /// amount is capped at CurrentHp − 1 so a debuff cannot take the last HP point: at 30 HP, a
        /// 50 hit shows −50 but deducts 29. The deduction goes through DamageCalculateByDebuff,
        /// which acts only on the view's owner.
        /// </summary>
        public virtual int BeAttackedByDebuff(int damage, Debuff.DebuffType debuffType = Debuff.DebuffType.None, Transform attacker = null)
        {
            if (!IsAlive)
            {
                return 0;
            }

            int realDamage = (int)(damage_factor * damage);
            if (!m_isCanBeAttacked)
            {
                return 0;
            }

            DamageValueShow(-realDamage, false, debuffType);

            // Debuff不会致死
            if (propertiesInspector.CurrentHp <= realDamage)
            {
                realDamage = propertiesInspector.CurrentHp - 1;
                if (realDamage < 0)
                {
                    realDamage = 0;
                }
            }
            if (realDamage > 0)
            {
                DamageCalculateByDebuff(realDamage, null);
            }

            // Statistics need an attacker. A hit hero adds to its received damage, capped at its
            // current HP, and a hit monster credits the attacking hero's total damage when the
            // attacker has a Hero component.
            if (attacker != null)
            {
                if (this is Hero)
                {
                    Hero hero = (Hero)this;
                    StatisticsData.Instance.GetStatisticsPersonalData(hero.UserUniqueID).received_damage +=
                        realDamage <= hero.propertiesInspector.CurrentHp ? realDamage : hero.propertiesInspector.CurrentHp;
                }
                else if (this is Monster)
                {
                    Hero attackerHero = attacker.GetComponent<Hero>();
                    if (attackerHero != null)
                    {
                        StatisticsData.Instance.GetStatisticsPersonalData(attackerHero.UserUniqueID).total_damage += realDamage;
                    }
                }
            }

            // Broadcasts to every component on this object and its children, passing the direction
            // opposite to the facing; missing receivers are allowed.
            gameObject.BroadcastMessage("CreatureBeAttacked", -getDir(), SendMessageOptions.DontRequireReceiver);
            return realDamage;
        }

        /// <summary>
        /// Main hit path. Defence-reduced damage is stored in atk_info, hero or monster hooks
        /// adjust it, and then the protection check, HP deduction, statistics and after-hit hooks
        /// run in that order. Because the hooks run before the protection check, their effects
        /// (such as a shield counter) still happen when the hit is then shown as 0.
        /// </summary>
        public virtual int BeAttacked(AttackInfo atk_info, float back_dis, bool isCalculDamage)
        {
            if (!IsAlive)
            {
                return 0;
            }

            int originDamage = atk_info.origin_damage;
            bool isCritical = atk_info.isCritial;
            int hardValue = atk_info.hard_value;
            Transform attacker = atk_info.attacker;

            last_beAttackedAction_name = atk_info.action_name;
            isFlyingObj = atk_info.isFlyingObj;
            // For a flying object with an owner, the owner is stored as the last attacker.
            lastAttacker = getLastAttacker(attacker);
            last_attack_prop = atk_info.prop_name;

            // The critical multiplier is 1.5; see calPureDamange.
            int pureDamage = calPureDamange(originDamage, propertiesInspector.defence, damage_factor, isCritical, 1.5f);

            atk_info.origin_damage = originDamage;
            atk_info.real_damage = pureDamage;
            atk_info.hard_value = hardValue;
            atk_info.isCritial = isCritical;
            // back_dis > 0 pushes the creature toward positive X, and that case is recorded as an
            // attack from the LEFT.
            atk_info.attack_dir = back_dis > 0f ? DIR.LEFT : DIR.RIGHT;
            atk_info.injurer = transform;
            atk_info.attacker = attacker;
            atk_info.isCanBeAttacked = isCalculDamage;

            // The result is the adjusted atk_info.real_damage times ddSystem's damage factor for
            // the target's side.
            int realDamage = doBeforeBeAttacked(ref atk_info, back_dis, isCalculDamage);
            Vector3 damagePos = getDamageValuePosition(back_dis, attacker);
            int dir = back_dis > 0f ? 1 : -1;

            // Hits with isIgnoreProtect bypass the protection flag.
            if (!atk_info.isIgnoreProtect && !m_isCanBeAttacked)
            {
                DamageValueShow(0, dir, isCritical, damagePos, Debuff.DebuffType.None);
                return 0;
            }

            // With isCalculDamage false, nothing is shown or deducted, but statistics and
            // after-hit hooks still run with the computed amount.
            if (isCalculDamage)
            {
                DamageValueShow(-realDamage, dir, isCritical, damagePos, Debuff.DebuffType.None);
                DamageCalculate(realDamage);
            }

            doDamageStatistics(attacker, realDamage);
            doAfterBeAttacked(atk_info);

            gameObject.BroadcastMessage("CreatureBeAttacked", dir, SendMessageOptions.DontRequireReceiver);
            return realDamage;
        }

        /// <summary>
        /// Returns null for a null attacker. If the attacker is a flying object with an owner, the
        /// owner is returned instead.
        /// </summary>
        private Transform getLastAttacker(Transform attacker)
        {
            Transform result = null;
            if (attacker != null)
            {
                result = attacker;
                // 飞行物的攻击者为其主人
                FlyingObj flyingObj = attacker.GetComponent<FlyingObj>();
                if (flyingObj != null && flyingObj.GetOwner())
                {
                    result = flyingObj.GetOwner();
                }
            }
            return result;
        }

        /// <summary>
        /// Damage = attack / (1 + defence / 35), times criticalFactor on a crit, floored at attack
        /// / 7 + 2, then times the target's damage factor, truncating to int at each step. Attack
        /// 100 and defence 35 give 50, a crit gives 75, the floor is 16, so the result is 75.
        /// Defence 350 gives 9, which is raised to 16.
        /// </summary>
        private int calPureDamange(int attackerDamage, int myDefence, float myDamageFactor, bool isCritical, float criticalFactor)
        {
            int damage = (int)(attackerDamage / (1f + myDefence / 35f));
            if (isCritical)
            {
                damage = (int)(damage * criticalFactor);
            }

            // 最低伤害
            int minDamage = attackerDamage / 7 + 2;
            if (damage < minDamage)
            {
                damage = minDamage;
            }

            damage = (int)(myDamageFactor * damage);
            return damage;
        }

        /// <summary>
        /// Only for HeroBase targets. The Hero hook may rewrite real_damage, then a counter stance,
        /// shield parry and spirit chain each reduce it in turn, and the final value is stored back
        /// into attackInfo.
        /// </summary>
        private int heroBaseDamageBefore(ref AttackInfo attackInfo, float backDistance, bool isCalculDamage)
        {
            HeroBase heroBase = (HeroBase)this;
            int damage = attackInfo.real_damage;

            if (this is Hero)
            {
                heroDamageBeforeHandle(ref attackInfo);
                damage = attackInfo.real_damage;
            }
            if (heroBase.isCanCounterAttack)
            {
                damage = shieldCounter(damage, 0f, backDistance);
            }
            if (heroBase.isDefenseByShield)
            {
                damage = shieldParrying(damage, attackInfo.hard_value, backDistance, attackInfo.attacker, 0.3f);
            }
            if (heroBase.isChainOfSpirit)
            {
                damage = doChainOfSpirit(damage, isCalculDamage, heroBase);
            }

            attackInfo.real_damage = damage;
            return damage;
        }

        /// <summary>
        /// Shares hits of 5 or more with the first other hero in ddSystem.heros whose
        /// MyMath.DistanceYHalf distance is under 8. The victim keeps 90% minus a 30% share, so 100
        /// becomes 90 − 30 = 60. The partner takes 30 as Confused debuff damage only if its HP is
        /// above 30, but the victim's reduction applies either way.
        /// </summary>
        private int doChainOfSpirit(int damage, bool isCalculDamage, HeroBase temp_heroBase)
        {
            int result = damage;
            if (m_isCanBeAttacked && damage >= 5 && isCalculDamage)
            {
                // 寻找附近的队友分担伤害
                HeroBase partner = null;
                for (int i = 0; i < ddSystem.heros.Count; i++)
                {
                    HeroBase hero = ddSystem.heros[i];
                    if (hero != null && hero != temp_heroBase)
                    {
                        float distance = MyMath.DistanceYHalf(hero.transform.position, transform.position);
                        if (distance < 8f)
                        {
                            partner = hero;
                            break;
                        }
                    }
                }

                if (partner != null)
                {
                    result = (int)(damage * 0.9f);
                    int shareDamage = (int)(damage * 0.3f);
                    result -= shareDamage;
                    if (partner.propertiesInspector.CurrentHp > shareDamage)
                    {
                        partner.BeAttackedByDebuff(shareDamage, Debuff.DebuffType.Confused, null);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only a hit from the side the creature faces (backDistance and facing with opposite
        /// signs) is parried. For a stun value of 20 or less, damage × 0.3 + 1 (100 → 31), a
        /// joystick rumble, and a non-boss monster attacker with a flinch threshold under 100 is
        /// flinched. Below 50, damage × 0.5 + 1 (100 → 51). From 50 up, the damage passes
        /// unchanged.
        /// </summary>
        private int shieldParrying(int damage, int attackStrength, float backDistance, Transform attacker, float damageFactor = 0.3f)
        {
            int result = damage;
            if (backDistance * getDir() < 0f)
            {
                if (attackStrength <= 20)
                {
                    if (this is Hero)
                    {
                        Hero hero = this as Hero;
                        ddSystem.joystickCtrl.ShakeJoystick(hero.GetInputDevice(), 0.3f, attackStrength);
                    }
                    result = (int)(damage * damageFactor) + 1;

                    if (attacker != null)
                    {
                        Monster monster = attacker.GetComponent<Monster>();
                        if (monster != null && !monster.m_isBoss && monster.m_beAttackedHardValue < 100)
                        {
                            monster.AntiInjuryByShield();
                        }
                    }
                }
                else if (attackStrength < 50)
                {
                    if (this is Hero)
                    {
                        Hero hero = this as Hero;
                        ddSystem.joystickCtrl.ShakeJoystick(hero.GetInputDevice(), 0.3f, attackStrength);
                    }
                    result = (int)(damage * 0.5f) + 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same facing test. Its only caller passes factor 0, so a counter stance cancels
        /// a frontal hit completely and triggers CounterAttack.
        /// </summary>
        private int shieldCounter(int damage, float damageFactor, float backDistance)
        {
            int result = damage;
            if (backDistance * getDir() < 0f)
            {
                result = (int)(result * damageFactor);
                DoCounterAttack();
            }
            return result;
        }

        /// <summary>
        /// AttackInfo is a reference type, so changes the subscriber makes to real_damage are seen
        /// by the caller, which reads it back.
        /// </summary>
        private void heroDamageBeforeHandle(ref AttackInfo attackInfo)
        {
            CharacterBeAttackedSub.GetInstance().CharacterBeAttacked(attackInfo);
        }

        /// <summary>
        /// The subscriber may rewrite attackInfo.real_damage, and the rewritten value is returned.
        /// </summary>
        private int monsterDamageBefore(ref AttackInfo attackInfo)
        {
            int damage = attackInfo.real_damage;
            MonsterBeAttackedSub.Instance.beAttackedBefore(attackInfo);
            damage = attackInfo.real_damage;
            return damage;
        }

        /// <summary>
        /// Offset of the floating damage number relative to the creature, normally the body
        /// collider centre moved 0.3 toward the push direction. For a boss hit by an attacker, the
        /// midpoint between the attacker's noumenon/damageObject collider and the body collider is
        /// used instead.
        /// </summary>
        private Vector3 getDamageValuePosition(float back_dis, Transform attacker)
        {
            Vector3 position = Vector3.zero;
            if (this is Monster && GetComponent<Monster>().m_isBoss && attacker != null)
            {
                BoxCollider2D attackCollider = attacker.Find("noumenon/damageObject").GetComponent<BoxCollider2D>();
                if (attackCollider != null)
                {
                    // 取攻击碰撞盒与身体碰撞盒的中点
                    BoxCollider2D bodyCollider = m_NoumenonTransform.GetComponent<BoxCollider2D>();
                    Vector3 attackCenter = attackCollider.bounds.center;
                    Vector3 bodyCenter = bodyCollider.bounds.center;
                    position = new Vector3((attackCenter.x + bodyCenter.x) / 2f, (attackCenter.y + bodyCenter.y) / 2f, 0f);
                    position -= transform.localPosition;
                }
                else
                {
                    position = m_NoumenonTransform.GetComponent<BoxCollider2D>().bounds.center - transform.position;
                    position.x += back_dis > 0f ? 0.3f : -0.3f;
                }
            }
            else
            {
                position = m_NoumenonTransform.GetComponent<BoxCollider2D>().bounds.center - transform.position;
                position.x += back_dis > 0f ? 0.3f : -0.3f;
            }
            return position;
        }

        /// <summary>
        /// Heroes take damage scaled by MonsterDamageFactor and monsters by HeroDamageFactor, after
        /// their hooks; any other creature keeps real_damage as is.
        /// </summary>
        private int doBeforeBeAttacked(ref AttackInfo attackInfo, float backDistance, bool isCalculDamage)
        {
            int damage = attackInfo.real_damage;
            if (this is HeroBase)
            {
                damage = heroBaseDamageBefore(ref attackInfo, backDistance, isCalculDamage);
                damage = (int)(damage * ddSystem.MonsterDamageFactor);
            }
            else if (this is Monster)
            {
                damage = monsterDamageBefore(ref attackInfo);
                damage = (int)(damage * ddSystem.HeroDamageFactor);
            }
            return damage;
        }

        /// <summary>
        /// Received damage is capped at the hero's current HP. Damage dealt by a monster's attacker
        /// is credited to the hero behind it, either directly or through an ExtraObjInNet's owner
        /// hero.
        /// </summary>
        private void doDamageStatistics(Transform attacker, int realDamage)
        {
            if (this is Hero)
            {
                Hero hero = (Hero)this;
                StatisticsData.Instance.GetStatisticsPersonalData(hero.UserUniqueID).received_damage +=
                    realDamage <= hero.propertiesInspector.CurrentHp ? realDamage : hero.propertiesInspector.CurrentHp;

                if (attacker != null)
                {
                    Hero attackerHero = lastAttacker.GetComponent<Hero>();
                    if (attackerHero != null)
                    {
                        StatisticsData.Instance.GetStatisticsPersonalData(attackerHero.UserUniqueID).total_damage += realDamage;
                    }
                }
            }
            else if (this is Monster && attacker != null)
            {
                Hero attackerHero = lastAttacker.GetComponent<Hero>();
                if (attackerHero == null)
                {
                    ExtraObjInNet extraObj = lastAttacker.GetComponent<ExtraObjInNet>();
                    if (extraObj != null)
                    {
                        attackerHero = extraObj.OwnerHero;
                    }
                }
                if (attackerHero != null)
                {
                    StatisticsData.Instance.GetStatisticsPersonalData(attackerHero.UserUniqueID).total_damage += realDamage;
                }
            }
        }

        /// <summary>
        /// Hands a clone to the after-hit subscriber, so its changes do not reach the caller's
        /// atk_info. Only HeroBase targets notify.
        /// </summary>
        private void doAfterBeAttacked(AttackInfo attackInfo)
        {
            AttackInfo cloneInfo = attackInfo.Clone();
            if (this is HeroBase)
            {
                CharacterBeAttackedAfterSub.GetInstance().CharacterBeAttackedAfter(cloneInfo);
            }
        }

        /// <summary>
        /// Only shows the number for a hit on a lying creature; nothing is deducted here.
        /// </summary>
        public void BeAttackedLie(AttackInfo atk_info, float back_dis)
        {
            if (!IsAlive)
            {
                return;
            }

            bool isCritical = atk_info.isCritial;
            int realDamage = calPureDamange(atk_info.origin_damage, propertiesInspector.defence, damage_factor, isCritical, 1.5f);
            Vector3 damagePos = getDamageValuePosition(back_dis, atk_info.attacker);
            int dir = back_dis > 0f ? 1 : -1;

            if (!m_isCanBeAttacked)
            {
                DamageValueShow(0, dir, isCritical, damagePos, Debuff.DebuffType.None);
            }
            else
            {
                DamageValueShow(-realDamage, dir, isCritical, damagePos, Debuff.DebuffType.None);
            }
        }

        /// <summary>
        /// Remote side of a hit. It unpacks a JSON object with short keys into the values named
        /// below, deducts the damage first, and then plays death, a flinch with knock-back, or
        /// knock-back alone.
        /// </summary>
        [PunRPC]
        protected void RpcBeAttacked(string attackInfoStr)
        {
            Dictionary<string, object> attackInfo = MiniJSON.Json.Deserialize(attackInfoStr) as Dictionary<string, object>;
            int damage = Convert.ToInt32(attackInfo["a_d"]);
            bool isCritical = Convert.ToBoolean(attackInfo["a_c"]);
            int hardValue = Convert.ToInt32(attackInfo["a_h"]);
            float backDis = Convert.ToSingle(attackInfo["a_b"]);
            float fellDownDis = Convert.ToSingle(attackInfo["a_f_d"]);
            float fellDownHeight = Convert.ToSingle(attackInfo["a_f_h"]);
            float fellDownDirX = Convert.ToSingle(attackInfo["a_f_x"]);
            float fellDownDirY = Convert.ToSingle(attackInfo["a_f_y"]);
            Vector3 fellDownDir = new Vector3(fellDownDirX, fellDownDirY, 0f);
            string effectName = Convert.ToString(attackInfo["a_e"]);
            string effectName2 = Convert.ToString(attackInfo["a_e_d"]);
            bool isBeAttacked = Convert.ToBoolean(attackInfo["b_a"]);
            bool isAlive = Convert.ToBoolean(attackInfo["i_a"]);

            DamageCalculate(damage);

            int dir = backDis > 0f ? 1 : -1;
            // Dies if already dead locally or if the sender marked the creature dead.
            if (!IsAlive || !isAlive)
            {
                RpcBeAttackDie(fellDownDir, fellDownDis, hardValue, fellDownHeight);
            }
            else if (isBeAttacked)
            {
                BeAttacked();
                KnockBack(backDis);
            }
            else
            {
                KnockBack(backDis);
            }

            // Messages, hit effects and tint are skipped while a hit animation is already playing;
            // the damage number is shown either way.
            if (!IsInBeAttackedAnim())
            {
                SendMessage("CreatureBeAttacked", dir, SendMessageOptions.DontRequireReceiver);
                SendMessage("CreatureBeAttackedHardValue", hardValue, SendMessageOptions.DontRequireReceiver);
                // An empty effect name means no effect.
                if (!effectName.Equals(string.Empty))
                {
                    ShowEffect(effectName, dir);
                }
                if (!effectName2.Equals(string.Empty))
                {
                    ShowEffect(effectName2, dir);
                }

                if (MyCreateureType == CreatureType.Enemy)
                {
                    ddSystem.beAttackedColorSys.ctrlBeAttackedColor(transform, ddSystem.beAttackedColorSys.beAttackedColor, ddSystem.beAttackedColorSys.beAttackedColor_duration);
                }
                else if (MyCreateureType == CreatureType.Player)
                {
                    ddSystem.beAttackedColorSys.ctrlBeAttackedColor(transform, ddSystem.beAttackedColorSys.beAttackedColor, ddSystem.beAttackedColorSys.beAttackedColor_duration);
                }
            }

            if (m_NoumenonTransform != null && m_bodyCollider != null)
            {
                Vector3 damagePos = Vector3.zero;
                damagePos = m_bodyCollider.bounds.center - transform.position;
                damagePos.x += backDis > 0f ? 0.3f : -0.3f;
                DamageValueShow(-damage, dir, isCritical, damagePos, Debuff.DebuffType.None);
            }

            if (this is HeroBase)
            {
                HeroBase heroBase = (HeroBase)this;
                // A spirit chain on this hero passes the hit on to others when the damage is 3 or
                // more and the hero is not protected.
                if (m_isCanBeAttacked && heroBase.isChainOfSpirit && damage >= 3)
                {
                    heroBase.OtherTriggerChainOfSpirit(damage);
                }
            }
        }

        protected virtual void RpcBeAttackDie(Vector3 fellDownDir, float fellDownDis, int hardValue, float fellDownHeight = 0.8f)
        {
        }

        /// <summary>
        /// Places a pooled effect just behind the hit (0.15 against dir, 0.1 down) and lifts its
        /// children, except shadow, to one tenth of the body height above the body centre. For dir
        /// −1 it mirrors the effect with negative Z scale and a 180° Y rotation.
        /// </summary>
        private void ShowEffect(string effect_name, int dir)
        {
            GameObject effect = ddSystem.effectsMgr.getEffectByName(effect_name);
            if (effect == null)
            {
                return;
            }

            Vector3 effectPos = Vector3.zero;
            effectPos.x = transform.position.x;
            effectPos.x -= dir * 0.15f;
            effectPos.y = transform.position.y;
            effectPos.y -= 0.1f;
            effect.transform.position = effectPos;

            // 特效子节点放在身体中部偏上，影子除外
            Vector3 childPos = effectPos;
            childPos.y = m_bodyCollider.bounds.center.y + m_bodyCollider.bounds.size.y / 10f;
            for (int i = 0; i < effect.transform.childCount; i++)
            {
                Transform child = effect.transform.GetChild(i);
                if (!child.name.Equals("shadow"))
                {
                    child.position = childPos;
                }
            }

            if (dir == 1)
            {
                Vector3 scale = effect.transform.localScale;
                scale.z = 1f;
                effect.transform.localScale = scale;
                effect.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                if (effect.GetComponent<Entity>())
                {
                    effect.GetComponent<Entity>().changeDir(1);
                }
            }
            else
            {
                Vector3 scale = effect.transform.localScale;
                scale.z = -1f;
                effect.transform.localScale = scale;
                effect.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                if (effect.GetComponent<Entity>())
                {
                    effect.GetComponent<Entity>().changeDir(-1);
                }
            }
        }

        public int HardValueAddupFellDown
        {
            get { return m_hardValueAddUp_fellDown; }
            set { m_hardValueAddUp_fellDown = value; }
        }

        /// <summary>
        /// Decides the reaction to a hit's stun value. A shielded hero facing the hit only slides
        /// for 20 or less, or flinches below 50. A hero with weapon category 0 during a common
        /// attack or special action, or while praying, cannot flinch but can still be knocked down.
        /// </summary>
        protected void HardValueCalculate(int hardValue, float backDis, Vector3 fellDownDir, float fellDownDis, int fellDownDamage, float fellDownHeight = 0.8f)
        {
            if (!IsAlive)
            {
                return;
            }

            bool isCanBeAttackedAnim = true;
            if (this is Hero)
            {
                // 盾牌防御
                if (backDis * getDir() < 0f && GetComponent<Hero>().isDefenseByShield)
                {
                    if (hardValue <= 20)
                    {
                        KnockBack(backDis);
                        return;
                    }
                    if (hardValue < 50)
                    {
                        KnockBack(backDis);
                        BeAttacked();
                        beAttackedTimes++;
                        return;
                    }
                }

                HeroAnim heroAnim = GetComponent<HeroAnim>();
                Hero hero = (Hero)this;
                if (hero.Weapon && hero.Weapon.category == 0)
                {
                    if (heroAnim.isCommonAttack() || heroAnim.isSpecialAction())
                    {
                        isCanBeAttackedAnim = false;
                    }
                }
                if (heroAnim.IsPraying())
                {
                    isCanBeAttackedAnim = false;
                }
            }

            // Window mode adds this hit to the hits of the last 300 frames. With thresholds 1 and
            // 3, a hit of 1 totals 1 and flinches; a hit of 2 within 300 frames then totals 3,
            // knocks down and clears the history. A total below the flinch threshold only slides.
            if (!m_isHardValueAddUp)
            {
                int curFrame = Time.frameCount;
                int totalHardValue = hardValue;
                List<int> overdueFrames = new List<int>();
                bool isClear = false;

                foreach (int frame in frame_hardValuePair.Keys)
                {
                    if (curFrame - frame <= hardValueFrameLimit)
                    {
                        totalHardValue += frame_hardValuePair[frame];
                    }
                    else
                    {
                        overdueFrames.Add(frame);
                    }
                }

                if (totalHardValue >= m_FellDownHardValue)
                {
                    isClear = true;
                    // Stores this knock-down's damage in case the flight hits a wall.
                    attackByWallDamge = fellDownDamage;
                    FellDown(fellDownDir, fellDownDis, hardValue, fellDownHeight);
                }
                else if (totalHardValue >= m_beAttackedHardValue && isCanBeAttackedAnim)
                {
                    BeAttacked();
                    KnockBack(backDis);
                    beAttackedTimes++;
                    if (beAttackedTimes >= 2 && m_isClearHardValueWhenBeAttacked)
                    {
                        isClear = true;
                        StartCoroutine(BeAttackedManyTimesDelay());
                    }
                }
                else
                {
                    KnockBack(backDis);
                }

                // Hits that do not clear the history are recorded under the current frame, with
                // several hits in one frame adding up. Stale frames are removed afterwards,
                // because the dictionary can't be changed while it is being enumerated.
                if (isClear)
                {
                    beAttackedTimes = 0;
                    frame_hardValuePair.Clear();
                }
                else
                {
                    if (frame_hardValuePair.ContainsKey(curFrame))
                    {
                        frame_hardValuePair[curFrame] += hardValue;
                    }
                    else
                    {
                        frame_hardValuePair.Add(curFrame, hardValue);
                    }
                    foreach (int frame in overdueFrames)
                    {
                        frame_hardValuePair.Remove(frame);
                    }
                }
            }
            else
            {
                // Additive mode ignores hits while IsBeAttackedOrFellDown reports true, and
                // compares the running sums with the base thresholds using a strict >. With bases
                // 1 and 3 and hits of 2, the first hit brings both sums to 2 and flinches; the
                // second brings the fall sum to 4 and knocks down. Every fourth counted hit sends
                // BeAttackedManyTimes 0.6 s later.
                if (IsBeAttackedOrFellDown())
                {
                    return;
                }

                m_hardValueAddUp_beAttacked += hardValue;
                m_hardValueAddUp_fellDown += hardValue;
                if (m_hardValueAddUp_fellDown > m_fellDownHadValueBase)
                {
                    m_hardValueAddUp_fellDown = 0;
                    m_hardValueAddUp_beAttacked = 0;
                    attackByWallDamge = fellDownDamage;
                    FellDown(fellDownDir, fellDownDis, hardValue, fellDownHeight);
                }
                else if (m_hardValueAddUp_beAttacked > m_beAttackedHardValueBase)
                {
                    m_hardValueAddUp_beAttacked = 0;
                    BeAttacked();
                    KnockBack(backDis);
                }
                else
                {
                    KnockBack(backDis);
                }

                beAttackedTimes++;
                if (beAttackedTimes >= 4)
                {
                    beAttackedTimes = 0;
                    StartCoroutine(BeAttackedManyTimesDelay());
                }
            }
        }

        protected virtual bool IsBeAttackedOrFellDown()
        {
            return false;
        }

        /// <summary>
        /// Sends BeAttackedManyTimes after 0.6 s; no receiver is required.
        /// </summary>
        private IEnumerator BeAttackedManyTimesDelay()
        {
            yield return new WaitForSeconds(0.6f);
            SendMessage("BeAttackedManyTimes", SendMessageOptions.DontRequireReceiver);
        }

        public void DoCounterAttack()
        {
            CounterAttack();
        }

        /// <summary>
        /// A flinch with zero knock-back distance, used on a monster whose attack was parried by a
        /// shield.
        /// </summary>
        public void AntiInjuryByShield()
        {
            beAttackedTimes++;
            BeAttacked();
            KnockBack(0f);
        }

        public virtual void HardValueHandle(int hardValue, float backDis, Vector3 fellDownDir, float fellDownDis, int fellDownDamage = 10, float fellDownHeight = 0.8f)
        {
        }

        /// <summary>
        /// Takes a pooled number from the damage value manager and starts it at the given offset.
        /// Callers pass negative amounts for damage and 0 for a blocked hit.
        /// </summary>
        public virtual void DamageValueShow(int damage, int dir, bool isCritical, Vector3 pos, Debuff.DebuffType debuffType = Debuff.DebuffType.None)
        {
            DamageValue.DamageValueInfo valueInfo = new DamageValue.DamageValueInfo();
            valueInfo.offset = pos;
            valueInfo.dir = dir;
            valueInfo.isCritial = isCritical;
            valueInfo.debuffType = debuffType;

            DamageValue damageValue = ddSystem.damageValueMgr.GetDamageValue();
            damageValue.Init(damage, transform, valueInfo);
        }

        /// <summary>
        /// Variant that computes its own offset: the body centre nudged 0.3 against the facing,
        /// with the number's direction taken from the sign of the local Z scale.
        /// </summary>
        public virtual void DamageValueShow(int damage, bool isCritical = false, Debuff.DebuffType debuffType = Debuff.DebuffType.None)
        {
            Vector3 offset = BodyCollider.bounds.center - transform.position;
            offset.x += getDir() > 0 ? -0.3f : 0.3f;
            int dir = transform.localScale.z > 0f ? -1 : 1;

            DamageValue.DamageValueInfo valueInfo = new DamageValue.DamageValueInfo();
            valueInfo.offset = offset;
            valueInfo.dir = dir;
            valueInfo.isCritial = isCritical;
            valueInfo.debuffType = debuffType;

            DamageValue damageValue = ddSystem.damageValueMgr.GetDamageValue();
            damageValue.Init(damage, transform, valueInfo);
        }

        /// <summary>
        /// Shows the number and deducts the damage in one call.
        /// </summary>
        public virtual void DamageCalculate(int damage, int dir, bool isCritical, Vector3 damage_pos)
        {
            DamageValueShow(-damage, dir, isCritical, damage_pos, Debuff.DebuffType.None);
            DamageCalculate(damage);
        }

        /// <summary>
        /// Same white-HP-first deduction as DamageCalculate, but only on the client that owns the
        /// view; on other clients nothing changes.
        /// </summary>
        public virtual void DamageCalculateByDebuff(int damage, AttackInfo attackInfo = null)
        {
            if (photonView.isMine)
            {
                // 先扣白血
                int leftDamage = damage - propertiesInspector.WhiteHp;
                if (leftDamage > 0)
                {
                    propertiesInspector.CurrentHp -= leftDamage;
                    propertiesInspector.WhiteHp = 0;
                }
                else
                {
                    propertiesInspector.WhiteHp -= damage;
                }

                if (propertiesInspector.CurrentHp <= 0)
                {
                    IsAlive = false;
                }
            }
        }

        /// <summary>
        /// White HP absorbs damage first. With 20 white HP, 50 damage empties it and takes 30 HP,
        /// while 15 damage leaves 5 white HP. CurrentHp clamps at zero, and reaching zero marks the
        /// creature dead through IsAlive.
        /// </summary>
        public virtual void DamageCalculate(int damage)
        {
            // 先扣白血
            int leftDamage = damage - propertiesInspector.WhiteHp;
            if (leftDamage > 0)
            {
                propertiesInspector.CurrentHp -= leftDamage;
                propertiesInspector.WhiteHp = 0;
            }
            else
            {
                propertiesInspector.WhiteHp -= damage;
            }

            if (propertiesInspector.CurrentHp <= 0)
            {
                IsAlive = false;
            }
        }

        #endregion

        #region 击倒

        /// <summary>
        /// Sets up a knock-down flight. Distance is clamped to 0–3 and height to 0–5, distance is
        /// divided by mass, and the flight lasts the longer of the distance time and the height
        /// time. Distance 2 with height 0.8 gives speed 12, a distance time of 0.5625 and a height
        /// time of 0.36, so the flight is horizontal. With height 2.5, the height time of 0.75 wins
        /// and the flight is vertical.
        /// </summary>
        protected virtual void FellDown(Vector3 fellDownDir, float fellDownDis, int hardValue, float fellDownHeight = 0.8f)
        {
            fellDownDis = Mathf.Clamp(fellDownDis, 0f, 3f);
            fellDownHeight = Mathf.Clamp(fellDownHeight, 0f, 5f);

            if (m_NoumenonTransform == null)
            {
                m_NoumenonTransform = transform.Find("noumenon");
            }

            flyDir = fellDownDir;
            m_flyDis = fellDownDis;
            // Sets needTurn when the push points the same way the creature faces.
            if (getDir() * flyDir.x > 0f)
            {
                moveHandler.needTurn = true;
            }
            startFellDownDeltaY = m_NoumenonTransform.localPosition.y;
            flyHeight = fellDownHeight;

            fellDownDis /= mass_base;
            flySpeed = flySpeedBase * (1f + fellDownDis / 1f);
            // Below 1 unit the time scales linearly (0.5 → 0.225 s); beyond that, each extra unit
            // adds a quarter of 0.45 s.
            if (fellDownDis < 1f)
            {
                flyTime = flyTimeBase * fellDownDis;
            }
            else
            {
                flyTime = flyTimeBase * (1f + (fellDownDis - 1f) / 4f);
            }
            flyType = FlyType.Horizontal;

            // 按高度计算飞行时间
            float heightFlyTime = 0f;
            // Height time grows more slowly with each band: height 1.5 gives 0.45 × 1.25, height
            // 2.5 gives 0.45 × 1.667, and height 4 gives 0.45 × 2.08.
            if (flyHeight < 1f)
            {
                heightFlyTime = flyTimeBase * flyHeight;
            }
            else if (flyHeight < 2f)
            {
                heightFlyTime = flyTimeBase * (1f + (flyHeight - 1f) / 2f);
            }
            else if (flyHeight < 3f)
            {
                heightFlyTime = flyTimeBase * (1.5f + (flyHeight - 2f) / 3f);
            }
            else
            {
                heightFlyTime = flyTimeBase * (1.83f + (flyHeight - 3f) / 4f);
            }
            if (flyTime < heightFlyTime)
            {
                flyTime = heightFlyTime;
                flyType = FlyType.Vertical;
            }

            temp_flySpeed = flySpeed;

            // Hands durations to the base position-sync fields: 0.2 s for the reset timer, 80% of
            // the flight for the lerp increase and 40% for extrapolation.
            ResetSyncPosTimer = 0.2f;
            SyncPosLerpFactor_Increasing_Duration = flyTime * 0.8f;
            ExtrapolatedPosition_Duration = flyTime * 0.4f;
        }

        /// <summary>
        /// Per-frame flight step, called from UpdateMove while m_isFellDown is set. When flyTimer
        /// reaches flyTime, the creature lands: dust, a camera shake for heroes, the body reset to
        /// its rest height and the start of the bounce, which later calls handle through
        /// FlyEndInertia.
        /// </summary>
        protected virtual void Flying(float deltaTime)
        {
            if (!isFlyEndInertia)
            {
                flyTimer += deltaTime;
                Vector3 noumenonPos = m_NoumenonTransform.localPosition;

                if (flyTimer >= flyTime)
                {
                    ShowFog(10, transform.localPosition);
                    FellDownTransion();
                    if (this is HeroBase)
                    {
                        ddSystem.camCtrl.Shake();
                        if (this is Hero)
                        {
                            Hero hero = this as Hero;
                            hero.ShakeJoystick(0.3f);
                        }
                    }
                    noumenonPos.y = bodyHeight;
                    m_NoumenonTransform.localPosition = noumenonPos;
                    return;
                }

                // Moves only while the flight direction is open, or in a PVP mode that destroys
                // items during flight.
                if (IsCanFly() || ddSystem.pvpMgr.getIsPVPMode && ddSystem.pvpMgr.pvpMode.destroyItemAtFlying)
                {
                    float height = 0f;
                    // Rises on a half-sine from the start height to flyHeight above it at
                    // mid-flight, then descends on the same sine toward bodyHeight, reaching it at
                    // flyTime. Both formulas give the same peak, so the two halves join without a
                    // jump.
                    if (flyTimer <= flyTime * 0.5f)
                    {
                        height = Mathf.Sin(flyTimer / flyTime * Mathf.PI) * flyHeight + startFellDownDeltaY;
                    }
                    else
                    {
                        height = Mathf.Sin(flyTimer / flyTime * Mathf.PI) * (flyHeight + startFellDownDeltaY - bodyHeight) + bodyHeight;
                    }
                    noumenonPos.y = height;
                    m_NoumenonTransform.localPosition = noumenonPos;

                    // Speed drops by 7 per second but not below 65% of the starting speed, so a
                    // start of 12 levels off at 7.8. The offset is added to the move handler
                    // without deltaTime scaling here.
                    temp_flySpeed -= fly_a * deltaTime;
                    if (temp_flySpeed < flySpeed * 0.65f)
                    {
                        temp_flySpeed = flySpeed * 0.65f;
                    }
                    Vector3 offset = flyDir * temp_flySpeed;
                    moveHandler.offset_x += offset.x;
                    moveHandler.offset_y += offset.y;
                }
                else if (!touchWall)
                {
                    // 撞墙
                    touchWall = true;
                    // A blocked direction counts as one wall hit: it deals wall damage and jumps
                    // the timer to 60% of the flight, so the body is already past the peak and
                    // starts falling.
                    Vector3 damagePos = m_NoumenonTransform.GetComponent<BoxCollider2D>().bounds.center - transform.position;
                    BeAttackedByWall(flyDir.x > 0f ? 1 : -1, damagePos);
                    if (flyTimer <= flyTime * 0.6f)
                    {
                        flyTimer = flyTime * 0.6f;
                    }
                }
            }
            else
            {
                FlyEndInertia();
            }
        }

        /// <summary>
        /// False when the move handler blocks any direction the flight has a component in.
        /// </summary>
        private bool IsCanFly()
        {
            if (!moveHandler.canLeft && flyDir.x < 0f)
            {
                return false;
            }
            if (!moveHandler.canRight && flyDir.x > 0f)
            {
                return false;
            }
            if (!moveHandler.canUp && flyDir.y > 0f)
            {
                return false;
            }
            if (!moveHandler.canDown && flyDir.y < 0f)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts the landing bounce. Speed becomes 60% of the flight speed, kept within 1–10.
        /// Bounce time is 0.3 s, stretched by how far the flight exceeded 0.45 s: a 0.75 s flight
        /// gives 0.3 × (1 + 0.3 / 0.45) = 0.5 s and a height of 0.25 + 0.7 × 0.2 / 0.3 ≈ 0.72.
        /// </summary>
        protected void FellDownTransion()
        {
            isFlyEndInertia = true;
            floatTimer = 0f;
            isLastFlyEndInertia = false;
            temp_flySpeed = Mathf.Clamp(temp_flySpeed * 0.6f, 1f, 10f);

            floatTime = FloatDefautTime;
            if (flyTime > flyTimeBase)
            {
                floatTime = FloatDefautTime * (1f + (flyTime - flyTimeBase) / flyTimeBase);
            }
            floatHeight = 0.25f + 0.7f * (floatTime - FloatDefautTime) / FloatDefautTime;

            ResetSyncPosTimer = floatTime;
            SyncPosLerpFactor_Increasing_Duration = floatTime;
        }

        /// <summary>
        /// Clears only the bounce flag; m_isFellDown is left unchanged.
        /// </summary>
        public void StopFlyEndInertia()
        {
            isFlyEndInertia = false;
        }

        protected virtual void LieOnGround()
        {
        }

        protected virtual void DieOnGround()
        {
        }

        /// <summary>
        /// Works in two stages. First comes the bounce, a half-sine of floatHeight over floatTime
        /// slowing by 7 per second down to 0.5. Then a 0.1 s slide at the remaining speed, after
        /// which the knock-down ends and LieOnGround or DieOnGround runs depending on IsAlive.
        /// </summary>
        protected void FlyEndInertia()
        {
            if (!isLastFlyEndInertia)
            {
                floatTimer += Time.deltaTime;
                Vector3 noumenonPos = m_NoumenonTransform.localPosition;

                if (floatTimer >= floatTime)
                {
                    noumenonPos.y = bodyHeight;
                    m_NoumenonTransform.localPosition = noumenonPos;
                    ShowFog(10, transform.localPosition);
                    isAttackWall = false;
                    isLastFlyEndInertia = true;
                    LastFlyEndInertia_timer = 0f;
                    return;
                }

                float height = Mathf.Sin(floatTimer / floatTime * Mathf.PI) * floatHeight + bodyHeight;
                noumenonPos.y = height;
                m_NoumenonTransform.localPosition = noumenonPos;

                if (IsCanFly())
                {
                    temp_flySpeed -= fly_a * Time.deltaTime;
                    if (temp_flySpeed <= 0.5f)
                    {
                        temp_flySpeed = 0.5f;
                    }
                    Vector3 offset = temp_flySpeed * flyDir;
                    moveHandler.offset_x += offset.x;
                    moveHandler.offset_y += offset.y;
                }
            }
            else
            {
                LastFlyEndInertia_timer += Time.deltaTime;
                if (LastFlyEndInertia_timer >= LastFlyEndInertia_time)
                {
                    m_isFellDown = false;
                    isFlyEndInertia = false;
                    isLastFlyEndInertia = false;
                    LastFlyEndInertia_timer = 0f;
                    if (IsAlive)
                    {
                        LieOnGround();
                    }
                    else
                    {
                        DieOnGround();
                    }
                    return;
                }

                if (IsCanFly())
                {
                    Vector3 offset = temp_flySpeed * flyDir;
                    moveHandler.offset_x += offset.x;
                    moveHandler.offset_y += offset.y;
                }
            }
        }

        public int AttackByWallDamge
        {
            get { return attackByWallDamge; }
        }

        /// <summary>
        /// Runs at most once per knock-down and is skipped when dead or protected. Damage is 70% of
        /// attackByWallDamge with integer division (50 → 35, 10 → 7); it is shown and deducted,
        /// with dust, a camera shake and, for heroes, a joystick rumble.
        /// </summary>
        protected virtual void BeAttackedByWall(int dir, Vector3 damage_pos)
        {
            if (!IsAlive)
            {
                return;
            }
            if (isAttackWall)
            {
                return;
            }
            if (!m_isCanBeAttacked)
            {
                return;
            }

            isAttackWall = true;
            int damage = attackByWallDamgePercent * attackByWallDamge / 100;
            DamageCalculate(damage, dir, false, damage_pos);

            Vector3 fogPos = m_NoumenonTransform.position - new Vector3(dir * 0.2f, 0f, 0f);
            ShowFog(10, fogPos);
            ddSystem.camCtrl.Shake();
            if (this is Hero)
            {
                Hero hero = this as Hero;
                ddSystem.joystickCtrl.ShakeJoystick(hero.GetInputDevice(), 0.3f);
            }
        }

        #endregion

        #region 受击动作

        public bool IsBeAttacked
        {
            get { return m_isBeAttacked; }
        }

        public virtual void BeAttacked()
        {
            m_isBeAttacked = true;
        }

        public virtual bool IsInBeAttackedAnim()
        {
            return false;
        }

        public virtual void CounterAttack()
        {
        }

        /// <summary>
        /// Restarts the slide: a running one is stopped first so two slides never add their offsets
        /// together. Also sets the sync timers to the slide's 0.1 s and starts a shake.
        /// </summary>
        protected virtual void KnockBack(float backDis)
        {
            if (KnockBackUpdateIEnumerator != null)
            {
                StopCoroutine(KnockBackUpdateIEnumerator);
            }
            KnockBackUpdateIEnumerator = KnockBackUpdate(backDis);
            ResetSyncPosTimer = knockTime;
            ExtrapolatedPosition_Duration = knockTime;
            StartCoroutine(KnockBackUpdateIEnumerator);
            ToShaking();
        }

        /// <summary>
        /// Waits for the end of the frame, then each frame adds backDis / 0.1 to the X offset (0.5
        /// → 5) while that side is open, and lifts the body on a half-sine up to 0.14. After 0.1 s
        /// the body returns to its rest height.
        /// </summary>
        private IEnumerator KnockBackUpdate(float backDis)
        {
            float knockTimer = 0f;
            float speed = backDis / knockTime;
            yield return new WaitForEndOfFrame();

            while (true)
            {
                knockTimer += Time.deltaTime;
                if (knockTimer >= knockTime)
                {
                    Vector3 endPos = m_NoumenonTransform.localPosition;
                    endPos.y = bodyHeight;
                    m_NoumenonTransform.localPosition = endPos;
                    break;
                }

                float height = Mathf.Sin(knockTimer / knockTime * Mathf.PI) * 0.14f;
                Vector3 pos = m_NoumenonTransform.localPosition;
                pos.y = height + bodyHeight;
                m_NoumenonTransform.localPosition = pos;

                if (backDis > 0f && moveHandler.canRight || backDis < 0f && moveHandler.canLeft)
                {
                    moveHandler.offset_x += speed;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        protected virtual void ToShaking()
        {
            StartCoroutine(Shaking());
        }

        protected virtual void ToJumping()
        {
            StartCoroutine(ShakingOfJump());
        }

        /// <summary>
        /// A hop of 0.12 over 0.18 s. The timer is clamped, so the last frame lands exactly at the
        /// rest height.
        /// </summary>
        private IEnumerator ShakingOfJump()
        {
            float jump_timer = 0f;
            while (true)
            {
                jump_timer += Time.deltaTime;
                if (jump_timer >= jump_time)
                {
                    jump_timer = jump_time;
                }

                float height = jump_height * Mathf.Sin(jump_timer / jump_time * Mathf.PI);
                Vector3 oldPos = m_NoumenonTransform.localPosition;
                oldPos.y = height + bodyHeight;
                m_NoumenonTransform.localPosition = oldPos;

                if (jump_timer >= jump_time)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Swings body X by up to 0.1 around its start X in half-sines of 0.04 s on alternating
        /// sides, four swings in all (about 0.16 s), and restores X at the end. Each frame also
        /// writes the body's local Z as 0.
        /// </summary>
        private IEnumerator Shaking()
        {
            float shakingTimer = 0f;
            int times = 0;
            int dir = 1;
            while (true)
            {
                shakingTimer += Time.deltaTime;
                if (shakingTimer >= shakingTime)
                {
                    shakingTimer = 0f;
                    times++;
                    dir *= -1;
                }

                float offset_x = dir * Mathf.Sin(shakingTimer / shakingTime * Mathf.PI) * shakingOffsetX + m_body_startX;
                m_NoumenonTransform.localPosition = new Vector3(offset_x, m_NoumenonTransform.localPosition.y, 0f);

                if (times >= MaxShakingTime)
                {
                    Vector3 endPos = m_NoumenonTransform.localPosition;
                    endPos.x = m_body_startX;
                    m_NoumenonTransform.localPosition = endPos;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Spawns num dust effects around pos, each offset at random by −0.8..0.8 in X and
        /// −0.3..0.2 in Y.
        /// </summary>
        protected void ShowFog(int num, Vector3 pos)
        {
            for (int i = 0; i < num; i++)
            {
                float offsetX = UnityEngine.Random.Range(-0.8f, 0.8f);
                float offsetY = UnityEngine.Random.Range(-0.3f, 0.2f);
                Vector3 fogPos = pos;
                fogPos.x += offsetX;
                fogPos.y += offsetY;
                GameObject fog = ddSystem.effectsMgr.getEffectByName("JumpOnGroundEffect", fogPos, 5);
                fog.transform.localPosition = fogPos;
            }
        }

        /// <summary>
        /// Disables the body collider at once and keeps the longer of the remaining and the
        /// requested hide time: 0.5 s left with 0.3 requested stays 0.5. Update re-enables the
        /// collider when the timer runs out.
        /// </summary>
        public void SetBodyColliderHideTime(float time)
        {
            m_NoumenonTransform.GetComponent<BoxCollider2D>().enabled = false;
            if (time > boxCollider_hideTimer)
            {
                boxCollider_hideTimer = time;
            }
        }

        /// <summary>
        /// Re-enables the collider at once and cancels any remaining hide time.
        /// </summary>
        public void ReShowBodyCollider()
        {
            m_NoumenonTransform.GetComponent<BoxCollider2D>().enabled = true;
            boxCollider_hideTimer = 0f;
        }

        #endregion

        #region 属性

        /// <summary>
        /// While LockIsCanRun holds the lock, the setter silently drops writes.
        /// </summary>
        public bool IsCanRun
        {
            get { return m_isCanRun; }
            set
            {
                if (!m_isCanRunLock)
                {
                    m_isCanRun = value;
                }
            }
        }

        /// <summary>
        /// Returns true only to the caller that took the lock. UnLockIsCanRun releases it whoever
        /// calls it.
        /// </summary>
        public bool LockIsCanRun()
        {
            if (!m_isCanRunLock)
            {
                m_isCanRunLock = true;
                return true;
            }
            return false;
        }

        public void UnLockIsCanRun()
        {
            m_isCanRunLock = false;
        }

        public Creature.BasicAttribute Attribute
        {
            get { return basicAttribute; }
        }

        /// <summary>
        /// With no view this reads false. Before the view is active it reads true until born runs,
        /// and afterwards it is the shared flag. For a monster, writes can only turn alive into
        /// dead, so a dead monster can't be revived here; SetIsAlive writes without that rule.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                if (photonView == null)
                {
                    return false;
                }
                if (!photonView.isActived)
                {
                    return !isBorn;
                }
                CreatureStatePun creature_state = entity_state as CreatureStatePun;
                return creature_state.isAlive;
            }
            set
            {
                CreatureStatePun creature_state = entity_state as CreatureStatePun;
                if (this is Monster)
                {
                    // 怪物死亡后不可复活
                    if (creature_state.isAlive)
                    {
                        creature_state.isAlive = value;
                    }
                }
                else
                {
                    creature_state.isAlive = value;
                }
            }
        }

        public void SetIsAlive(bool isAlive)
        {
            CreatureStatePun creature_state = entity_state as CreatureStatePun;
            creature_state.isAlive = isAlive;
        }

        /// <summary>
        /// The factor is capped at 1.4: a base of 5 gives 7 with factor 2 and 6 with factor 1.2.
        /// The setter replaces the base speed.
        /// </summary>
        public float MoveSpeed
        {
            get
            {
                if (moveSpeed_factor > 1.4f)
                {
                    return m_baseMoveSpeed * 1.4f;
                }
                return m_baseMoveSpeed * moveSpeed_factor;
            }
            set { m_baseMoveSpeed = value; }
        }

        protected float m_baseMoveSpeed
        {
            get { return m_baseMoveSpeed_secret; }
            set { m_baseMoveSpeed_secret = value; }
        }

        /// <summary>
        /// Players are capped at 1.25; other creatures use the shared factor unchanged.
        /// </summary>
        public float AnimatorSpeed
        {
            get
            {
                CreatureStatePun creature_state = entity_state as CreatureStatePun;
                if (creature_state.anim_speed_factor > 1.25f && m_creatureType == CreatureType.Player)
                {
                    return 1.25f;
                }
                return creature_state.anim_speed_factor;
            }
        }

        /// <summary>
        /// On the owner, the setter also sends the new value to other clients, so changes are meant
        /// to be made on the owner.
        /// </summary>
        public float AnimatorSpeedFactor
        {
            get
            {
                CreatureStatePun creature_state = entity_state as CreatureStatePun;
                return creature_state.anim_speed_factor;
            }
            set
            {
                CreatureStatePun creature_state = entity_state as CreatureStatePun;
                creature_state.anim_speed_factor = value;
                if (IsOwner)
                {
                    photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("anim_speed_factor"), value);
                }
            }
        }

        /// <summary>
        /// Owner only, and no RPC is sent when the value is unchanged.
        /// </summary>
        public void changeAnimSpeedFactor(float anim_speed)
        {
            if (!IsOwner)
            {
                return;
            }
            CreatureStatePun creature_state = entity_state as CreatureStatePun;
            if (anim_speed != creature_state.anim_speed_factor)
            {
                AnimatorSpeedFactor = anim_speed;
            }
        }

        /// <summary>
        /// Owner-only relative changes. Dividing by the number used to multiply returns the factor
        /// to about its old value, within float rounding.
        /// </summary>
        public void multiplyAnimSpeedFactor(float multiply)
        {
            if (!IsOwner)
            {
                return;
            }
            AnimatorSpeedFactor *= multiply;
        }

        public void divideByAnimSpeedFactor(float num)
        {
            if (!IsOwner)
            {
                return;
            }
            AnimatorSpeedFactor /= num;
        }

        public float AttackDis
        {
            get { return m_attackDis; }
            set { m_attackDis = value; }
        }

        public Creature.CreatureType MyCreateureType
        {
            get { return m_creatureType; }
            set { m_creatureType = value; }
        }

        public Creature.TeamType MyTeamType
        {
            get { return m_teamType; }
            set { m_teamType = value; }
        }

        public bool IsFellDown
        {
            get { return m_isFellDown; }
        }

        public float BodyHeight
        {
            get { return bodyHeight; }
        }

        /// <summary>
        /// Empty hooks for subclasses; rectifyPropertiesInspector is called after a hero's daily
        /// sacrifice check.
        /// </summary>
        protected virtual void initPropertiesInspector()
        {
        }

        protected virtual void rectifyPropertiesInspector()
        {
        }

        #endregion

        #region 冲刺

        /// <summary>
        /// Parses speed and duration from text in the form speed_duration using the invariant
        /// culture, so "6_0.3" gives 6 and 0.3. The owner clears the dash direction before
        /// SetDashDirInDashFront may set one. The maximum estimate speed is tripled for the dash
        /// and reset when it ends; non-owners use half the duration for their sync timers.
        /// </summary>
        public void DashFront(string speed_duration)
        {
            string[] values = speed_duration.Split('_');
            isDashFont = true;
            dashFront_timer = 0f;
            dashFront_speed = float.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture);
            dashFront_duration = float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
            if (IsOwner)
            {
                dash_dir = Vector2.zero;
            }
            SetDashDirInDashFront();
            MaxEstimatespeed = MaxEstimatespeed * 3f;
            if (!IsOwner)
            {
                ResetSyncPosTimer = dashFront_duration / 2f;
                SyncPosLerpFactor_Increasing_Duration = dashFront_duration / 2f;
            }
        }

        public virtual void SetDashDirInDashFront()
        {
        }

        [PunRPC]
        protected void RpcSetDashDirInDashFront(Vector2 dir)
        {
            dash_dir = dir;
        }

        [PunRPC]
        protected void RpcSetDashFrontSpeed(float speed)
        {
            dashFront_speed = speed;
        }

        /// <summary>
        /// Timed dash step. While a hit or knock-down animation plays the step is skipped, but the
        /// timer keeps running, so the dash still ends on time. Offsets are assigned rather than
        /// added, replacing any offset already set this frame. MyAI's dash functions receive the
        /// progress as a fraction from 0 to 1.
        /// </summary>
        protected virtual void UpdateDashFront()
        {
            if (!isDashFont)
            {
                return;
            }

            dashFront_timer += Time.deltaTime;
            if (dashFront_timer > dashFront_duration)
            {
                isDashFont = false;
                dash_dir = Vector2.zero;
                ResetMaxEstimatespeed();
                return;
            }

            // 受击或倒地时停止冲刺
            if (m_Animator != null)
            {
                AnimatorStateInfo stateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.beAttackedA")
                    || stateInfo.fullPathHash == Animator.StringToHash("Base Layer.beAttackedB")
                    || stateInfo.fullPathHash == Animator.StringToHash("Base Layer.beKnockedDown")
                    || stateInfo.fullPathHash == Animator.StringToHash("Base Layer.fellDown"))
                {
                    Debug.Log("Stop Dash");
                    return;
                }
            }

            if (IsAlive && !IsFellDown)
            {
                if (dash_dir == Vector2.zero)
                {
                    int dir = getDir();
                    Vector3 offset = MyAI.dashX_sin_0_pi(dir, dashFront_speed, dashFront_timer / dashFront_duration);
                    moveHandler.offset_x = offset.x;
                }
                else
                {
                    Vector3 offset = MyAI.dashDir_sin_0_pi(dash_dir, dashFront_speed, dashFront_timer / dashFront_duration);
                    moveHandler.offset_x = offset.x;
                    moveHandler.offset_y = offset.y;
                }
            }
            else
            {
                // A dead or knocked-down creature ends its dash immediately.
                dash_dir = Vector2.zero;
                isDashFont = false;
            }
        }

        #endregion

        #region 对话

        /// <summary>
        /// Remote version of Talking: hides automatically, with no joystick and no turn.
        /// </summary>
        [PunRPC]
        public virtual void RpcTalking(string content)
        {
            Talking(content, true, false, false);
        }

        /// <summary>
        /// Creates the dialog box once from the language-specific prefab under UI/DialogBox_ and
        /// parents it to the UI dialog layer; later calls reuse it. Its index follows the sorting
        /// order of the first SpriteRenderer found on this creature. Empty or null text is ignored.
        /// </summary>
        public virtual void Talking(string content, bool isNeedHide = true, bool isUseJoystick = false, bool isNeedTurn = false)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            if (dialogBox == null)
            {
                string language = GameSettingMgr.singleton.language.ToString();
                GameObject prefab = (GameObject)Resources.Load("UI/DialogBox_" + language);
                GameObject dialogObj = Instantiate<GameObject>(prefab);
                dialogObj.transform.SetParent(UIMgr.Instance.dialog_layer);
                dialogObj.transform.name = dialogObj.transform.name.Replace("(Clone)", string.Empty);
                dialogObj.transform.localScale = Vector3.one;
                dialogBox = dialogObj.GetComponent<DialogBox>();
            }

            SpriteRenderer spriteRenderer = transform.GetComponentInChildren<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                dialogBox.index = spriteRenderer.sortingOrder;
            }
            dialogBox.ShowContent(tip, content, isNeedHide, isUseJoystick, isNeedTurn);
        }

        public virtual void EndTalking()
        {
            if (null != dialogBox)
            {
                dialogBox.HideDialog();
            }
        }

        #endregion

        /// <summary>
        /// Sets the attack effect on the DamageInfo of the damage object when both exist.
        /// </summary>
        private void setDamageEffect(string effect)
        {
            if (damageObject != null)
            {
                DamageInfo damageInfo = damageObject.GetComponent<DamageInfo>();
                if (damageInfo != null)
                {
                    damageInfo.attack_effect = effect;
                }
            }
        }

        /// <summary>
        /// The dialog box is parented under the UI layer, not under this creature, so it has to be
        /// destroyed here.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (null != dialogBox)
            {
                Destroy(dialogBox.gameObject);
            }
        }

        #region Debuff

        /// <summary>
        /// Checks by name: true when the body has a child with the name the debuff manager gives
        /// this type.
        /// </summary>
        public bool IsHadDebuff(Debuff.DebuffType debuffType)
        {
            if (NoumenonTransform.Find(ddSystem.debuffMgr.GetDebuffName(debuffType)) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a debuff or refreshes one already on the body. Slippery applies only to HeroBase
        /// creatures and returns null for others. On a refresh, the new instance is destroyed and
        /// the existing one gets the new duration and a higher counter.
        /// </summary>
        public Debuff GetDebuff(Debuff.DebuffType debuffType, int damage, float duration, float interval = 1f, Transform attacker = null)
        {
            if (debuffType == Debuff.DebuffType.Slippery && GetComponent<HeroBase>() == null)
            {
                return null;
            }

            Debuff debuff = ddSystem.debuffMgr.GetDebuffByType(debuffType);
            debuff.damage_value = damage;
            debuff.duration_time = duration;
            debuff.takeEffect_interval = interval;

            if (!IsHadDebuff(debuffType))
            {
                debuff.transform.parent = NoumenonTransform.transform;
                debuff.transform.position = transform.position;
                debuff.gameObject.SetActive(true);
            }
            else
            {
                // 已有同类Debuff时刷新持续时间
                Transform existTransform = NoumenonTransform.Find(debuff.transform.name);
                Debuff existDebuff = existTransform.GetComponent<Debuff>();
                if (existDebuff != null && existDebuff.debuff_type == debuffType)
                {
                    existDebuff.ResetDuration(duration);
                    existDebuff.DebuffCounter++;
                    // A second bleeding stack on a non-boss monster raises its damage to 1.5× and
                    // its duration to 80. On anything else the bleeding bursts instead: 50 debuff
                    // damage, a stun of 10 and the end of the bleeding.
                    if (existDebuff.debuff_type == Debuff.DebuffType.Bleeding && existDebuff.DebuffCounter >= 2)
                    {
                        Monster monster = NoumenonTransform.parent.GetComponent<Monster>();
                        if (monster != null && !monster.m_isBoss)
                        {
                            existDebuff.damage_value = (int)(damage * 1.5f);
                            existDebuff.ResetDuration(80f);
                        }
                        else
                        {
                            DamageCalculateByDebuff(50, null);
                            DamageValueShow(-50, false, Debuff.DebuffType.None);
                            HardValueHandle(10, 0f, Vector3.zero, 0f, 10, 0.8f);
                            existDebuff.debuffOver();
                        }
                    }
                    Destroy(debuff.gameObject);
                    return existDebuff;
                }
            }

            // Places the debuff at the creature's feet: the body position minus the body's
            // original local offset (mirrored by facing), then 0.05 lower and 0.1 closer in Z.
            Vector3 debuffPos = NoumenonTransform.position;
            debuffPos.y = debuffPos.y - M_noumenon_originLocalPos.y - 0.05f;
            debuffPos.z = debuffPos.z - 0.1f;
            if (getDir() > 0)
            {
                debuffPos.x -= M_noumenon_originLocalPos.x;
            }
            else
            {
                debuffPos.x += M_noumenon_originLocalPos.x;
            }
            debuff.transform.position = debuffPos;
            debuff.transform.localRotation = Quaternion.identity;
            debuff.transform.localScale = Vector3.one;

            // For a slippery debuff on a remote copy outside PVE, the local X is flipped when the
            // creature's X scale is negative.
            if (debuffType == Debuff.DebuffType.Slippery && !IsOwner && !GameSettingMgr.singleton.IsPVE)
            {
                Vector3 scale = transform.localScale;
                Vector3 localPos = debuff.transform.localPosition;
                localPos.x = localPos.x * (scale.x > 0f ? 1 : -1);
                debuff.transform.localPosition = localPos;
            }

            debuff.attacker = attacker;
            debuff.PreInit();
            return debuff;
        }

        /// <summary>
        /// True when the facing points to the given side (negative for LEFT, positive for RIGHT);
        /// any other DIR value returns false.
        /// </summary>
        public bool isTargetOpposite(DIR targetPosition)
        {
            switch (targetPosition)
            {
                case DIR.LEFT:
                    return getDir() < 0;
                case DIR.RIGHT:
                    return getDir() > 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True when the type's flag is not among the resisted flags.
        /// </summary>
        public bool IsDebuffTakeEffect(Debuff.DebuffType debuffType)
        {
            Debuff.DebuffTypeFlag flag = Debuff.ParseFlag(debuffType);
            return (_resistanceDebuff & flag) == 0;
        }

        #endregion

        #region 热更新

        /// <summary>
        /// Empty virtual hooks, each taking a JSON string, for subclasses to override.
        /// </summary>
        protected virtual void HotFix_Mehtod_1(string jsonData)
        {
        }

        protected virtual void HotFix_Mehtod_2(string jsonData)
        {
        }

        protected virtual void HotFix_Mehtod_3(string jsonData)
        {
        }

        protected virtual void HotFix_Mehtod_4(string jsonData)
        {
        }

        protected virtual void HotFix_Mehtod_5(string jsonData)
        {
        }

        protected virtual void HotFix_Mehtod_6(string jsonData)
        {
        }

        protected virtual void HotFix_Mehtod_7(string jsonData)
        {
        }

        protected virtual void HotFix_Mehtod_8(string jsonData)
        {
        }

        protected virtual void HotFix_Mehtod_9(string jsonData)
        {
        }

        protected virtual void HotFix_Mehtod_10(string jsonData)
        {
        }

        #endregion

        /// <summary>
        /// Values are kept in obscured ints. Every setter raises anything at or below 1 to 1, so 0
        /// or −5 are stored as 1.
        /// </summary>
        public class BasicAttribute
        {
            private ObscuredInt hp;
            private ObscuredInt attack;
            private ObscuredInt defence;
            private ObscuredInt critical;

            public BasicAttribute()
            {
            }

            public int HP
            {
                get { return hp; }
                set
                {
                    if (value <= 1)
                    {
                        hp = 1;
                    }
                    else
                    {
                        hp = value;
                    }
                }
            }

            public int Attack
            {
                get { return attack; }
                set
                {
                    if (value <= 1)
                    {
                        attack = 1;
                    }
                    else
                    {
                        attack = value;
                    }
                }
            }

            public int Defence
            {
                get { return defence; }
                set
                {
                    if (value <= 1)
                    {
                        defence = 1;
                    }
                    else
                    {
                        defence = value;
                    }
                }
            }

            public int Critical
            {
                get { return critical; }
                set
                {
                    if (value <= 1)
                    {
                        critical = 1;
                    }
                    else
                    {
                        critical = value;
                    }
                }
            }
        }

        /// <summary>
        /// Live combat values kept in obscured ints. CurrentHp and WhiteHp clamp to 0..maxHp, so
        /// maxHp must be set before them; the other fields take any value.
        /// </summary>
        public class PropertiesInspector
        {
            private ObscuredInt maxHp_secrect;
            private ObscuredInt currentHp_secrect;
            private ObscuredInt attack_secret;
            private ObscuredInt defence_secret;
            private ObscuredInt critical_secret;
            private ObscuredInt whiteHp_secret;

            public PropertiesInspector()
            {
            }

            public int maxHp
            {
                get { return maxHp_secrect; }
                set { maxHp_secrect = value; }
            }

            private int currentHp
            {
                get { return currentHp_secrect; }
                set { currentHp_secrect = value; }
            }

            public int CurrentHp
            {
                get { return currentHp; }
                set
                {
                    if (value <= 0)
                    {
                        currentHp = 0;
                    }
                    else if (value > maxHp)
                    {
                        currentHp = maxHp;
                    }
                    else
                    {
                        currentHp = value;
                    }
                }
            }

            public int attack
            {
                get { return attack_secret; }
                set { attack_secret = value; }
            }

            public int defence
            {
                get { return defence_secret; }
                set { defence_secret = value; }
            }

            public int critical
            {
                get { return critical_secret; }
                set { critical_secret = value; }
            }

            private int whiteHp
            {
                get { return whiteHp_secret; }
                set { whiteHp_secret = value; }
            }

            public int WhiteHp
            {
                get { return whiteHp; }
                set
                {
                    if (value <= 0)
                    {
                        whiteHp = 0;
                    }
                    else if (value > maxHp)
                    {
                        whiteHp = maxHp;
                    }
                    else
                    {
                        whiteHp = value;
                    }
                }
            }

            /// <summary>
            /// Copies maxHp first, so the clamping of CurrentHp and WhiteHp uses the new maximum.
            /// </summary>
            public void SetProperties(Creature.PropertiesInspector proper)
            {
                maxHp = proper.maxHp;
                CurrentHp = proper.CurrentHp;
                attack = proper.attack;
                defence = proper.defence;
                critical = proper.critical;
                WhiteHp = proper.WhiteHp;
            }
        }

        /// <summary>
        /// Hero is an alias for Player and shares the value 0.
        /// </summary>
        public enum CreatureType
        {
            Player = 0,
            Enemy = 1,
            Neutral = 2,
            Hero = Player,
        }

        /// <summary>
        /// FellDown chooses Horizontal or Vertical depending on whether the distance time or the
        /// height time was longer.
        /// </summary>
        private enum FlyType
        {
            Vertical = 0,
            Horizontal = 1,
            None = 2,
        }

        public enum TeamType
        {
            Team_1 = 0,
            Team_2 = 1,
            Team_3 = 2,
            Team_4 = 3,
            Enemy = 4,
        }
    }
}
