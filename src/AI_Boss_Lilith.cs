/*
 * Runs a two-body boss: this object's Monster and Animator act together with a second "stander"
 * object, and both get the same animation calls. Start caches components on both and builds a grid
 * of waypoints. The AI is switched on 0.5 s after PaintingEnd. From then on, Update re-places the
 * stander on every client from Lilith's current animation state. Only the master client runs the
 * Ready/Battle/Rest state machine, counts down one cooldown per move and picks targets from a hero
 * list that is rebuilt once per second. Animation events spawn effects, and the master sends RPCs
 * so every client spawns the gate and fireball damage objects.
 */
namespace Solvenex
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Needs Monster, MonsterAnim and Animator on this object, a "noumenon" child with a
    /// BodyCollideDetector and a "noumenon/damageObject" child with a DamageInfo. It registers with
    /// CharacterBeAttackedSub in Start and unregisters in BossDie.
    /// </summary>
    public class AI_Boss_Lilith : BossAI, Observer
    {
        /// <summary>
        /// The code treats this as the live companion object, not only as a template. It reads its
        /// components, moves its transform every frame, and calls die on it in BossDie.
        /// </summary>
        [SerializeField] private GameObject _standerPrefab;
        private Monster _standerMonster;
        private Animator _standerAnimator;
        private MonsterAnim _standerMonsterAnim;
        private DamageInfo _standerDamageInfo;
        private bool _standerKnockDown;

        /// <summary>
        /// Spawned at the birth, plays "lilith_born_door", and is parented to the stage's temp
        /// object layer.
        /// </summary>
        [SerializeField] private GameObject _bornEffect;

        /// <summary>
        /// Spawned by name through PhotonNetwork.Instantiate, so Photon must be able to load it by
        /// that name. KillBats later finds these objects only by checking whether their name
        /// contains "bat".
        /// </summary>
        [SerializeField] private GameObject _bat_Prefab;

        /// <summary>
        /// Local-only effect placed 1.25 units in front of Lilith when the skillA animation event
        /// fires.
        /// </summary>
        [SerializeField] private GameObject _gateEffect;
        /// <summary>
        /// Spawned once on the target and nine more times across the arena by Rpc_SkillA. Each copy
        /// carries its own DamageInfo.
        /// </summary>
        [SerializeField] private GameObject _gateAttackEffect;

        /// <summary>
        /// Spawned in front of Lilith by the skillB event. It is raised during the skillB
        /// animation, hidden by the stander's event and destroyed after the three fireballs are
        /// launched.
        /// </summary>
        [SerializeField] private GameObject _fireBallBig;
        [SerializeField] private GameObject _fireBallSmall;
        /// <summary>
        /// Holds the current big fireball between the skillB animation events. While it is not
        /// null, UpdateAttackingMove keeps moving it.
        /// </summary>
        private GameObject _skillB_effect;

        /// <summary>
        /// Lower-left and upper-right corners of the arena, both inclusive. Start steps from these
        /// corners to build the waypoint grid. Rpc_SkillA draws its extra gate heights from this
        /// range, and getSuitMoveP falls back to the centre point.
        /// </summary>
        public Vector2 LB_corner;
        public Vector2 RT_corner;

        #region 常用成員
        /// <summary>
        /// Looked up from the scene object named "system". It gives access to heroes, stage layers,
        /// camera, joystick and the RPC helper.
        /// </summary>
        DDSystem _ddSystem;

        Monster _monster;
        MonsterAnim _monsterAnim;

        BodyCollideDetector _bodyCollideDetector;

        Extra_DamageObject _extraDamageObject;  //    Npc-加入附屬擊中判斷
        DamageInfo _damageInfo;

        Animator _animator;
        /// <summary>
        /// Nothing in Update runs until DelayStartAI sets this.
        /// </summary>
        private bool _isStartAI = false;
        /// <summary>
        /// Set by StartAnim. StopPainting reads it to decide whether it must play the birth itself.
        /// </summary>
        private bool _isHadStartAnim = false;
        /// <summary>
        /// Latched on the first frame the monster is found not alive. From then on, every Update
        /// only calls KillBats.
        /// </summary>
        private bool _isBossDead = false;
        /// <summary>
        /// Candidate waypoints with integer steps, filled once in Start and sampled by
        /// getSuitMoveP.
        /// </summary>
        List<Vector2> _move_points_list;
        /// <summary>
        /// Living Creatures from the hero layer. UpdateAttackTargetList rebuilds it at most once
        /// per second, and every move picks its target from it.
        /// </summary>
        List<Creature> _attack_target_list;
        #endregion

        #region State相關
        /// <summary>
        /// Base speed of attack lunges. attack2 moves the stander at 1.2 × 5 = 6 and skillC moves
        /// Lilith at 2 × 5 = 10.
        /// </summary>
        private float _atk_move_speed = 5f;

        /// <summary>
        /// Horizontal gap at which the stander is placed behind Lilith, on the side opposite her
        /// facing.
        /// </summary>
        private float _offset_x_to_lilith = 1f;

        protected enum Lilith_State { None = -1, Ready = 0, Rest = 1, Battle = 2 }

        /// <summary>
        /// Starts in Ready. Only Update and UpdateBattleMove change it.
        /// </summary>
        Lilith_State _state = Lilith_State.Ready;
        #endregion

        #region 招式判斷時間相關
        /// <summary>
        /// Seconds left in the current Battle or Rest phase. FlushAttackCD also raises it to at
        /// least 1.
        /// </summary>
        float _state_timer;

        /// <summary>
        /// Each move has a timer and an interval. The timer counts down while positive. Once it
        /// reaches zero or below, the move is tried every frame until a target is in range. The
        /// timer is then reset to the interval times a random factor from 0.8 to 1.2.
        /// </summary>
        float _attack0_timer, _attack0_interval;
        Transform _attack0_target;

        float _attack1_timer, _attack1_interval;
        Transform _attack1_target;

        float _attack2_timer, _attack2_interval;
        /// <summary>
        /// Read by UpdateAttackingMove to steer the stander's lunge during attack2.
        /// </summary>
        Transform _attack2_target;

        float _attack3_timer, _attack3_interval;
        /// <summary>
        /// Read during attack3 to send the positions the stander jumps to.
        /// </summary>
        Transform _attack3_target;

        float _skill_timer, _skill_interval;
        Transform _skill_target;
        /// <summary>
        /// Chosen when the skill fires. AnimEvt_Skill_Effect uses it to pick the sign of the dash.
        /// </summary>
        bool _skill_is_far;

        float _skillA_timer, _skillA_interval;
        Transform _skillA_target;

        float _skillB_timer, _skillB_interval;
        Transform _skillB_target;

        /// <summary>
        /// The stander's Extra_DamageObject. It spawns the three skillB fireballs.
        /// </summary>
        Extra_DamageObject _standerExtraDmgObj;

        float _skillC_timer, _skillC_interval;
        Transform _skillC_target;
        #endregion

        /// <summary>
        /// Starts at 0, so the first call to UpdateAttackTargetList fills the list at once.
        /// </summary>
        float _reset_target_list_timer = 0;
        /// <summary>
        /// Last lunge direction, shared by the attack2 and skillC branches of UpdateAttackingMove.
        /// </summary>
        Vector2 _atk_move_dir;


        #region idle and move相關
        /// <summary>
        /// The hero transform Lilith moves relative to. UpdateBattleMove re-chooses it every 1 to 2
        /// seconds.
        /// </summary>
        Transform move_target;
        float reset_move_target_timer = 0;
        /// <summary>
        /// Starts true, so the first Battle movement picks a waypoint before it walks straight at
        /// the hero.
        /// </summary>
        bool isNeedResetMoveP = true;

        Vector2 move_2_p;
        /// <summary>
        /// While true, Lilith heads for move_2_p rather than for the hero.
        /// </summary>
        bool isMoveToP = false;


        /// <summary>
        /// While true, Lilith retreats from move_target until moveAway_timer runs out. After that
        /// she drops into Rest.
        /// </summary>
        bool isMoveAway = false;
        float moveAway_timer;
        #endregion

        #region MonoBehavior functions
        private void Awake()
        {
            // Awake_Hotfix has an empty body, so Awake does nothing else.
            Awake_Hotfix();
        }

        private void Awake_Hotfix()
        {
        }


        private void Awake_Hotfix_Param(string param)
        {
        }


        protected override void Start()
        {
            // The base class is started first. The registration below must be matched by
            // ClearSelfFromSub, which BossDie calls.
            base.Start();

            CharacterBeAttackedSub.GetInstance().addObserver(this);

            _ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            _monster = GetComponent<Monster>();
            _monsterAnim = GetComponent<MonsterAnim>();
            _animator = GetComponent<Animator>();

            // Every stander component is read from the serialized object here. A missing component
            // would show up later as a null reference in Update or in the animation events.
            _standerMonster = _standerPrefab.GetComponent<Monster>();
            _standerMonsterAnim = _standerPrefab.GetComponent<MonsterAnim>();
            _standerAnimator = _standerPrefab.GetComponent<Animator>();
            _standerExtraDmgObj = _standerPrefab.GetComponent<Extra_DamageObject>();
            // Lilith and the stander both need a DamageInfo at "noumenon/damageObject".
            _standerDamageInfo = _standerPrefab.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

            // Both bodies stay inactive until the birth animation (StartAnim or StopPainting)
            // plays.
            _monsterAnim.unactivated();
            _standerMonsterAnim.unactivated();

            _bodyCollideDetector = transform.Find("noumenon").GetComponent<BodyCollideDetector>();
            _extraDamageObject = GetComponent<Extra_DamageObject>();  //    Npc-加入附屬擊中判斷
            _damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();


            // Steps x and y by 1 from the lower-left corner while they stay at or below the
            // upper-right corner. For example, LB (0,0) and RT (2,1) give x 0, 1, 2 times y 0, 1,
            // so six points. With LB x 0.5 and RT x 2, only x 0.5 and 1.5 are made.
            _move_points_list = new List<Vector2>();
            for (float i = LB_corner.x; i <= RT_corner.x; i++)
            {
                for (float j = LB_corner.y; j <= RT_corner.y; j++)
                {
                    _move_points_list.Add(new Vector2(i, j));
                }
            }

            _attack_target_list = new List<Creature>();

            // Intervals are set before the difficulty boost. Start_HotFix runs last and overrides
            // the skillC interval.
            InitializeInterval();
            InitializeBossProperties();

            Start_HotFix();
        }

        #region Difficulty adjust
        void InitializeBossProperties()
        {
            // Nightmare raises HP and attack by 20% and truncates to int. For example, maxHp 1000
            // becomes 1200 and HP is refilled to it, and attack 33 becomes 39. The stander's
            // attack is scaled too, and that value is the damage of the skillA gates.
            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                _monster.propertiesInspector.maxHp = (int)(_monster.propertiesInspector.maxHp * 1.2f);
                _monster.propertiesInspector.CurrentHp = _monster.propertiesInspector.maxHp;
                _monster.propertiesInspector.attack = (int)(_monster.propertiesInspector.attack * 1.2f);
                _standerMonster.propertiesInspector.attack = (int)(_standerMonster.propertiesInspector.attack * 1.2f);
            }
        }

        void InitializeInterval()
        {
            // Base cooldowns in seconds. Nightmare multiplies each by 0.6, so attack0 goes from 8
            // to 4.8 and skillC from 30 to 18.
            _attack0_interval = 8f;
            _attack1_interval = 5f;
            _attack2_interval = 7f;
            _attack3_interval = 5f;
            _skill_interval = 10f;
            _skillA_interval = 8f;
            _skillB_interval = 6f;
            _skillC_interval = 30f;

            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                _attack0_interval *= 0.6f;
                _attack1_interval *= 0.6f;
                _attack2_interval *= 0.6f;
                _attack3_interval *= 0.6f;
                _skill_interval *= 0.6f;
                _skillA_interval *= 0.6f;
                _skillB_interval *= 0.6f;
                _skillC_interval *= 0.6f;
            }

            // Each first timer is a random value between 0 and its interval, so the moves do not
            // all become ready on the same frame when the fight starts.
            _attack0_timer = Random.Range(0, _attack0_interval);
            _attack1_timer = Random.Range(0, _attack1_interval);
            _attack2_timer = Random.Range(0, _attack2_interval);
            _attack3_timer = Random.Range(0, _attack3_interval);
            _skill_timer = Random.Range(0, _skill_interval);
            _skillA_timer = Random.Range(0, _skillA_interval);
            _skillB_timer = Random.Range(0, _skillB_interval);
            _skillC_timer = Random.Range(0, _skillC_interval);
        }
        #endregion

        private void Start_HotFix()
        {
            // Runs after InitializeInterval, so every later skillC cooldown uses 45 s on every
            // difficulty. The first skillC timer was still seeded from the 30 s or 18 s value.
            _skillC_interval = 45f;
        }


        private void Start_HotFix_Param(string param)
        {
        }


        private void Update()
        {
            if (!_isStartAI) { return; }
            // Frames are skipped entirely while this object's photonView is not active.
            if (!photonView.isActived)
            {
                return;
            }

            // Once the death latch is set, every later frame calls KillBats and does nothing else.
            if (_isBossDead)
            {
                KillBats();
                return;
            }

            // First frame of death: the collide detector is switched off after a 5 s delay, the
            // shadow collider is disabled and every hero is told to reset its move direction.
            if (!_monster.IsAlive)
            {
                _isBossDead = true;
                OthersOut_MoveCollideDetector omccd = GetComponentInChildren<OthersOut_MoveCollideDetector>();
                if (omccd != null)
                {
                    omccd.DisableDelay(5.0f);
                }
                if (_monster.ShadowCollider != null)
                {
                    _monster.ShadowCollider.enabled = false;
                }
                foreach (Hero hero in _ddSystem.heros)
                {
                    if (hero != null)
                    {
                        hero.moveHandler.needResetDir = true;
                    }
                }
                return;
            }
            // Stander placement runs on every client before the master check, so each client keeps
            // the stander next to Lilith from its own animation state.
            if (_monsterAnim.IsMoving())
            {
                UpdateStanderPositionToLilith();
            }
            UpdateAttackingMove(); //只有部分攻擊會做微移動，調整stander位置
            // Target choice, state changes and move triggers happen only on the master client.
            if (!PhotonNetwork.isMasterClient) { return; }
            #region AI行動
            // While delay_ai_timer is positive, the AI does nothing. On the frame it expires,
            // Lilith's move handler is flagged to reset direction.
            if (delay_ai_timer > 0)
            {
                delay_ai_timer -= Time.deltaTime;
                if (delay_ai_timer <= 0)
                {
                    _monster.moveHandler.needResetDir = true;
                }
                return;
            }
            if (_ddSystem.isHerosDie()) { return; }
            if (_state == Lilith_State.Ready)
            {
                // Ready ends when any hero comes within 12 units horizontally, or when Lilith has
                // lost HP, which also covers being hit from farther away. Battle then lasts 3 to
                // 10 s.
                foreach (Hero hero in _ddSystem.heros)
                {
                    if (Mathf.Abs(hero.transform.position.x - this.transform.position.x) < 12f)
                    {
                        _state = Lilith_State.Battle;
                        _state_timer = Random.Range(3f, 10f);
                        break;
                    }
                }
                if (_monster.propertiesInspector.CurrentHp < _monster.propertiesInspector.maxHp)
                {
                    _state = Lilith_State.Battle;
                    _state_timer = Random.Range(3f, 10f);
                }
            }
            else if (_state == Lilith_State.Rest)
            {
                // Rest keeps both bodies idle but still ticks every cooldown, so moves can fire
                // from Rest. skillC is tried first. Once a move fires, FlushAttackCD holds every
                // other timer at 1 s or more, so no second move can start on the same frame.
                _monsterAnim.idle();
                _standerMonsterAnim.idle();
                UpdateSkillC();
                UpdateAttack0();
                UpdateAttack1();
                UpdateAttack2();
                UpdateAttack3();
                UpdateSkill();
                UpdateSkillA();
                UpdateSkillB();
                // The Rest countdown pauses while the "die" state plays. After it, Battle lasts 10
                // to 15 s.
                if (_monsterAnim.isNotInState("die"))
                {
                    _state_timer -= Time.deltaTime;
                    if (_state_timer < 0)
                    {
                        _state_timer = Random.Range(10f, 15f);
                        _state = Lilith_State.Battle;
                    }
                }
            }
            else if (_state == Lilith_State.Battle)
            {
                // Movement comes before the move checks, so a move that fires this frame takes
                // over on the next one.
                UpdateBattleMove();
                UpdateSkillC();
                UpdateAttack0();
                UpdateAttack1();
                UpdateAttack2();
                UpdateAttack3();
                UpdateSkill();
                UpdateSkillA();
                UpdateSkillB();
                _state_timer -= Time.deltaTime;
                // Battle only hands over to Rest when neither body is attacking, so the switch
                // waits for the running animation to end. Rest then lasts 1 to 2 s.
                if (_state_timer < 0 && !_monsterAnim.isAttacking() && !_standerMonsterAnim.isAttacking())
                {
                    _state = Lilith_State.Rest;
                    _state_timer = Random.Range(1f, 2f);
                }
            }
            #endregion

            // Runs after the state machine, so moves picked this frame use the list from the
            // previous refresh. The early returns above also skip the refresh.
            UpdateAttackTargetList();
            Update_HotFix();
        }


        private void Update_HotFix()
        {

        }


        private void Update_HotFix_Param(string param)
        {
        }
        #endregion

        #region Anim_Evt
        void AnimEvt_MakeStanderKnockDown()
        {
            // Animation event that knocks the stander down and sets its "isDead" parameter to 1.
            _standerMonsterAnim.beKnockedDown();
            _standerMonsterAnim.SetIntParament("isDead", 1);
        }
        #endregion

        public override void StartAnim()
        {
            // The flag stops StopPainting from playing the birth a second time. The coroutine is
            // started by name so StopPainting can stop it with StopCoroutine.
            base.StartAnim();
            _isHadStartAnim = true;
            StartCoroutine("StartAnimProcess");
        }

        System.Collections.IEnumerator StartAnimProcess()
        {
            // Both bodies cross-fade into "born" together. The camera and joystick shake 0.5 s
            // after the door effect appears.
            _animator.CrossFade("born", 0.5f);
            _standerAnimator.CrossFade("born", 0.5f);
            GameObject effect = Instantiate(_bornEffect);
            effect.GetComponent<Animator>().Play("lilith_born_door");
            effect.transform.position = this.transform.position;
            effect.transform.parent = _ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            yield return new WaitForSeconds(0.5f);
            _ddSystem.camCtrl.Shake(0.5f, 0.05f);
            _ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
        }

        public override void StopPainting()
        {
            base.StopPainting();
            // Stops a StartAnimProcess that is still running. If that happens before its 0.5 s
            // wait is over, its shake never occurs.
            base.StopCoroutine("StartAnimProcess");
            // If StartAnim never ran, the same birth is played at once, with no delay before the
            // shake.
            if (!_isHadStartAnim)
            {
                _monsterAnim.born();
                _standerMonsterAnim.born();
                GameObject effect = Instantiate(_bornEffect);
                effect.GetComponent<Animator>().Play("lilith_born_door");
                effect.transform.position = this.transform.position;
                effect.transform.parent = _ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                _ddSystem.camCtrl.Shake(0.5f, 0.05f);
                _ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
            }
        }

        public override void PaintingEnd()
        {
            base.PaintingEnd();
            // The AI flag is set 0.5 s after the painting ends, so Update begins then.
            base.StartCoroutine(DelayStartAI());
        }

        System.Collections.IEnumerator DelayStartAI()
        {
            yield return new WaitForSeconds(0.5f);
            _isStartAI = true;
        }

        /// <summary>
        /// 小怪不需實作這個函式
        /// </summary>
        public override void BossDie()
        {
            // Kills Lilith and both stander components, then unregisters from the hit
            // notifications so onNotify is no longer called.
            base.BossDie();
            _monster.die();
            _standerMonsterAnim.die();
            _standerMonster.die();
            ClearSelfFromSub();
        }

        #region 通用招式
        /// <summary>
        /// Any timer under 1 is raised to 1, and longer timers are left as they are. For example,
        /// attack1 at -0.2 becomes 1 and skillA at 3.5 stays 3.5. This gives a one-second gap
        /// before the next move and keeps the Battle/Rest switch from happening during that second.
        /// </summary>
        void FlushAttackCD()
        {
            if (_attack0_timer < 1) { _attack0_timer = 1; }
            if (_attack1_timer < 1) { _attack1_timer = 1; }
            if (_attack2_timer < 1) { _attack2_timer = 1; }
            if (_attack3_timer < 1) { _attack3_timer = 1; }
            if (_skill_timer < 1) { _skill_timer = 1; }
            if (_skillA_timer < 1) { _skillA_timer = 1; }
            if (_skillB_timer < 1) { _skillB_timer = 1; }
            if (_skillC_timer < 1) { _skillC_timer = 1; }
            if (_state_timer < 1) { _state_timer = 1; }
        }
        #endregion

        #region 各招式
        /// <summary>
        /// Picks one random target per try. It fires if that target is 2 to 6 units away
        /// horizontally and under 0.4 vertically. For example, a hero 4 units ahead and 0.2 up
        /// qualifies. With the 8 s interval, the next try comes 6.4 to 9.6 s later. Otherwise the
        /// timer stays at zero or below and the check repeats next frame.
        /// </summary>
        void UpdateAttack0()
        {
            if (_attack0_timer > 0) { _attack0_timer -= Time.deltaTime; return; }
            else if (!_monsterAnim.isCanAtk() || !_standerMonsterAnim.isCanAtk()) { return; }
            int target_index = Random.Range(0, _attack_target_list.Count);
            Creature target = _attack_target_list[target_index];
            if (target == null || !target.IsAlive) { return; }
            float dis_x = Mathf.Abs(target.transform.position.x - this.transform.position.x);
            float dis_y = Mathf.Abs(target.transform.position.y - this.transform.position.y);
            if (dis_x > 2f && dis_x < 6f && dis_y < 0.4f)
            {
                FlushAttackCD();
                _attack0_timer = _attack0_interval * Random.Range(0.8f, 1.2f);
                TurnToTransform(target.transform);
                // The cooldown and target are set even if the animations do not start here.
                if (_monsterAnim.isCanAtk() && _standerMonsterAnim.isCanAtk())
                {
                    _monsterAnim.attack0();
                    _standerMonsterAnim.attack0();
                }
                _attack0_target = target.transform;
            }
        }

        /// <summary>
        /// Same pattern as attack0, with a horizontal band of 1.5 to 4.5 units.
        /// </summary>
        void UpdateAttack1()
        {
            if (_attack1_timer > 0) { _attack1_timer -= Time.deltaTime; return; }
            else if (!_monsterAnim.isCanAtk() || !_standerMonsterAnim.isCanAtk()) { return; }
            int target_index = Random.Range(0, _attack_target_list.Count);
            Creature target = _attack_target_list[target_index];
            if (target == null || !target.IsAlive) { return; }
            float dis_x = Mathf.Abs(target.transform.position.x - this.transform.position.x);
            float dis_y = Mathf.Abs(target.transform.position.y - this.transform.position.y);
            if (dis_x > 1.5f && dis_x < 4.5f && dis_y < 0.4f)
            {
                FlushAttackCD();
                _attack1_timer = _attack1_interval * Random.Range(0.8f, 1.2f);
                TurnToTransform(target.transform);
                if (_monsterAnim.isCanAtk() && _standerMonsterAnim.isCanAtk())
                {
                    _monsterAnim.attack1();
                    _standerMonsterAnim.attack1();
                }
                _attack1_target = target.transform;
            }
        }

        /// <summary>
        /// Scans every target instead of one random target. It needs 3 to 6.5 units horizontally
        /// and under 0.3 vertically. The chosen target steers the stander's lunge in
        /// UpdateAttackingMove.
        /// </summary>
        void UpdateAttack2()
        {
            if (_attack2_timer > 0) { _attack2_timer -= Time.deltaTime; return; }
            else if (!_monsterAnim.isCanAtk() || !_standerMonsterAnim.isCanAtk()) { return; }
            foreach (Creature target in _attack_target_list)
            {
                if (target == null) { return; }
                float dis_x = Mathf.Abs(target.transform.position.x - this.transform.position.x);
                float dis_y = Mathf.Abs(target.transform.position.y - this.transform.position.y);
                if (dis_x > 3f && dis_x < 6.5f && dis_y < 0.3f)
                {
                    FlushAttackCD();
                    _attack2_timer = _attack2_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(target.transform);
                    if (_monsterAnim.isCanAtk() && _standerMonsterAnim.isCanAtk())
                    {
                        _monsterAnim.attack2();
                        _standerMonsterAnim.attack2();
                    }
                    _attack2_target = target.transform;
                }
            }
        }

        /// <summary>
        /// Band of 1 to 5.5 units horizontally and under 0.4 vertically. The chosen target is where
        /// the stander jumps to during attack3.
        /// </summary>
        void UpdateAttack3()
        {
            if (_attack3_timer > 0) { _attack3_timer -= Time.deltaTime; return; }
            else if (!_monsterAnim.isCanAtk() || !_standerMonsterAnim.isCanAtk()) { return; }
            foreach (Creature target in _attack_target_list)
            {
                if (target == null) { return; }
                float dis_x = Mathf.Abs(target.transform.position.x - this.transform.position.x);
                float dis_y = Mathf.Abs(target.transform.position.y - this.transform.position.y);
                if (dis_x > 1f && dis_x < 5.5f && dis_y < 0.4f)
                {
                    FlushAttackCD();
                    _attack3_timer = _attack3_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(target.transform);
                    if (_monsterAnim.isCanAtk() && _standerMonsterAnim.isCanAtk())
                    {
                        _monsterAnim.attack3();
                        _standerMonsterAnim.attack3();
                    }
                    _attack3_target = target.transform;
                }
            }
        }

        /// <summary>
        /// Has two bands. Close range is 0.5 to 2 horizontally and under 1 vertically, and sets the
        /// near flag. Far range is 4 to 8 horizontally and under 2 vertically, and sets the far
        /// flag. For example, a hero 3 units away fits neither band, so the skill waits.
        /// </summary>
        void UpdateSkill()
        {
            if (_skill_timer > 0) { _skill_timer -= Time.deltaTime; return; }
            else if (!_monsterAnim.isCanAtk() || !_standerMonsterAnim.isCanAtk()) { return; }

            foreach (Creature target in _attack_target_list)
            {
                if (target == null) { return; }
                float dis_x = Mathf.Abs(target.transform.position.x - this.transform.position.x);
                float dis_y = Mathf.Abs(target.transform.position.y - this.transform.position.y);
                if (dis_x > 0.5f && dis_x < 2f && dis_y < 1f)
                {
                    FlushAttackCD();
                    _skill_timer = _skill_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(target.transform);
                    if (_monsterAnim.isCanAtk() && _standerMonsterAnim.isCanAtk())
                    {
                        _monsterAnim.skill();
                        _standerMonsterAnim.skill();
                    }
                    _skill_target = target.transform;
                    _skill_is_far = false;
                }
                else if (dis_x > 4 && dis_x < 8f && dis_y < 2f)
                {
                    FlushAttackCD();
                    _skill_timer = _skill_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(target.transform);
                    if (_monsterAnim.isCanAtk() && _standerMonsterAnim.isCanAtk())
                    {
                        _monsterAnim.skill();
                        _standerMonsterAnim.skill();
                    }
                    _skill_target = target.transform;
                    _skill_is_far = true;
                }
            }
        }

        //攻撃特效
        void AnimEvt_Skill_Effect()
        {
            // Only the master dashes and spawns bats. The sign of the DashFront argument follows
            // _skill_is_far.
            if (!PhotonNetwork.isMasterClient) { return; }
            if (_skill_is_far)
            {
                _monster.DashFront("10_0.43");
            }
            else
            {
                _monster.DashFront("-10_0.43");
            }

            // No bats are added once monster_layer already has 18 children on Nightmare, or 12 on
            // other modes. Every child of that layer counts.
            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                if (_ddSystem.stageCtrl.cur_stage.monster_layer.childCount >= 18) { return; }
            }
            else
            {
                if (_ddSystem.stageCtrl.cur_stage.monster_layer.childCount >= 12) { return; }
            }
            // The integer Random.Range gives 2 to 5 bats. With one player the count is halved and
            // rounded down: 2 or 3 becomes 1, and 4 or 5 becomes 2.
            int times = Random.Range(2, 6);
            if (GameSettingMgr.singleton.player_num == 1)
            {
                times = Mathf.FloorToInt(times / 2);
            }
            Skill_Effect_Delegate(times);
        }

        void Skill_Effect_Delegate(int times)
        {
            StartCoroutine(Skill_Effect_Process(times));
        }


        /// <summary>
        /// Spawns one bat every 0.2 s. PhotonNetwork.Instantiate creates it on all clients. The
        /// integer Random.Range(-1, 1) gives an offset of -1 or 0 on each axis.
        /// </summary>
        System.Collections.IEnumerator Skill_Effect_Process(int times)
        {
            for (int i = 0; i < times; i++)
            {
                Vector3 born_pos = transform.position + new Vector3(Random.Range(-1, 1), Random.Range(-1, 1), 0);

                GameObject bat = PhotonNetwork.Instantiate(_bat_Prefab.name, born_pos, Quaternion.identity, 0);

                // The bat is moved into the monster layer so the spawn cap and KillBats find it.
                // Its position is set again after the reparent.
                bat.transform.parent = _ddSystem.stageCtrl.cur_stage.monster_layer;
                bat.transform.position = born_pos;
                // Starts "born" from frame 0, and Update(0) applies that pose on the same frame.
                bat.GetComponent<Animator>().Play("born", 0, 0);
                bat.GetComponent<Animator>().Update(0);

                yield return new WaitForSeconds(0.2f);
            }

            yield return new WaitForEndOfFrame();
        }


        void KillBats()
        {
            // Update calls this on every frame after death. Each call starts a new scan.
            StartCoroutine(KillBatsProcessHolder());
        }


        /// <summary>
        /// Walks the monster layer and calls die on every child whose name contains "bat" and has a
        /// MonsterAnim. Matching is case-sensitive.
        /// </summary>
        System.Collections.IEnumerator KillBatsProcessHolder()
        {
            for (int i = 0; i < _ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++)
            {
                if (_ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i).name.Contains("bat"))
                {
                    MonsterAnim ma = _ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i).GetComponent<MonsterAnim>();
                    if (ma != null)
                    {
                        ma.die();
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }


        /// <summary>
        /// Band of 1 to 6 units horizontally and under 1 vertically.
        /// </summary>
        void UpdateSkillA()
        {
            if (_skillA_timer > 0) { _skillA_timer -= Time.deltaTime; return; }
            else if (!_monsterAnim.isCanAtk() || !_standerMonsterAnim.isCanAtk()) { return; }
            foreach (Creature target in _attack_target_list)
            {
                if (target == null) { return; }
                float dis_x = Mathf.Abs(target.transform.position.x - this.transform.position.x);
                float dis_y = Mathf.Abs(target.transform.position.y - this.transform.position.y);
                if (dis_x > 1f && dis_x < 6f && dis_y < 1f)
                {
                    FlushAttackCD();
                    _skillA_timer = _skillA_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(target.transform);
                    if (_monsterAnim.isCanAtk() && _standerMonsterAnim.isCanAtk())
                    {
                        _monsterAnim.skillA();
                        _standerMonsterAnim.skillA();
                    }
                    _skillA_target = target.transform;
                }
            }
        }

        //攻撃特效
        void AnimEvt_SkillA_Effect()
        {
            // The gate effect is made on every client. After it, only the master sends the target
            // position to all clients, itself included.
            GameObject gate_effect = Instantiate(_gateEffect);
            gate_effect.transform.parent = _ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            gate_effect.transform.position = this.transform.position + new Vector3((float)_monster.getDir() * 1.25f, 0f, 0f);

            if (!PhotonNetwork.isMasterClient) { return; }
            DDSystem.FuncRpcVector3 rpc = new DDSystem.FuncRpcVector3(Rpc_SkillA);
            _ddSystem.CallRpcByViewID(PhotonTargets.All, rpc, photonView.viewID, _skillA_target.transform.position);
        }

        /// <summary>
        /// One gate is placed on the target with a small random jitter. Nine more are spread over
        /// Lilith's x plus an integer from -6 to 5, with a random height inside the arena. Each
        /// client draws these random values on its own. Every gate deals the stander's attack, with
        /// hard_value 25 and width 0.8.
        /// </summary>
        void Rpc_SkillA(Vector3 pos)
        {
            GameObject gate_atk_effect = Instantiate(_gateAttackEffect);
            gate_atk_effect.transform.parent = _ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            gate_atk_effect.transform.position = pos + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.2f, 0.2f), 0f);
            Animator fatalPosition_animator = gate_atk_effect.GetComponent<Animator>();
            fatalPosition_animator.Play("Skill_soulGate");
            DamageInfo extraDamage = gate_atk_effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            extraDamage.damage = _standerMonster.propertiesInspector.attack;
            extraDamage.hard_value = 25;
            extraDamage.damage_width = 0.8f;

            //以下是額外生成點
            for (int i = 0; i < 9; i++)
            {
                GameObject gate_atk_effect_ = Instantiate(_gateAttackEffect);
                gate_atk_effect_.transform.parent = _ddSystem.stageCtrl.cur_stage.temp_objs_layer;

                float wX, wZ;
                wX = this.transform.position.x + Random.Range(-6, 6);
                wZ = Random.Range(LB_corner.y, RT_corner.y);
                gate_atk_effect_.transform.position = new Vector3(wX, wZ, 0f);

                Animator fatalPosition_animator_ = gate_atk_effect_.GetComponent<Animator>();
                fatalPosition_animator_.Play("Skill_soulGate");

                // A gate that lands within 0.5 of Lilith's x is pushed 2 units right. For example,
                // with Lilith at x 10 and an offset of 0, the gate at 10 moves to 12.
                if (gate_atk_effect_.transform.position.x > this.transform.position.x - 0.5f &&
                    gate_atk_effect_.transform.position.x < this.transform.position.x + 0.5f)
                {
                    gate_atk_effect_.transform.position += new Vector3(2f, 0, 0);
                }

                DamageInfo extraDamage_ = gate_atk_effect_.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                extraDamage_.damage = _standerMonster.propertiesInspector.attack;
                extraDamage_.hard_value = 25;
                extraDamage_.damage_width = 0.8f;
            }
        }

        /// <summary>
        /// Band of 4 to 10 units horizontally and under 2 vertically.
        /// </summary>
        void UpdateSkillB()
        {
            if (_skillB_timer > 0) { _skillB_timer -= Time.deltaTime; return; }
            else if (!_monsterAnim.isCanAtk() || !_standerMonsterAnim.isCanAtk()) { return; }
            foreach (Creature target in _attack_target_list)
            {
                if (target == null) { return; }
                float dis_x = Mathf.Abs(target.transform.position.x - this.transform.position.x);
                float dis_y = Mathf.Abs(target.transform.position.y - this.transform.position.y);
                if (dis_x > 4f && dis_x < 10f && dis_y < 2f)
                {
                    FlushAttackCD();
                    _skillB_timer = _skillB_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(target.transform);
                    if (_monsterAnim.isCanAtk() && _standerMonsterAnim.isCanAtk())
                    {
                        _monsterAnim.skillB();
                        _standerMonsterAnim.skillB();
                    }
                    _skillB_target = target.transform;
                }
            }
        }

        //攻撃特效
        void AnimEvt_SkillB_Effect()
        {
            // Placed one unit in front of Lilith. UpdateAttackingMove then activates it and raises
            // it 0.1 units per frame between 0.28 and 0.75 s into skillB.
            _skillB_effect = Instantiate(_fireBallBig);
            _skillB_effect.transform.parent = _ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            _skillB_effect.transform.position = this.transform.position + new Vector3((float)_monster.getDir(), 0f, 0f);
        }

        //攻撃特效
        void AnimEvt_SkillB_Effect_Stander()
        {
            // The big fireball is hidden on this client. Only the master then sends the target
            // position to all clients.
            if (_skillB_effect != null)
            {
                _skillB_effect.SetActive(false);
            }
            if (!PhotonNetwork.isMasterClient) { return; }
            DDSystem.FuncRpcVector3 rpc = new DDSystem.FuncRpcVector3(RpcSkillBEffect);
            _ddSystem.CallRpcByViewID(PhotonTargets.All, rpc, photonView.viewID, _skillB_target.transform.position);
        }

        void RpcSkillBEffect(Vector3 pos)
        {
            StartCoroutine(AnimEvt_SkillB_Effect_Stander_Process(pos));
        }

        /// <summary>
        /// Launches three fireballs 0.1 s apart. Each time it sets the start height and target on
        /// the extra damage object before spawning one. Heights are 1.8, 1.5 and 1.2. Targets are
        /// offset by (-60·dir, 27), by 0, and by (60·dir, -27). For example, with dir 1 and a
        /// target of (5,0), the targets are (-55,27), (5,0) and (65,-27). The big fireball is
        /// destroyed at the end.
        /// </summary>
        IEnumerator AnimEvt_SkillB_Effect_Stander_Process(Vector3 pos)
        {
            _standerExtraDmgObj.extra_damageObject.GetComponent<Anim_FireBallOfLilith>().start_height = 1.8f;
            _standerExtraDmgObj.extra_damageObject.GetComponent<Anim_FireBallOfLilith>().target_pos = pos + new Vector3((-60) * _monster.getDir(), 27, 0);
            _standerExtraDmgObj.bornExtraDamageObj(Creature.CreatureType.Enemy);
            yield return new WaitForSeconds(0.1f);
            _standerExtraDmgObj.extra_damageObject.GetComponent<Anim_FireBallOfLilith>().start_height = 1.5f;
            _standerExtraDmgObj.extra_damageObject.GetComponent<Anim_FireBallOfLilith>().target_pos = pos;
            _standerExtraDmgObj.bornExtraDamageObj(Creature.CreatureType.Enemy);
            yield return new WaitForSeconds(0.1f);
            _standerExtraDmgObj.extra_damageObject.GetComponent<Anim_FireBallOfLilith>().start_height = 1.2f;
            _standerExtraDmgObj.extra_damageObject.GetComponent<Anim_FireBallOfLilith>().target_pos = pos + new Vector3(60 * _monster.getDir(), -27, 0);
            _standerExtraDmgObj.bornExtraDamageObj(Creature.CreatureType.Enemy);
            yield return new WaitForEndOfFrame();
            if (_skillB_effect != null)
            {
                Destroy(_skillB_effect);
            }

        }

        /// <summary>
        /// Blocked once HP is below half of max, using integer division. For example, with maxHp
        /// 1000 it stops below 500. It needs 1 to 4 units horizontally and under 0.3 vertically,
        /// and it also uses the 45 s interval set in Start_HotFix.
        /// </summary>
        void UpdateSkillC()
        {
            if (_skillC_timer > 0) { _skillC_timer -= Time.deltaTime; return; }
            else if (!_monsterAnim.isCanAtk() || !_standerMonsterAnim.isCanAtk()) { return; }
            if (_monster.propertiesInspector.CurrentHp < _monster.propertiesInspector.maxHp / 2)
            {
                return;
            }
            foreach (Creature target in _attack_target_list)
            {
                if (target == null) { return; }
                float dis_x = Mathf.Abs(target.transform.position.x - this.transform.position.x);
                float dis_y = Mathf.Abs(target.transform.position.y - this.transform.position.y);
                if (dis_x > 1f && dis_x < 4f && dis_y < 0.3f)
                {
                    FlushAttackCD();
                    _skillC_timer = _skillC_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(target.transform);
                    if (_monsterAnim.isCanAtk() && _standerMonsterAnim.isCanAtk())
                    {
                        _monsterAnim.skillC();
                        _standerMonsterAnim.skillC();
                    }
                    _skillC_target = target.transform;
                }
            }
        }
        #endregion

        #region 通用函式
        /// <summary>
        /// A negative product of facing and x difference means the target is behind. For example,
        /// facing 1 with the target 3 units left gives -3, so she flips to -1. A difference of 0
        /// leaves her facing as it is. Only Lilith turns here.
        /// </summary>
        void TurnToTransform(Transform target)
        {
            if (_monster.getDir() * (target.position.x - this.transform.position.x) < 0)
            {
                _monster.changeDir(_monster.getDir() * -1);
            }
        }
        #endregion

        #region 攻擊目需相關
        /// <summary>
        /// Once per second the list is cleared and refilled with every living Creature under the
        /// hero layer. Dead heroes drop out at the next refresh.
        /// </summary>
        void UpdateAttackTargetList()
        {
            if (_reset_target_list_timer > 0) { _reset_target_list_timer -= Time.deltaTime; return; }
            _reset_target_list_timer = 1;
            _attack_target_list.Clear();

            for (int i = 0; i < _ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
            {
                Creature creature = _ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i).GetComponent<Creature>();
                if (creature != null && creature.IsAlive)
                {
                    _attack_target_list.Add(creature);
                }
            }
        }
        #endregion

        #region Stander際
        /// <summary>
        /// normalizedTime × length gives the seconds played in the current state. Each branch picks
        /// the windows in which the stander snaps back behind Lilith. Outside those windows the
        /// stander stays where the last placement left it.
        /// </summary>
        void UpdateAttackingMove()
        {
            //攻擊過程移動
            if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack0"))
            {
                float x = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                if (x <= 0.583f || x >= 0.933f)
                {
                    UpdateStanderPositionToLilith();
                }
            }
            else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack2"))
            {
                // Inside its window the stander lunges at 6 units toward a point 0.3 short of the
                // target on Lilith's facing side. The direction is measured from Lilith's
                // position, and it is zeroed within 0.1 of the aim. The stander snaps back from
                // 1.33 s.
                float x = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                if (x > 0.033f && x < 0.9f)
                {
                    if (_attack2_target != null)
                    {
                        Vector3 aim_pos = _attack2_target.position;
                        aim_pos.x -= _monster.getDir() * 0.3f;
                        _atk_move_dir = (aim_pos - this.transform.position).normalized;
                        if (((Vector2)(aim_pos - this.transform.position)).magnitude < 0.1f)
                        {
                            _atk_move_dir = Vector2.zero;
                        }
                        Vector2 tne_atk_move_dir = _atk_move_dir * 1.2f * _atk_move_speed;
                        _standerMonster.moveHandler.offset_x = tne_atk_move_dir.x;
                        _standerMonster.moveHandler.offset_y = tne_atk_move_dir.y;
                    }
                }
                else if (x >= 1.33f)
                {
                    UpdateStanderPositionToLilith();
                }
            }
            else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack3"))
            {
                // Inside each of the three short windows, the target's position is sent by RPC on
                // every frame, which makes the stander jump beside the target. It rejoins Lilith
                // from 3.73 s.
                float x = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                if (x >= 3.7300f)
                {
                    UpdateStanderPositionToLilith();
                }
                if (x >= 0.2670f && x <= 0.3000f)
                {
                    if (_attack3_target != null)
                    {
                        DDSystem.FuncRpcVector3 rpc = new DDSystem.FuncRpcVector3(SendPositionData);
                        _ddSystem.CallRpcByViewID(PhotonTargets.All, rpc, photonView.viewID, _attack3_target.transform.position);
                    }
                }
                else if (x >= 0.8800f && x <= 0.9500f)
                {
                    if (_attack3_target != null)
                    {
                        DDSystem.FuncRpcVector3 rpc = new DDSystem.FuncRpcVector3(SendPositionData);
                        _ddSystem.CallRpcByViewID(PhotonTargets.All, rpc, photonView.viewID, _attack3_target.transform.position);
                    }
                }
                else if (x > 1.7330f && x < 1.8330f)
                {
                    if (_attack3_target != null)
                    {
                        DDSystem.FuncRpcVector3 rpc = new DDSystem.FuncRpcVector3(SendPositionData);
                        _ddSystem.CallRpcByViewID(PhotonTargets.All, rpc, photonView.viewID, _attack3_target.transform.position);
                    }
                }
            }
            else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skill"))
            {
                float x = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                if (x >= 0.6000f)
                {
                    UpdateStanderPositionToLilith();
                }
            }
            else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skillA"))
            {
                // Between 0.4 and 1.45 s the stander is kept behind Lilith and 0.75 units higher.
                // After that it returns to the normal offset.
                float x = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                if (x > 0.4f && x < 1.45f)
                {
                    _standerMonster.changeDir(_monster.getDir());
                    _standerPrefab.transform.position = this.transform.position + new Vector3(_offset_x_to_lilith * -_monster.getDir(), 0.75f, 0f);
                }
                if (x >= 1.45f)
                {
                    UpdateStanderPositionToLilith();
                }
            }
            else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skillB"))
            {
                // Only runs while the big fireball exists. The stander follows Lilith for the
                // whole state.
                if (_skillB_effect != null)
                {
                    float x = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                    if (x > 0.28f && x < 0.75f)
                    {
                        if (!_skillB_effect.activeSelf)
                        {
                            _skillB_effect.SetActive(true);
                        }
                        _skillB_effect.transform.position += new Vector3(0f, 0.1f, 0f);
                    }
                    UpdateStanderPositionToLilith();
                }
            }
            else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skillC"))
            {
                // Here Lilith herself lunges at 10 units toward a point 0.1 past the target in her
                // facing direction. The stander follows from 0.533 s onward.
                float x = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                if (x > 0.533f && x < 0.883f)
                {
                    if (_skillC_target != null)
                    {
                        Vector3 aim_pos = _skillC_target.position;
                        aim_pos.x += _monster.getDir() * 0.1f;
                        _atk_move_dir = (aim_pos - this.transform.position).normalized;
                        if (((Vector2)(aim_pos - this.transform.position)).magnitude < 0.1f)
                        {
                            _atk_move_dir = Vector2.zero;
                        }
                        Vector2 tne_atk_move_dir = _atk_move_dir * 2f * _atk_move_speed;
                        _monster.moveHandler.offset_x = tne_atk_move_dir.x;
                        _monster.moveHandler.offset_y = tne_atk_move_dir.y;
                    }
                }
                if (x >= 0.533f)
                {
                    UpdateStanderPositionToLilith();
                }
            }
            else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.beKnockedDown"))
            {
                float x = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                if (x >= 0.2000f)
                {
                    UpdateStanderPositionToLilith();
                }
            }
            else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.discover"))
            {
                float x = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                if (x >= 0.0500f)
                {
                    UpdateStanderPositionToLilith();
                }
            }
        }

        /// <summary>
        /// Both bodies turn toward pos, using the stander's side to decide. The stander is then put
        /// 2 units before pos and 0.2 higher. For example, with the stander at x 1 and pos (4,0),
        /// both face 1 and the stander lands at (2, 0.2).
        /// </summary>
        void SendPositionData(Vector3 pos)
        {
            if (_standerMonster.transform.position.x < pos.x)
            {
                _monster.changeDir(1);
                _standerMonster.changeDir(1);
            }
            else
            {
                _monster.changeDir(-1);
                _standerMonster.changeDir(-1);
            }
            _standerPrefab.transform.position = pos - new Vector3(_standerMonster.getDir() * 2 , -0.2f, 0);
        }

        void UpdateStanderAttackingMove()
        {
            // The snap is skipped while either body is attacking, so the attack branches in
            // UpdateAttackingMove keep control of the stander.
            if (!_monsterAnim.isAttacking() && !_standerMonsterAnim.isAttacking())
            {
                UpdateStanderPositionToLilith();
            }
        }

        void UpdateStanderPositionToLilith()
        {
            // The stander faces the same way as Lilith and sits _offset_x_to_lilith behind her.
            // For example, Lilith at (5,0) facing 1 puts the stander at (4,0).
            _standerMonster.changeDir(_monster.getDir());
            _standerPrefab.transform.position = this.transform.position + new Vector3(_offset_x_to_lilith * -_monster.getDir(), 0f, 0f);
        }
        #endregion

        #region idle and move相關
        void UpdateBattleMove()
        {
            // Every 1 to 2 s, or whenever there is no target, the target is checked. A dead one is
            // dropped. With no target, the nearest transform on the hero layer is used. Otherwise
            // the pick from MyAI.getRandomTransformDiscovered with range 6 replaces it, if that is
            // not null.
            reset_move_target_timer -= Time.deltaTime;
            if (reset_move_target_timer < 0 || move_target == null)
            {
                if (reset_move_target_timer < 0 && move_target != null)
                {
                    Creature target_creature = move_target.GetComponent<Creature>();
                    if (target_creature != null && !target_creature.IsAlive)
                    {
                        move_target = null;
                    }
                }
                reset_move_target_timer = Random.Range(1f, 2f);
                if (move_target == null)
                {
                    move_target = MyAI.getNearestTransform(_ddSystem.stageCtrl.cur_stage.hero_layer, this.transform);
                }
                else
                {
                    Transform tempT = MyAI.getRandomTransformDiscovered(_ddSystem.stageCtrl.cur_stage.hero_layer, this.transform, 6f);
                    if (tempT != null)
                    {
                        move_target = tempT;
                    }
                }
            }
            if (move_target == null) { return; }
            // A waypoint is picked between 4 and 8 units from the target, at least 4 units from
            // Lilith.
            if (isNeedResetMoveP)
            {
                isNeedResetMoveP = false;
                isMoveToP = true;
                move_2_p = getSuitMoveP(move_target, 8f, 4f);
            }
            // No movement while either body is attacking, knocked down or being hit. The waypoint
            // and retreat state stay as they are.
            if (_monsterAnim.isAttacking())
            {
                return;
            }
            if (_monsterAnim.isBeKnockedDown())
            {
                return;
            }
            if (_monsterAnim.isBeAttacked())
            {
                return;
            }
            if (_standerMonsterAnim.isAttacking())
            {
                return;
            }
            if (_standerMonsterAnim.isBeKnockedDown())
            {
                return;
            }
            if (_standerMonsterAnim.isBeAttacked())
            {
                return;
            }
            // Movement is applied only when both move calls return true. The && means the
            // stander's move is not called if Lilith's returns false.
            bool unable_act = _monsterAnim.move() && _standerMonsterAnim.move();
            if (unable_act)
            {
                if (isMoveToP)
                {
                    // The y part is multiplied by 4 before normalising, so vertical travel weighs
                    // more. Speed is 1.2 × MoveSpeed. For example, an aim of (4,1) becomes (4,4),
                    // then (0.707,0.707) before scaling.
                    Vector2 move_aim = move_2_p - (Vector2)this.transform.position;
                    move_aim.y *= 4f;
                    move_aim = move_aim.normalized * _monster.MoveSpeed * 1.2f;
                    _monster.moveHandler.offset_x = move_aim.x;
                    _monster.moveHandler.offset_y = move_aim.y;

                    UpdateStanderAttackingMove();

                    //轉向相關
                    if ((move_target.position.x - this.transform.position.x) * _monster.getDir() < 0)
                    {
                        // Lilith turns to face move_target while she walks to the waypoint.
                        _monster.changeDir(_monster.getDir() * -1);
                        _standerMonster.changeDir(_monster.getDir() * -1);
                    }

                    //到達判斷
                    float t_a_y = MyMath.DistanceYHalf(move_2_p, this.transform.position);
                    // Arrival is judged only by MyMath.DistanceYHalf being under 0.2. After that
                    // she walks at the hero.
                    if (t_a_y < 0.2f)
                    {
                        isMoveToP = false;
                    }
                }
                else
                {
                    float dis_y = MyMath.DistanceYHalf(move_target.position, this.transform.position);
                    float dis_x = Mathf.Abs(move_target.position.x - this.transform.position.x);
                    float dis_yy = Mathf.Abs(move_target.position.y - this.transform.position.y);

                    if (isMoveAway)
                    {
                        // Retreat flips the x direction away from the target and multiplies y by
                        // 3, at 1.3 × MoveSpeed. It lasts 0.5 to 2 s, then hands over to Rest for
                        // 0.5 to 1.5 s.
                        Vector2 move_aim = move_target.position - this.transform.position;
                        move_aim.x *= -1;
                        move_aim.y *= 3f;
                        move_aim = move_aim.normalized * _monster.MoveSpeed * 1.3f;
                        _monster.moveHandler.offset_x = move_aim.x;
                        _monster.moveHandler.offset_y = move_aim.y;

                        UpdateStanderAttackingMove();

                        // 轉向相關
                        if ((move_target.position.x - this.transform.position.x) * _monster.getDir() < 0)
                        {
                            _monster.changeDir(_monster.getDir() * -1);
                            _standerMonster.changeDir(_monster.getDir() * -1);
                        }

                        moveAway_timer -= Time.deltaTime;
                        if (moveAway_timer < 0)
                        {
                            isMoveAway = false;
                            if (_state == Lilith_State.Battle)
                            {
                                _state_timer = Random.Range(0.5f, 1.5f);
                            }
                            _state = Lilith_State.Rest;
                        }
                    }
                    else
                    {
                        // The direct approach multiplies y by 4 and moves at plain MoveSpeed.
                        Vector2 move_aim = move_target.position - this.transform.position;
                        move_aim.y *= 4f;  // 鼓勵往y軸移動
                        move_aim = move_aim.normalized * _monster.MoveSpeed;
                        _monster.moveHandler.offset_x = move_aim.x;
                        _monster.moveHandler.offset_y = move_aim.y;

                        UpdateStanderAttackingMove();

                        //轉向相關
                        if ((move_target.position.x - this.transform.position.x) * _monster.getDir() < 0)
                        {
                            _monster.changeDir(_monster.getDir() * -1);
                            _standerMonster.changeDir(_monster.getDir() * -1);
                        }

                        // Once close enough, or more offset vertically than horizontally, the
                        // integer roll 0 to 9 picks a new waypoint 4 times in 10 and a retreat 6
                        // times in 10.
                        if (dis_y < 4f || dis_x < dis_yy)
                        {
                            if (Random.Range(0, 10) < 4)
                            {
                                isNeedResetMoveP = true;
                            }
                            else
                            {
                                isMoveAway = true;
                                moveAway_timer = Random.Range(0.5f, 2.0f);
                            }
                        }
                    }
                }
            }
        }

        Vector2 getSuitMoveP(Transform target, float away_2_target_max, float away_2_self_min)
        {
            // Tries up to 10 random grid points. A point is accepted when its distance to the
            // target is between 3 and away_2_target_max, its distance to Lilith is over
            // away_2_self_min, and the target is offset more horizontally than vertically. If none
            // of the 10 fits, the arena centre is returned.
            Vector2 ret = new Vector2((LB_corner.x + RT_corner.x) / 2, (LB_corner.y + RT_corner.y) / 2);
            for (int i = 0; i < 10; i++)
            {
                int rand = Random.Range(0, _move_points_list.Count);
                Vector2 t_V2 = _move_points_list[rand];
                float dis_2_target = MyMath.DistanceYHalf(target.position, t_V2);
                float dis_2_self = MyMath.DistanceYHalf(this.transform.position, t_V2);
                float dis_x = Mathf.Abs(target.position.x - t_V2.x);
                float dis_y = Mathf.Abs(target.position.y - t_V2.y);
                if (dis_2_target < away_2_target_max
                    && dis_2_target > 3.0f
                    && dis_2_self > away_2_self_min
                    && dis_x > dis_y)
                {
                    return t_V2;
                }
            }
            Debug.Log("boss to center");
            return ret;
        }
        #endregion 

        #region Observer functions
        public void onNotify(ObEvent obEvent)
        {
            // Any CharacterBeAttacked event counts. The event's contents are not checked.
            switch (obEvent.type)
            {
                case ObEventType.CharacterBeAttacked:
                    // While Lilith is in skillC, Lilith heals by 20% of max HP, truncated to int.
                    // For example, maxHp 1000 gives +200. Both bodies then restart "discover",
                    // which ends skillC. Update(0) applies the new pose on the same frame.
                    if (Animator.StringToHash("Base Layer.skillC") == _monsterAnim.cur_stateInfo.fullPathHash)
                    {
                        _monster.propertiesInspector.CurrentHp = _monster.propertiesInspector.CurrentHp + (int)(_monster.propertiesInspector.maxHp * 0.2f);
                        _monsterAnim.animator.Play("discover", 0, 0);
                        _monsterAnim.animator.Update(0);
                        _standerMonsterAnim.animator.Play("discover", 0, 0);
                        _standerMonsterAnim.animator.Update(0);
                    }
                    break;
            }
        }

        public void ClearSelfFromSub()
        {
            // Called from BossDie, so no hit notifications reach this object after death.
            CharacterBeAttackedSub.GetInstance().removeObserver(this);
        }
        #endregion
    }
}
