/*
 * Drives a boss monster on the master client. Each frame, Update runs a state machine (Ready,
 * Rest, Battle, Rampage) that moves the boss toward, away from or around a hero and rolls several
 * attacks, each with its own cooldown; two of these attacks also command the companion pet.
 * Targets come from the current stage's hero layer and are refreshed on timers, and
 * GetHelpingHero, when it returns a hero, replaces both the move target and the attack list. While
 * an attack animation plays, UpdateAttackingMove reads the animator state and the elapsed clip
 * time to push the boss or aim its dash, keeping lunge points inside the LB_corner–RT_corner
 * rectangle. Falling rocks come from an animation event and use a seeded random sequence, so their
 * positions depend only on Sync_Seed and a call counter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class AI_Boss_FishPrincess : BossAI
    {
        /// <summary>
        /// Pet found under the same parent in Start; the two pet attacks read its creature and call
        /// its readiness and action methods.
        /// </summary>
        private AI_Boss_FishPet _fishPet;

        private DDSystem _ddSystem;
        private Monster _monster;

        private MonsterAnim _monsterAnim;
        /// <summary>
        /// Starts at Ready, the enum's first member, because the field is never set before the
        /// first Update.
        /// </summary>
        private FishPrincess_State _state;
        /// <summary>
        /// Countdown for Rest. On entering Battle or Rest it is also set to a fresh 3–10 s or 0.5–1
        /// s value.
        /// </summary>
        private float _state_timer = 0f;

        /// <summary>
        /// Seconds until the attack list is rebuilt: 1 normally, 10 after the list was narrowed to
        /// a helping hero.
        /// </summary>
        private float _reset_target_list_timer = 0;
        /// <summary>
        /// Candidates for every attack check. The list can hold entries that died since the last
        /// rebuild, so each check tests IsAlive again.
        /// </summary>
        private List<Creature> _attack_target_list;

        /// <summary>
        /// Hero that the movement branches chase, flee or face. It is re-chosen at most once per
        /// second by UpdateBattleMove_TargetSelect.
        /// </summary>
        private Transform _move_target;
        private float _reset_move_target_timer = 0;
        /// <summary>
        /// Current movement branch. None makes UpdateMoveType_None pick a new branch on the next
        /// frame.
        /// </summary>
        private MoveType _move_type = MoveType.None;
        /// <summary>
        /// Time left for the current movement branch; each branch counts it down and returns to
        /// None when it runs out.
        /// </summary>
        private float _move_type_timer = 0;

        /// <summary>
        /// Destination for MoveType.SelectPos, picked by GetSuitMoveP.
        /// </summary>
        private Vector2 _move_2_pos;

        /// <summary>
        /// Seconds spent blocked. Above 2 it forces a SelectPos detour, and it drains again while
        /// the boss moves freely.
        /// </summary>
        private float _move_block_timer = 0f;

        private float _step_back_move_spd = 9;

        private Vector3 _step_back_target_pos;

        /// <summary>
        /// 起始坐标
        /// </summary>
        public Vector2 LB_corner;
        /// <summary>
        /// Together with LB_corner, these bounds set the arena rectangle: they seed the move-point
        /// grid, clamp lunge destinations and bound random rock positions.
        /// </summary>
        public Vector2 RT_corner;
        /// <summary>
        /// Grid of points one unit apart, built in Start, that GetSuitMoveP samples from.
        /// </summary>
        private List<Vector2> move_points_list;

        /// <summary>
        /// Where the attack0 lunge heads. It is refreshed early in the clip and frozen after 0.5 s.
        /// </summary>
        private Vector3 _attack0_target_pos;

        /// <summary>
        /// Where the dashAttack lunge heads. It is refreshed until 0.35 s into the clip.
        /// </summary>
        private Vector3 _dash_target_pos;

        /// <summary>
        /// True until the dash direction of the current dash has been sent to other clients. Any
        /// non-attack animator state, or leaving the dash, sets it back to true.
        /// </summary>
        private bool _sync_dash_info_flag = true;

        private float _attack0_speed = 12;
        private float _attack0_speed_factor = 3;

        /// <summary>
        /// 位移速度
        /// </summary>
        private float _dash_speed = 12;
        private float _dash_speed_factor = 2.3f;
        
        /// <summary>
        /// 突刺攻击计时器
        /// </summary>
        private float _front_dash_hit_timer = 0;
        /// <summary>
        /// 突刺攻击间隔
        /// </summary>
        [SerializeField]
        private float _front_dash_hit_interval;
        /// <summary>
        /// 是否可以更新突刺攻击
        /// </summary>
        public bool isCanUpdateFrontDashHit = true;
        /// <summary>
        /// 突刺攻击目标
        /// </summary>
        private Transform _front_dash_hit_target;

        /// <summary>
        /// 原地下砸计时器
        /// </summary>
        private float _home_run_attack_timer = 0;
        /// <summary>
        /// 原地下砸攻击间隔
        /// </summary>
        [SerializeField]
        private float _home_run_attack_interval = 0;
        /// <summary>
        /// 是否可以更新原地下砸
        /// </summary>
        public bool isCanUpdateHomeRunAttack = true;
        /// <summary>
        /// 原地下砸目标
        /// </summary>
        private Transform _home_run_attack_target;

        /// <summary>
        /// Step-back (skill) cooldown. Like the other intervals marked SerializeField, Start
        /// overwrites its value.
        /// </summary>
        private float _step_back_timer = 0;
        [SerializeField]
        private float _step_back_interval = 0;
        /// <summary>
        /// When false, UpdateStepBack returns at once and its cooldown stops counting down.
        /// </summary>
        public bool isCanUpdateStepBack = true;

        /// <summary>
        /// Target of the last step-back; UpdateAttackingMove_skill aims the dash at it.
        /// </summary>
        private Transform _step_back_target;

        /// <summary>
        /// 石头预制体
        /// </summary>
        [SerializeField]
        private GameObject m_fallRock;

        /// <summary>
        /// 位移攻击计时器
        /// </summary>
        private float _dash_attack_timer = 0;
        /// <summary>
        /// 位移攻击间隔
        /// </summary>
        [SerializeField]
        private float _dash_attack_interval = 0;
        /// <summary>
        /// 是否可以更新位移攻击
        /// </summary>
        public bool isCanUpdateDashAttack = true;

        /// <summary>
        /// 位移攻击目标
        /// </summary>
        private Transform _dash_attack_target;

        /// <summary>
        /// Cooldown for recalling the pet. Firing the recall also zeroes the pet-attack cooldown.
        /// </summary>
        private float _pet_back_attack_timer = 0;
        [SerializeField]
        private float _pet_back_attack_interval = 0;
        public bool isCanUpdatePetBack = true;

        /// <summary>
        /// Cooldown for sending the pet to attack. The recall path resets it to 0, so a pet attack
        /// can follow right away.
        /// </summary>
        private float _pet_do_attack_timer = 0;
        [SerializeField]
        private float _pet_do_attack_interval = 0;
        public bool isCanUpdatePetAttack = true;

        /// <summary>
        /// Share of rock drops placed around a random hero; the rest are split between the boss
        /// area (m_boss_around_rate) and anywhere in the arena.
        /// </summary>
        [SerializeField]
        private float m_player_around_rate = 0.2f;
        [SerializeField]
        private float m_boss_around_rate = 0.3f;

        /// <summary>
        /// Caches components, builds the move grid and sets the attack cooldowns. Update depends on
        /// all of these, so this must run first.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            this._monster = base.GetComponent<Monster>();
            this._monsterAnim = base.GetComponent<MonsterAnim>();
            // Looks the DDSystem up on a scene object named "system"; hero lists, stage layers and
            // the all-dead check all go through it.
            this._ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            this._attack_target_list = new List<Creature>();
            this.move_points_list = new List<Vector2>();
            // Steps by 1 from the LB values. For example, LB (0,0) and RT (2,1) give x 0,1,2 times
            // y 0,1, which is 6 points. When a span is not a whole number, the last point stops
            // short of the RT edge.
            for (float px = this.LB_corner.x; px <= this.RT_corner.x; px++)
            {
                for (float py = this.LB_corner.y; py <= this.RT_corner.y; py++)
                {
                    this.move_points_list.Add(new Vector2(px, py));
                }
            }
            // These fixed values replace anything set in the inspector for the six intervals.
            this._front_dash_hit_interval = 8;
            this._home_run_attack_interval = 5;
            this._dash_attack_interval = 12;
            this._step_back_interval = 5;
            this._pet_back_attack_interval = 10;
            this._pet_do_attack_interval = 12;
            // With 3 or more players, the home-run and dash cooldowns drop by 20%: 5 becomes 4 and
            // 12 becomes 9.6.
            if (GameSettingMgr.singleton.player_num >= 3)
            {
                this._home_run_attack_interval *= 0.8f;
                this._dash_attack_interval *= 0.8f;
            }
            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                this._step_back_interval *= 0.8f;
            }
            // Each first cooldown is a random fraction of its interval, so the attacks don't all
            // become ready at the same moment after spawn.
            this._front_dash_hit_timer = Random.Range(0, this._front_dash_hit_interval);
            this._home_run_attack_timer = Random.Range(0, this._home_run_attack_interval);
            this._dash_attack_timer = Random.Range(0, this._dash_attack_interval);
            this._step_back_timer = Random.Range(0, this._step_back_interval);
            this._pet_back_attack_timer = Random.Range(0, this._pet_back_attack_interval);
            this._pet_do_attack_timer = Random.Range(0, this._pet_do_attack_interval);

            // GetComponentInChildren on the parent searches the parent and all of its descendants,
            // which includes this boss's siblings.
            this._fishPet = this.transform.parent.GetComponentInChildren<AI_Boss_FishPet>();
        }
        private void HotFix_0_Str(string str)
        { }
        private void HotFix_1_Str(string str)
        { }
        /// <summary>
        /// Only the master client runs the AI, and only while the view is active and the boss is
        /// alive. Other clients just see the results through movement and animation.
        /// </summary>
        private void Update()
        {
            if (!this.photonView.isActived)
            {
                return;
            }
            if (!this._monster.IsAlive)
            {
                return;
            }
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            // While the start delay runs the boss does nothing. When the delay hits zero, the move
            // handler is told to reset its direction once.
            if (this.delay_ai_timer > 0)
            {
                this.delay_ai_timer -= Time.deltaTime;
                if (this.delay_ai_timer <= 0)
                {
                    this._monster.moveHandler.needResetDir = true;
                }
                return;
            }
            // Everything stops once all heroes are dead, including the target-list refresh.
            if (this._ddSystem.isHerosDie())
            {
                return;
            }
            switch (this._state)
            {
                case FishPrincess_State.Ready:
                    {
                        this.UpdateWithState_Ready();
                    }
                    break;
                case FishPrincess_State.Rest:
                    {
                        this.UpdateWithState_Rest();
                    }
                    break;
                case FishPrincess_State.Battle:
                    {
                        this.UpdateWithState_Battle();
                    }
                    break;
                case FishPrincess_State.Rampage:
                    {
                        this.UpdateWithState_Rampage();
                    }
                    break;
            }
            // The list refresh and attack-movement steering run in every state, after the state
            // logic, so a lunge keeps steering during Rest too.
            this.UpdateAttackTargetList();
            this.UpdateAttackingMove();
        }
        /// <summary>
        /// Wakes up when any hero comes within 10 units horizontally, or when the boss has taken
        /// any damage. Either way it enters Battle.
        /// </summary>
        private void UpdateWithState_Ready()
        {
            foreach (var hero in this._ddSystem.heros)
            {
                if (Mathf.Abs(hero.transform.position.x - this.transform.position.x) < 10)
                {
                    this._state = FishPrincess_State.Battle;
                    this._state_timer = Random.Range(3f, 10f);
                    return;
                }
            }
            if (this._monster.propertiesInspector.CurrentHp < this._monster.propertiesInspector.maxHp)
            {
                this._state = FishPrincess_State.Battle;
                this._state_timer = Random.Range(3f, 10f);
                return;
            }
        }
        /// <summary>
        /// Stands idle but can still use every attack except dashAttack. When the timer runs out it
        /// goes to Battle if HP is above half, otherwise to Rampage. For example, with 500 of 1000
        /// HP it goes to Rampage.
        /// </summary>
        private void UpdateWithState_Rest()
        {
            this._monsterAnim.idle();
            this._state_timer -= Time.deltaTime;
            if (this._state_timer < 0)
            {
                this._state_timer = Random.Range(3f, 10f);
                if (this._monster.propertiesInspector.CurrentHp > this._monster.propertiesInspector.maxHp * 0.5f)
                {
                    this._state = FishPrincess_State.Battle;
                }
                else
                {
                    this._state = FishPrincess_State.Rampage;
                }
            }

            this.UpdatePetBackAttack();
            this.UpdateHomeRunAttack();
            this.UpdateStepBack();
            this.UpdatePetDoAttack();
            this.UpdateFrontDashHit();
        }
        /// <summary>
        /// Has no exit timer of its own: it returns to Rest only when a Direct or Away movement
        /// ends.
        /// </summary>
        private void UpdateWithState_Battle()
        {
            this.UpdateBattleMove();
            this.UpdatePetBackAttack();
            this.UpdateFrontDashHit();
            this.UpdateHomeRunAttack();
            this.UpdatePetDoAttack();
            this.UpdateStepBack();
        }
        /// <summary>
        /// Same as Battle plus dashAttack. Only this state counts down _dash_attack_timer, which in
        /// turn allows MoveType.Run.
        /// </summary>
        private void UpdateWithState_Rampage()
        {
            this.UpdateBattleMove();
            this.UpdateDashAttack();
            this.UpdatePetBackAttack();
            this.UpdateFrontDashHit();
            this.UpdateHomeRunAttack();
            this.UpdatePetDoAttack();
            this.UpdateStepBack();
        }

        public override void StartAnim()
        {
            base.StartAnim();
            this._monsterAnim.animator.CrossFade("born", 0.1f);
            base.StartCoroutine(this.StartAnim_Process());
        }
        private IEnumerator StartAnim_Process()
        {
            this._monster.BodyCollider.enabled = false;
            yield return new WaitForSeconds(3.6f);
            this._monster.BodyCollider.enabled = true;
        }

        public override void BossDie()
        {
            base.BossDie();
            this._monster.die();
        }
        /// <summary>
        /// Rebuilds the target list once per second. If a helping hero exists, only that hero goes
        /// in and the next rebuild waits 10 s.
        /// </summary>
        private void UpdateAttackTargetList()
        {
            if (this._reset_target_list_timer > 0)
            {
                this._reset_target_list_timer -= Time.deltaTime;
                return;
            }
            this._reset_target_list_timer = 1;
            this._attack_target_list.Clear();
            var _tempHero = this.GetHelpingHero();
            if (_tempHero != null)
            {
                this._attack_target_list.Add(_tempHero.GetComponent<Creature>());
                this._reset_target_list_timer = 10;
                return;
            }
            for (int i = 0; i < this._ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
            {
                Creature c = this._ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i).GetComponent<Creature>();
                if (c != null && c.IsAlive)
                {
                    this._attack_target_list.Add(c);
                }
            }
        }
        #region UpdateBattleMove
        /// <summary>
        /// Each frame it picks or keeps a target, checks for being stuck, then runs the current
        /// movement branch with the distances to the target.
        /// </summary>
        private void UpdateBattleMove()
        {
            if (this.UpdateBattleMove_TargetSelect())
            {
                return;
            }
            this.UpdateBattleMove_IfBlock();
            // The three distances are passed to every branch. Only some branches read them.
            var _diff_dist = MyMath.DistanceYHalf(this._move_target.position, this.transform.position);
            var _diff_x_abs = Mathf.Abs(this._move_target.position.x - this.transform.position.x);
            var _diff_y_abs = Mathf.Abs(this._move_target.position.y - this.transform.position.y);
            switch (this._move_type)
            {
                case MoveType.None:
                    {
                        if (this.UpdateMoveType_None(_diff_dist, _diff_x_abs, _diff_y_abs))
                        {
                            return;
                        }
                    }
                    break;
                case MoveType.Direct:
                    {
                        if (this.UpdateMoveType_Direct(_diff_dist, _diff_x_abs, _diff_y_abs))
                        {
                            return;
                        }
                    }
                    break;
                case MoveType.Away:
                    {
                        if (this.UpdateMoveType_Away(_diff_dist, _diff_x_abs, _diff_y_abs))
                        {
                            return;
                        }
                    }
                    break;
                case MoveType.SelectPos:
                    {
                        if (this.UpdateMoveType_SelectPos(_diff_dist, _diff_x_abs, _diff_y_abs))
                        {
                            return;
                        }
                    }
                    break;
                case MoveType.Run:
                    {
                        if (this.UpdateMoveType_Run(_diff_dist, _diff_x_abs, _diff_y_abs))
                        {
                            return;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Returns true when there is no target, which makes UpdateBattleMove skip the frame. A
        /// re-pick happens every second, or at once when the target is null.
        /// </summary>
        private bool UpdateBattleMove_TargetSelect()
        {
            this._reset_move_target_timer -= Time.deltaTime;
            if (this._reset_move_target_timer < 0 || this._move_target == null)
            {
                // Drops a target whose creature has died, so the nearest-hero search below
                // replaces it.
                if (this._reset_move_target_timer < 0 && this._move_target != null)
                {
                    var _temp_creature = this._move_target.GetComponent<Creature>();
                    if (_temp_creature != null && !_temp_creature.IsAlive)
                    {
                        this._move_target = null;
                    }
                }
                this._reset_move_target_timer = 1;
                if (this._move_target == null)
                {
                    this._move_target = MyAI.getNearestTransform(this._ddSystem.stageCtrl.cur_stage.hero_layer, this.transform);
                }
                else
                {
                    // A living target may be swapped for a random hero found within 6 units of the
                    // boss. If none is found, the current one stays.
                    var _temp_target = MyAI.getRandomTransformDiscovered(this._ddSystem.stageCtrl.cur_stage.hero_layer, this.transform, 6);
                    if (_temp_target != null)
                    {
                        this._move_target = _temp_target;
                    }
                }
                // A helping hero always wins over the nearest or random pick.
                var _helping_hero = this.GetHelpingHero();
                if (_helping_hero != null)
                {
                    this._move_target = _helping_hero;
                }
            }
            if (this._move_target == null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Blocked time adds up by deltaTime and drains at the same rate when unblocked. For
        /// example, 1.5 s blocked then 0.5 s free leaves 1.0 s. Passing 2 s switches to a 3–4 s
        /// detour toward a point 2.5+ units from the boss.
        /// </summary>
        private bool UpdateBattleMove_IfBlock()
        {
            if (this._monster.moveHandler.isBlock())
            {
                this._move_block_timer += Time.deltaTime;
                if (this._move_block_timer > 2)
                {
                    this._move_block_timer = 0;
                    this._move_type = MoveType.SelectPos;
                    this._move_type_timer = Random.Range(3f, 4f);
                    this._move_2_pos = this.GetSuitMoveP(this._move_target, 8,2.5f);
                }
            }
            else
            {
                if (this._move_block_timer > 0)
                {
                    this._move_block_timer -= Time.deltaTime;
                }
            }
            return false;
        }
        /// <summary>
        /// Picks the next branch. If the target is more than 4 units away horizontally and the
        /// horizontal gap is over twice the vertical one, it picks Run (only when the dash timer
        /// has gone negative) or Direct. Otherwise Random.Range(0,10) gives 0–9, so 3 in 10 picks
        /// SelectPos and the rest pick Away. For example, a gap of x 6, y 2 takes the horizontal
        /// branch, and x 6, y 3.5 does not.
        /// </summary>
        private bool UpdateMoveType_None(float dist_2_target, float diff_2_target_x_abs, float diff_2_target_y_abs)
        {
            if (diff_2_target_x_abs > diff_2_target_y_abs * 2 && diff_2_target_x_abs > 4)
            {
                if (diff_2_target_x_abs > 4 && this._dash_attack_timer < 0)
                {
                    this._move_type = MoveType.Run;
                    this._move_type_timer = Random.Range(2f, 3f);
                }
                else
                {
                    this._move_type = MoveType.Direct;
                    this._move_type_timer = Random.Range(1f, 4f);
                }
            }
            else if (Random.Range(0, 10) < 3)
            {
                this._move_type = MoveType.SelectPos;
                this._move_type_timer = Random.Range(2f, 4f);
                this._move_2_pos = this.GetSuitMoveP(this._move_target, 8, 2);
            }
            else
            {
                this._move_type = MoveType.Away;
                this._move_type_timer = Random.Range(1f, 2f);
            }
            return false;
        }
        /// <summary>
        /// Walks straight at the target. If move() reports the animation isn't playing, the frame
        /// is skipped.
        /// </summary>
        private bool UpdateMoveType_Direct(float dist_2_target, float diff_2_target_x_abs, float diff_2_target_y_abs)
        {
            bool _is_playing = this._monsterAnim.move();
            if (!_is_playing)
            {
                return true;
            }
            Vector2 _dest = this._move_target.position - this.transform.position;
            // Scaling y by 4 before normalizing weights vertical gaps more. For example, a gap of
            // (4,1) becomes (4,4), so the boss moves diagonally at full MoveSpeed.
            _dest.y *= 4;
            _dest = _dest.normalized * this._monster.MoveSpeed;
            this._monster.moveHandler.offset_x = _dest.x;
            this._monster.moveHandler.offset_y = _dest.y;

            // The product is negative when the target lies on the side opposite getDir(), so the
            // move handler is asked to turn.
            var _temp_dir = (this._move_target.position.x - this.transform.position.x) * this._monster.getDir();
            if (_temp_dir < 0)
            {
                this._monster.moveHandler.needTurn = true;
            }
            this._move_type_timer -= Time.deltaTime;
            // Stops on timeout, or when within 2 units and under 0.2 vertically. Half the time it
            // then rests for 0.5–1 s; otherwise None re-picks on the next frame.
            if (this._move_type_timer < 0 || (dist_2_target < 2 && diff_2_target_y_abs < 0.2f))
            {
                if (Random.Range(0, 10) < 5)
                {
                    this._state = FishPrincess_State.Rest;
                    this._state_timer = Random.Range(0.5f, 1);
                    this._move_type = MoveType.None;
                    return true;
                }
                this._move_type = MoveType.None;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Backs off horizontally while still closing the vertical gap (y is not flipped and is
        /// weighted 3×), at 1.2× speed. It keeps facing the target and always ends in a 0.5–1 s
        /// Rest.
        /// </summary>
        private bool UpdateMoveType_Away(float dist_2_target, float diff_2_target_x_abs, float diff_2_target_y_abs)
        {
            bool _is_playing = this._monsterAnim.move();
            if (!_is_playing)
            {
                return true;
            }
            Vector2 _dest = this._move_target.position - this.transform.position;
            _dest.x *= -1f;
            _dest.y *= 3;
            _dest = _dest.normalized * this._monster.MoveSpeed * 1.2f;
            this._monster.moveHandler.offset_x = _dest.x;
            this._monster.moveHandler.offset_y = _dest.y;

            var _temp_dir = (this._move_target.position.x - this.transform.position.x) * this._monster.getDir();
            if (_temp_dir < 0)
            {
                this._monster.moveHandler.needTurn = true;
            }
            this._move_type_timer -= Time.deltaTime;
            if (this._move_type_timer < 0)
            {
                this._state = FishPrincess_State.Rest;
                this._state_timer = Random.Range(0.5f, 1);
                this._move_type = MoveType.None;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Walks at 1.2× speed to the chosen point but faces the target, not the point. It ends on
        /// arrival within 0.2 units or on timeout.
        /// </summary>
        private bool UpdateMoveType_SelectPos(float dist_2_target, float diff_2_target_x_abs, float diff_2_target_y_abs)
        {
            bool _is_playing = this._monsterAnim.move();
            if (!_is_playing)
            {
                return true;
            }
            var _dest = this._move_2_pos - (Vector2)this.transform.position;
            _dest.y *= 4;
            _dest = _dest.normalized * this._monster.MoveSpeed * 1.2f;
            this._monster.moveHandler.offset_x = _dest.x;
            this._monster.moveHandler.offset_y = _dest.y;

            var _temp_dir = (this._move_target.position.x - this.transform.position.x) * this._monster.getDir();
            if (_temp_dir < 0)
            {
                this._monster.moveHandler.needTurn = true;
            }
            var _dist_2_point = MyMath.DistanceYHalf((Vector3)this._move_2_pos, this.transform.position);
            if (_dist_2_point < 0.2f)
            {
                this._move_type = MoveType.None;
                return true;
            }
            this._move_type_timer -= Time.deltaTime;
            if (this._move_type_timer < 0)
            {
                this._move_type = MoveType.None;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Plays the run animation at 2× MoveSpeed with y weighted 3×. It ends within 1 unit of the
        /// target or on timeout.
        /// </summary>
        private bool UpdateMoveType_Run(float dist_2_target, float diff_2_target_x_abs, float diff_2_target_y_abs)
        {
            bool _is_playing = this._monsterAnim.run();
            if (!_is_playing)
            {
                return true;
            }
            // Resets the animator speed to 1 while running.
            this._monsterAnim.animator.speed = 1;
            Vector2 _dest = this._move_target.position - this.transform.position;
            _dest.y *= 3;
            _dest = _dest.normalized * this._monster.MoveSpeed * 2;
            this._monster.moveHandler.offset_x = _dest.x;
            this._monster.moveHandler.offset_y = _dest.y;

            var _temp_dir = (this._move_target.position.x - this.transform.position.x) * this._monster.getDir();
            if (_temp_dir < 0)
            {
                this._monster.moveHandler.needTurn = true;
            }
            if (dist_2_target < 1)
            {
                this._move_type = MoveType.None;
                return true;
            }
            this._move_type_timer -= Time.deltaTime;
            if (this._move_type_timer < 0)
            {
                this._move_type = MoveType.None;
                return true;
            }
            return false;
        }
        #endregion

        #region UpdateAttackMove
        /// <summary>
        /// Compares the current animator state's hash with named Base Layer states. Only attack0
        /// and dashAttack push the boss, and only attack2 and skill aim the dash; the other
        /// branches do nothing.
        /// </summary>
        private void UpdateAttackingMove()
        {
            if (this._monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack0"))
            {
                this.UpdateAttackingMove_0();
            }
            else if (this._monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack1"))
            {
                this.UpdateAttackingMove_1();
            }
            else if (this._monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack2"))
            {
                this.UpdateAttackingMove_2();
            }
            else if (this._monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack3"))
            {
                this.UpdateAttackingMove_3();
            }
            else if (this._monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skill"))
            {
                this.UpdateAttackingMove_skill();
            }
            else if (this._monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skillA"))
            {
                this.UpdateAttackingMove_skillA();
            }
            else if (this._monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skillB"))
            {
                this.UpdateAttackingMove_skillB();
            }
            else if (this._monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skillC"))
            {
                this.UpdateAttackingMove_skillC();
            }
            else if (this._monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.dashAttack"))
            {
                this.UpdateAttackingMove_dash();
            }
            else
            {
                // Any state outside these attacks re-arms the dash-direction sync for the next
                // dash.
                this._sync_dash_info_flag = true;
            }

        }

        /// <summary>
        /// _score is normalizedTime × clip length, which is seconds into the clip during its first
        /// loop. Between 0.25 s and 0.9 s the boss moves at speed 12 toward a point one unit past
        /// the target in the facing direction; that point is tracked until 0.5 s and then held.
        /// </summary>
        private void UpdateAttackingMove_0()
        {
            var _score = this._monsterAnim.cur_stateInfo.normalizedTime * this._monsterAnim.cur_stateInfo.length;
            if ((_score > 0.25 && _score < 0.9f))
            {
                if (_score < 0.5f)
                {
                    this._attack0_target_pos = this.UpdateAttackingMove_RefreshTargetPos(this._front_dash_hit_target, -1, 3, 0.3f);
                }
                var _diff = this.UpdateAttackingMove_GetDist(this._attack0_target_pos);
                float _speed = this._attack0_speed;
                this.UpdateAttackingMove_SetMoveHandler(_diff, _speed);
            }
            else
            {
                // Outside the window the destination keeps tracking, so the lunge starts from a
                // fresh point.
                this._attack0_target_pos = this.UpdateAttackingMove_RefreshTargetPos(this._front_dash_hit_target, -1, 3, 0.3f);
            }
        }
        private void UpdateAttackingMove_1()
        {
        }

        private void UpdateAttackingMove_2()
        {
            this.UpdateAttackingMove_DashDir(this._home_run_attack_target);
        }
        private void UpdateAttackingMove_3()
        {

        }
        private void UpdateAttackingMove_skill()
        {
            this.UpdateAttackingMove_DashDir(this._step_back_target);
        }
        private void UpdateAttackingMove_skillA()
        {
        }
        private void UpdateAttackingMove_skillB()
        {
        }
        private void UpdateAttackingMove_skillC()
        {
        }

        /// <summary>
        /// Same scheme as attack0, with a 0.23–0.53 s move window and tracking until 0.35 s. With
        /// dir_factor 0 the destination is the target itself, clamped to the arena.
        /// </summary>
        private void UpdateAttackingMove_dash()
        {
            var _score = this._monsterAnim.cur_stateInfo.normalizedTime * this._monsterAnim.cur_stateInfo.length;
            if ((_score > 0.23f && _score < 0.53f))
            {
                if (_score < 0.35)
                {
                    this._dash_target_pos = this.UpdateAttackingMove_RefreshTargetPos(this._dash_attack_target, 0f, 3, 0.3f);
                }

                var _diff = this.UpdateAttackingMove_GetDist(this._dash_target_pos);
                var _speed = this._dash_speed;
                this.UpdateAttackingMove_SetMoveHandler(_diff, _speed);
            }
            else
            {
                this._dash_target_pos = this.UpdateAttackingMove_RefreshTargetPos(this._dash_attack_target, 0f, 3, 0.3f);
            }
        }
        /// <summary>
        /// Sets the move offset only while more than 0.2 units from the destination. Inside that
        /// radius the handler's offsets are left as they are.
        /// </summary>
        private void UpdateAttackingMove_SetMoveHandler(Vector2 diff, float speed)
        {
            if (diff.magnitude > 0.2f)
            {
                Vector2 _dest = diff.normalized * speed;
                this._monster.moveHandler.offset_x = _dest.x;
                this._monster.moveHandler.offset_y = _dest.y;
            }
        }

        /// <summary>
        /// Returns the target's position shifted by dir_factor against getDir(), or null_factor
        /// units ahead when there is no target. It then clamps that point inside the corners, inset
        /// by corner_factor. For example, with RT.x 10, an x of 11 becomes 9.7.
        /// </summary>
        private Vector3 UpdateAttackingMove_RefreshTargetPos(Transform target, float dir_factor, float null_factor = 3, float corner_factor = 0.3f)
        {
            var _dest = this.transform.position;
            if (target == null)
            {
                _dest = this.transform.position + Vector3.right * this._monster.getDir() * null_factor;
            }
            else
            {
                var _dest_temp = target.position;
                _dest_temp.x -= this._monster.getDir() * dir_factor;
                _dest = _dest_temp;
            }
            if (_dest.x < this.LB_corner.x)
            {
                _dest.x = this.LB_corner.x + corner_factor;
            }
            if (_dest.x > this.RT_corner.x)
            {
                _dest.x = this.RT_corner.x - corner_factor;
            }
            if (_dest.y < this.LB_corner.y)
            {
                _dest.y = this.LB_corner.y + corner_factor;
            }
            if (_dest.y > this.RT_corner.y)
            {
                _dest.y = this.RT_corner.y - corner_factor;
            }
            return _dest;
        }
        /// <summary>
        /// Converting the Vector3 difference to Vector2 drops z, so only the planar gap drives
        /// movement.
        /// </summary>
        private Vector2 UpdateAttackingMove_GetDist(Vector3 target)
        {
            var _diff = target - this.transform.position;
            return _diff;
        }

        private bool UpdateAttackingMove_CanRefreshSpeed(Vector2 diff, float factor = 0.2f)
        {
            if (diff.magnitude > factor)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// While isDashFont is true, aims dash_dir at a target more than 2 units ahead, capping the
        /// angle at 45°. For example, a gap of (3,5) becomes (3,3), giving about (0.707,0.707). The
        /// direction is sent to other clients once per dash, guarded by _sync_dash_info_flag.
        /// </summary>
        private void UpdateAttackingMove_DashDir(Transform target)
        {
            if (!this._monster.isDashFont)
            {
                this._sync_dash_info_flag = true;
                return;
            }
            if (target == null)
            {
                return;
            }
            var _diff = target.position - this.transform.position;
            if (this._monster.getDir() * _diff.x > 2)
            {
                if (Mathf.Abs(_diff.x) < Mathf.Abs(_diff.y))
                {
                    _diff.y = Mathf.Abs(_diff.x) * (_diff.y > 0 ? 1:-1);
                }
                this._monster.dash_dir = new Vector2(_diff.x, _diff.y).normalized;
                if (this._sync_dash_info_flag)
                {
                    this._sync_dash_info_flag = false;
                    this.photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, this._monster.dash_dir);
                }
            }
        }


        #endregion

        #region UpdateAttack

        /// <summary>
        /// Shared pattern for the attacks below: the cooldown counts down only while it is above 0.
        /// Once ready, the check waits for isCanAtk, then makes Count random picks (which may
        /// repeat some targets and miss others). If no pick fits, the check repeats every frame.
        /// The range here is 1.5–5 horizontally and under 3 vertically, and it plays attack0.
        /// </summary>
        private void UpdateFrontDashHit()
        {
            if (!this.isCanUpdateFrontDashHit)
            {
                return;
            }
            if (this._front_dash_hit_timer>0)
            {
                this._front_dash_hit_timer -= Time.deltaTime;
                return;
            }
            if (!this._monsterAnim.isCanAtk())
            {
                return;
            }
            for (int i = 0; i < this._attack_target_list.Count; i++)
            {
                var _index = Random.Range(0, this._attack_target_list.Count);
                var _temp_target = this._attack_target_list[_index];
                if (_temp_target != null && _temp_target.IsAlive)
                {
                    var _diff_x_abs = Mathf.Abs(_temp_target.transform.position.x - this.transform.position.x);
                    var _diff_y_abs = Mathf.Abs(_temp_target.transform.position.y - this.transform.position.y);
                    if (_diff_x_abs > 1.5 && _diff_x_abs < 5 && _diff_y_abs < 3)
                    {
                        this.TurnToTransform(_temp_target.transform);
                        // The next cooldown is the interval × 0.8–1.2; for an interval of 8, that
                        // is 6.4–9.6 s.
                        this._front_dash_hit_timer = this._front_dash_hit_interval * Random.Range(0.8f, 1.2f);
                        this._front_dash_hit_target = _temp_target.transform;
                        this._monsterAnim.attack0();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Close, nearly level targets (under 2.2 horizontally and 0.3 vertically) trigger attack2.
        /// Its dash is then aimed at _home_run_attack_target.
        /// </summary>
        private void UpdateHomeRunAttack()
        {
            if (!this.isCanUpdateHomeRunAttack)
            {
                return;
            }
            if (this._home_run_attack_timer > 0)
            {
                this._home_run_attack_timer -= Time.deltaTime;
                return;
            }
            if (!this._monsterAnim.isCanAtk())
            {
                return;
            }
            for (int i = 0; i < this._attack_target_list.Count; i++)
            {
                var _index = Random.Range(0, this._attack_target_list.Count);
                var _temp_target = this._attack_target_list[_index];
                if (_temp_target != null && _temp_target.IsAlive)
                {
                    var _diff_x_abs = Mathf.Abs(_temp_target.transform.position.x - this.transform.position.x);
                    var _diff_y_abs = Mathf.Abs(_temp_target.transform.position.y - this.transform.position.y);
                    if (_diff_x_abs < 2.2f && _diff_y_abs < 0.3)
                    {
                        this.TurnToTransform(_temp_target.transform);
                        this._home_run_attack_timer = this._home_run_attack_interval * Random.Range(0.8f, 1.2f);
                        this._home_run_attack_target = _temp_target.transform;
                        this._monsterAnim.attack2();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Very close targets (under 1.5 horizontally and 1 vertically) trigger skill. Its dash
        /// aims at _step_back_target.
        /// </summary>
        private void UpdateStepBack()
        {
            if (!this.isCanUpdateStepBack)
            {
                return;
            }
            if (this._step_back_timer > 0)
            {
                this._step_back_timer -= Time.deltaTime;
                return;
            }
            if (!this._monsterAnim.isCanAtk())
            {
                return;
            }
            for (int i = 0; i < this._attack_target_list.Count; i++)
            {
                var _index = Random.Range(0, this._attack_target_list.Count);
                var _temp_target = this._attack_target_list[_index];
                if (_temp_target != null && _temp_target.IsAlive)
                {
                    var _diff_x_abs = Mathf.Abs(_temp_target.transform.position.x - this.transform.position.x);
                    var _diff_y_abs = Mathf.Abs(_temp_target.transform.position.y - this.transform.position.y);
                    if (_diff_x_abs < 1.5f && _diff_y_abs < 1f)
                    {
                        this.TurnToTransform(_temp_target.transform);
                        this._step_back_timer = this._step_back_interval * Random.Range(0.8f, 1.2f);
                        this._step_back_target = _temp_target.transform;
                        this._monsterAnim.skill();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Only called in Rampage. Targets 1–2.5 units away horizontally and under 2.5 vertically
        /// trigger dashAttack, whose lunge follows _dash_attack_target.
        /// </summary>
        private void UpdateDashAttack()
        {
            if (!this.isCanUpdateDashAttack)
            {
                return;
            }
            if (this._dash_attack_timer > 0)
            {
                this._dash_attack_timer -= Time.deltaTime;
                return;
            }
            if (!this._monsterAnim.isCanAtk())
            {
                return;
            }
            for (int i = 0; i < this._attack_target_list.Count; i++)
            {
                var _index = Random.Range(0, this._attack_target_list.Count);
                var _temp_target = this._attack_target_list[_index];
                if (_temp_target != null && _temp_target.IsAlive)
                {
                    var _diff_x_abs = Mathf.Abs(_temp_target.transform.position.x - this.transform.position.x);
                    var _diff_y_abs = Mathf.Abs(_temp_target.transform.position.y - this.transform.position.y);
                    if (_diff_x_abs > 1f && _diff_x_abs < 2.5f && _diff_y_abs < 2.5)
                    {
                        this.TurnToTransform(_temp_target.transform);
                        this._dash_attack_timer = this._dash_attack_interval * Random.Range(0.8f, 1.2f);
                        this._dash_attack_target = _temp_target.transform;
                        this._monsterAnim.dashAttack();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// AnimationEvent
        /// </summary>
        private void AnimEvtFallRock()
        {
            // Called from an animation event, so it also runs on clients that don't run Update.
            // Seeding Random from Sync_Seed + index × 10 makes each call's point depend only on
            // those two values. Saving and restoring Random.state keeps this from disturbing other
            // random draws.
            var _born_p = (Vector2)this.transform.position;
            if (this.AnimEvtFallRock_index == 0)
            {
                this.AnimEvtFallRock_seed = this._monster.Sync_Seed;
            }
            var _sate = Random.state;
            Random.InitState(this.AnimEvtFallRock_seed + this.AnimEvtFallRock_index*10);
            float _random_value = Random.value;
            this.AnimEvtFallRock_index++;

            // With the default rates, a value under 0.2 drops near a random hero (±3, ±1.5), a
            // value between 0.2 and 0.5 drops near the boss, and anything else lands at a random
            // arena point.
            if (_random_value < this.m_player_around_rate)
            {
                var _temp_hero = this._ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(Random.Range(0, this._ddSystem.stageCtrl.cur_stage.hero_layer.childCount));
                _born_p.x = _temp_hero.transform.position.x + Random.Range(-3f, 3f);
                _born_p.y = _temp_hero.transform.position.y + Random.Range(-1.5f, 1.5f);
            }
            else if (_random_value > this.m_player_around_rate && _random_value < (this.m_player_around_rate + this.m_boss_around_rate))
            {
                _born_p.x = this.transform.position.x + Random.Range(-1.5f, 1.5f);
                _born_p.y = (this.transform.position.y + Random.Range(-2f, 1f));
            }
            else
            {
                // The int cast truncates toward zero, so 3.7 becomes 3 and -2.4 becomes -2.
                _born_p.x = (int)Random.Range(this.LB_corner.x, this.RT_corner.x);
                _born_p.y = (int)Random.Range(this.LB_corner.y, this.RT_corner.y);
            }

            // After 10 drops the index restarts. The owner also draws a new Sync_Seed from the
            // seeded state before that state is restored.
            if (this._monster.IsOwner && this.AnimEvtFallRock_index >= 10)
            {
                this._monster.Sync_Seed = Random.Range(int.MinValue + 1, int.MaxValue - 1);
                this.AnimEvtFallRock_index = 0;
            }
            else if (this.AnimEvtFallRock_index >= 10)
            {
                this.AnimEvtFallRock_index = 0;
            }
            Random.state = _sate;

            base.StartCoroutine(this.FallRock_Process(_born_p));
        }

        private int AnimEvtFallRock_seed;
        private int AnimEvtFallRock_index;

        /// <summary>
        /// Spawns a rock under the stage's temp-object layer. The rock deals the boss's attack
        /// value as enemy-team damage and starts its activate animation. All the setup happens
        /// before the yield.
        /// </summary>
        private IEnumerator FallRock_Process(Vector2 born_p)
        {
            GameObject fallen_rock_obj = GameObject.Instantiate(this.m_fallRock);
            fallen_rock_obj.transform.Find("noumenon/damageObject").tag = "eDamage_collider";
            fallen_rock_obj.transform.parent = (this._ddSystem.stageCtrl.cur_stage.temp_objs_layer);
            fallen_rock_obj.transform.position = (Vector3)born_p;
            DamageInfo fallen_rock_d_info = fallen_rock_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            fallen_rock_d_info.damage = this._monster.propertiesInspector.attack;
            fallen_rock_obj.GetComponent<Animator>().Play("activate");
            fallen_rock_d_info.attacker_team_type = Creature.TeamType.Enemy;
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Recalls the pet when a target is within 2 horizontally and 1 vertically, the pet is more
        /// than 5 units away horizontally, and the pet reports IsCanGoBack. The pet must be alive.
        /// </summary>
        private void UpdatePetBackAttack()
        {
            if (!this.isCanUpdatePetBack)
            {
                return;
            }
            if (this._pet_back_attack_timer > 0)
            {
                this._pet_back_attack_timer -= Time.deltaTime;
                return;
            }
            if (!this._monsterAnim.isCanAtk())
            {
                return;
            }
            for (int i = 0; i < this._attack_target_list.Count; i++)
            {
                var _index = Random.Range(0, this._attack_target_list.Count);
                var _temp_target = this._attack_target_list[_index];
                var _temp_pet = this._fishPet.creature;
                if (_temp_target != null && _temp_target.IsAlive && _temp_pet != null && _temp_pet.IsAlive)
                {
                    var _diff_x_abs = Mathf.Abs(_temp_target.transform.position.x - this.transform.position.x);
                    var _diff_y_abs = Mathf.Abs(_temp_target.transform.position.y - this.transform.position.y);
                    var _diff_x_abs_pet = Mathf.Abs(_temp_pet.transform.position.x - this.transform.position.x);
                    var _diff_y_abs_pet = Mathf.Abs(_temp_pet.transform.position.y - this.transform.position.y);
                    if (_diff_x_abs < 2 && _diff_y_abs < 1 && _diff_x_abs_pet > 5 && this._fishPet.IsCanGoBack())
                    {
                        this.TurnToTransform(_temp_target.transform);
                        this._pet_back_attack_timer = this._pet_back_attack_interval * Random.Range(0.8f, 1.2f);
                        // Clearing the pet-attack cooldown lets UpdatePetDoAttack fire as soon as
                        // its own conditions hold.
                        this._pet_do_attack_timer = 0;
                        this._monsterAnim.skillA();
                        this._fishPet.DoGoBack();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the pet to attack without turning the boss. The distance rules are in
        /// CanUpdatePetDoAttack.
        /// </summary>
        private void UpdatePetDoAttack()
        {
            if (!this.isCanUpdatePetAttack)
            {
                return;
            }
            if (this._pet_do_attack_timer > 0)
            {
                this._pet_do_attack_timer -= Time.deltaTime;
                return;
            }
            if (!this._monsterAnim.isCanAtk())
            {
                return;
            }
            for (int i = 0; i < this._attack_target_list.Count; i++)
            {
                var _index = Random.Range(0, this._attack_target_list.Count);
                var _temp_target = this._attack_target_list[_index];
                var _temp_pet = this._fishPet.creature;
                if (_temp_target != null && _temp_target.IsAlive && _temp_pet != null && _temp_pet.IsAlive)
                {
                    var _diff_x_abs = Mathf.Abs(_temp_target.transform.position.x - this.transform.position.x);
                    var _diff_y_abs = Mathf.Abs(_temp_target.transform.position.y - this.transform.position.y);
                    var _diff_x_abs_pet = Mathf.Abs(_temp_pet.transform.position.x - this.transform.position.x);
                    var _diff_y_abs_pet = Mathf.Abs(_temp_pet.transform.position.y - this.transform.position.y);

                    var _diff_x_abs_pet_to_target = Mathf.Abs(_temp_pet.transform.position.x - _temp_target.transform.position.x);
                    var _diff_y_abs_pet_to_target = Mathf.Abs(_temp_pet.transform.position.y - _temp_target.transform.position.y);
                    if (this.CanUpdatePetDoAttack(_diff_x_abs, _diff_y_abs, _diff_x_abs_pet, _diff_y_abs_pet, _diff_x_abs_pet_to_target, _diff_y_abs_pet_to_target))
                    {
                        this._pet_do_attack_timer = this._pet_do_attack_interval * Random.Range(0.8f, 1.2f);
                        this._monsterAnim.skillB();
                        this._fishPet.DoPetAttack();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Needs the boss within 7 units of the target horizontally, the pet within 4 of the boss,
        /// the pet more than 4 from the target, and the pet's own readiness check to pass.
        /// </summary>
        private bool CanUpdatePetDoAttack(float diff_x_abs, float diff_y_abs, float diff_x_abs_pet, float diff_y_abs_pet, float diff_x_abs_target, float diff_y_abs_target)
        {
            return diff_x_abs < 7 && diff_x_abs_pet < 4 && diff_x_abs_target > 4 && this._fishPet.IsCanPetAttack();
        }
        #endregion

        /// <summary>
        /// Requests a turn only when t is behind the current facing; a target at the same x gives 0
        /// and causes no turn.
        /// </summary>
        private void TurnToTransform(Transform t)
        {
            var _temp_dir = (t.position.x - this.transform.position.x)*this._monster.getDir();
            if (_temp_dir < 0)
            {
                this._monster.moveHandler.needTurn = true;
            }
        }
        /// <summary>
        /// Tries up to 10 random grid points and takes the first one that is more than 4 but less
        /// than away_2_target_max from the target, more than away_2_self_min from the boss, and
        /// mostly horizontal from the target. If none fits, it returns the arena centre; for
        /// example, LB (0,0) and RT (10,4) give (5,2).
        /// </summary>
        private Vector2 GetSuitMoveP(Transform target, float away_2_target_max, float away_2_self_min)
        {
            var _defualt_p = new Vector2((this.LB_corner.x + this.RT_corner.x) / 2f, (this.LB_corner.y + this.RT_corner.y) / 2f);
            for (int i = 0; i < 10; i++)
            {
                var _index = Random.Range(0, this.move_points_list.Count);
                var _point = this.move_points_list[_index];
                var _diff_dist = MyMath.DistanceYHalf(target.position, (Vector3)_point);
                var _diff_self_dist = MyMath.DistanceYHalf(this.transform.position, (Vector3)_point);
                var _diff_x_abs = Mathf.Abs(target.position.x - _point.x);
                var _diff_y_abs = Mathf.Abs(target.position.y - _point.y);
                if (_diff_dist < away_2_target_max && _diff_dist > 4 && _diff_self_dist > away_2_self_min && _diff_x_abs > _diff_y_abs * 2)
                {
                    return _point;
                }
            }
            return _defualt_p;
        }

        /// <summary>
        /// Ready is only left, never re-entered. Rest, Battle and Rampage cycle between each other.
        /// </summary>
        private enum FishPrincess_State
        {
            Ready,
            Rest,
            Battle,
            Rampage,
        }
        private enum MoveType
        {
            None,
            Direct,
            Away,
            SelectPos,
            Run,
        }
    }
}
