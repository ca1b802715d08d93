/*
 * Drives a two-phase boss that fights alongside two partner bosses found under the same parent
 * object. Update runs a timed state machine (Ready, Battle, Rest, Weak) on the master client only.
 * Each state calls attack routines, each gated by its own cooldown timer and range box, and
 * FlushAttackCD adds a shared one-second lockout between attacks. Battle and Weak movement follows
 * a hero, walks to a random grid point inside the LB_corner–RT_corner rectangle, then approaches
 * or backs off. When the Athena partner dies, an RPC swaps the animator controller, speed, damage
 * factor and action data on every client.
 */
using OPS.Obfuscator.Attribute;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Solvenex
{
    public class AI_Boss_GBA_Adventurer : BossAI
    {
        DDSystem _ddSystem;
        Monster _monster;
        MonsterAnim _monsterAnim;
        BodyCollideDetector _bodyCollideDetector;
        Extra_DamageObject _extraDamageObject;
        DamageInfo _damageInfo;
        Animator _animator;
        
        /// <summary>
        /// Start overwrites both references with the first matching component found under this
        /// object's parent.
        /// </summary>
        [SerializeField]AI_Boss_GBA_Athena m_athena;
        [SerializeField]AI_Boss_GBA_BloodWolf m_bloodwolf;

        protected enum GBA_Adventurer_State
        {
            None=-1,
            Ready=0,
            Rest=1,
            Battle=2,
            Weak=3,
        }

        bool _isStartAI;
        bool _isBossDead;

        /// <summary>
        /// Lower-left and upper-right corners of the area the boss picks movement points from.
        /// Start fills _move_points_list with every whole-unit step between them, so corners (0,0)
        /// and (3,2) give 4 × 3 = 12 points.
        /// </summary>
        public Vector2 LB_corner;
        List<Vector2> _move_points_list;
        public Vector2 RT_corner;

        /// <summary>
        /// Heroes that were alive at the last once-per-second refresh by UpdateAttackTargetList.
        /// Every attack routine chooses its target from this list.
        /// </summary>
        List<Creature> _attack_target_list;

        /// <summary>
        /// Seconds left in the current state. Battle and Weak count down to Rest, and Rest counts
        /// down to Battle or Weak. FlushAttackCD raises this to at least 1 whenever an attack
        /// starts.
        /// </summary>
        GBA_Adventurer_State _state;
        float _state_timer;

        RuntimeAnimatorController ac;
        AnimationClip[] tAnimationClips;
        bool _isHadStartAnim = false;

        float _attack0_timer;
        float _attack0_interval;
        Transform _attack0_target;

        float _attack1_timer;
        float _attack1_interval;
        Transform _attack1_target;

        float _attack2_timer;
        float _attack2_interval;
        Transform _attack2_target;

        float _attack3_timer;
        float _attack3_interval;
        Transform _attack3_target;

        /// <summary>
        /// Set once the Athena partner has died. It makes Rest lead into Weak instead of Battle,
        /// and it turns off the attack1 lunge in UpdateAttackingMove.
        /// </summary>
        bool _isPhase2 = false;

        float _weak_attack0_timer;
        float _weak_attack0_interval;
        Transform _weak_attack0_target;

        float _weak_attack1_timer;
        float _weak_attack1_interval;
        Transform _weak_attack1_target;

        float _weak_attack2_timer;
        float _weak_attack2_interval;
        Transform _weak_attack2_target;

        float _weak_attack3_timer;
        float _weak_attack3_interval;
        Transform _weak_attack3_target;

        /// <summary>
        /// Starts at zero so the first UpdateAttackTargetList call builds the list at once.
        /// </summary>
        float _reset_target_list_timer = 0;

        /// <summary>
        /// Speed of the lunge during attack1. _atk1_move_dir holds the direction, which stops being
        /// re-aimed partway through the clip.
        /// </summary>
        float _atk1_move_speed = 10;
        Vector2 _atk1_move_dir;

        bool _magic_loopOnce;

        bool _sync_dash_info_flag = false;

        [SerializeField]AnimationClip m_dieAnimation;
        [SerializeField]AnimationClip m_dieLoopAnimation;

        [SerializeField]GameObject m_change_object;

        /// <summary>
        /// Both values are applied only by ChangeToPhase2_Process.
        /// </summary>
        [SerializeField]float moveSpeedPhase2;
        [SerializeField]List<MonsterData.ActionData> actionsPhase2;

        /// <summary>
        /// Local position and scale that SetDizzy gives the dizzy effect under the "noumenon"
        /// child.
        /// </summary>
        Vector3 dizzy_offset = new Vector3(-0.523f, -0.46f, 0);
        Vector3 dizzy_scale = new Vector3(0.72f, 0.72f, 0.72f);
        [SerializeField]GameObject dizzy_prefab;

        protected override void Start()
        {
            base.Start();
            _ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            _monster = GetComponent<Monster>();
            _monsterAnim = GetComponent<MonsterAnim>();
            // The "noumenon" and "noumenon/damageObject" children must exist, or Find returns null
            // and the GetComponent call throws.
            _bodyCollideDetector = transform.Find("noumenon").GetComponent<BodyCollideDetector>();
            _extraDamageObject = GetComponent<Extra_DamageObject>();
            _damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            _monsterAnim.unactivated();

            _animator = GetComponent<Animator>();
            ac = _animator.runtimeAnimatorController;
            tAnimationClips = ac.animationClips;
            
            // Phase one halves damage_factor, and ChangeToPhase2_Process divides by 0.5 again. A
            // factor of 1.0 becomes 0.5 here and returns to 1.0 in phase two.
            _monster.damage_factor *= 0.5f;

            _move_points_list = new List<Vector2>();
            // The grid needs at least one point, because getSuitMoveP indexes the list without
            // checking it. LB_corner must therefore not exceed RT_corner on either axis.
            for (float x = LB_corner.x; x <= RT_corner.x; x += 1)
            {
                for (float y = LB_corner.y; y <= RT_corner.y; y += 1)
                {
                    _move_points_list.Add(new Vector2(x,y));
                }
            }

            _attack_target_list = new List<Creature>();

            _attack0_interval = 4;
            _attack1_interval = 7;
            _attack2_interval = 3;
            _attack3_interval = 4;

            _weak_attack0_interval = 6;
            _weak_attack1_interval = 4;
            _weak_attack2_interval = 6;

            // Random starting timers stagger the first attacks. For example, attack1 can first
            // become ready anywhere from 0 to 7 s after its routine starts being called.
            _attack0_timer = Random.Range(0, _attack0_interval);
            _attack1_timer = Random.Range(0, _attack1_interval);
            _attack2_timer = Random.Range(0, _attack2_interval);
            _attack3_timer = Random.Range(0, _attack3_interval);

            _weak_attack0_timer = Random.Range(0, _weak_attack0_interval);
            _weak_attack1_timer = Random.Range(0, _weak_attack1_interval);
            _weak_attack2_timer = Random.Range(0, _weak_attack2_interval);

            // Update reads m_athena every frame until phase two, so the Athena partner must be
            // found here.
            m_athena = transform.parent.GetComponentInChildren<AI_Boss_GBA_Athena>();
            m_bloodwolf = transform.parent.GetComponentInChildren<AI_Boss_GBA_BloodWolf>();
            Start_HotFix();
        }

        void Start_HotFix()
        {

        }

        void Update()
        {
            // The AI stays inert until DelayStartAI sets _isStartAI, and it stops while the view
            // is inactive.
            if (!_isStartAI)
            {
                return;
            }
            if (!photonView.isActived)
            {
                return;
            }
            if (_isBossDead)
            {
                return;
            }
            // Death cleanup runs on every client, before the master-client check. _isBossDead
            // makes it run only once: it schedules the collide detector's disable, turns off the
            // shadow collider and tells each hero's movement to reset direction.
            if (!_monster.IsAlive)
            {
                _isBossDead = true;

                OthersOut_MoveCollideDetector callOut = GetComponentInChildren<OthersOut_MoveCollideDetector>();
                if (callOut != null)
                {
                    callOut.DisableDelay(5);
                }
                if (_monster.ShadowCollider != null)
                {
                    _monster.ShadowCollider.enabled = false;
                }

                foreach (var item in _ddSystem.heros)
                {
                    if (item != null)
                    {
                        item.moveHandler.needResetDir = true;
                    }
                }
                return;
            }

            // Only the master client runs the decisions below. The phase switch reaches the other
            // clients through the RPC sent in UpdateWeak.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            
            // While delay_ai_timer counts down, the AI pauses. On the frame it reaches zero, the
            // boss's movement handler is told to reset direction.
            if (delay_ai_timer > 0)
            {
                delay_ai_timer -= Time.deltaTime;
                if (delay_ai_timer <= 0)
                {
                    _monster.moveHandler.needResetDir = true;
                }
                return;
            }

            if (_ddSystem.isHerosDie())
            {
                return;
            }
            // The first frame after Athena dies forces Rest and requests the phase switch.
            // UpdateWeak sets _isPhase2 at once, so this branch does not repeat on the master.
            if (!_isPhase2 && !m_athena.GetComponent<Monster>().IsAlive)
            {
                _state = GBA_Adventurer_State.Rest;
                UpdateWeak();
            }
            switch (_state)
            {
                // Ready waits until any hero is within 30 units horizontally or the boss has lost
                // any HP. The break leaves only the foreach, not the switch.
                case GBA_Adventurer_State.Ready:
                    foreach (var item in _ddSystem.heros)
                    {
                        if (Mathf.Abs(item.transform.position.x-transform.position.x)<30)
                        {
                            _state = GBA_Adventurer_State.Battle;
                            _state_timer = Random.Range(3f, 10f);
                            break;
                        }
                    }
                    if (_monster.propertiesInspector.CurrentHp < _monster.propertiesInspector.maxHp)
                    {
                        _state = GBA_Adventurer_State.Battle;
                        _state_timer = Random.Range(3f, 10f);
                    }
                    Update_Ready_HotFix();
                    break;
                // Rest plays idle but still fires any attack whose cooldown and range allow. The
                // state timer pauses while the die animation plays. When it expires, the next
                // state lasts 3–10 s.
                case GBA_Adventurer_State.Rest:
                    _monsterAnim.idle();
                    UpdateAttack0();
                    UpdateAttack1();
                    UpdateAttack2();
                    UpdateAttack3();
                    Update_Rest_HotFix();
                    if (_monsterAnim.isNotInState("die"))
                    {
                        _state_timer -= Time.deltaTime;
                        if (_state_timer < 0)
                        {
                            _state_timer = Random.Range(3f, 10f);
                            if (_isPhase2)
                            {
                                _state = GBA_Adventurer_State.Weak;
                            }
                            else
                            {
                                _state = GBA_Adventurer_State.Battle;
                            }
                        }
                    }
                    break;
                // After the Battle timer runs out, a short Rest of 0.5–2 s follows.
                case GBA_Adventurer_State.Battle:
                    UpdateBattleMove();
                    UpdateAttack0();
                    UpdateAttack1();
                    UpdateAttack2();
                    UpdateAttack3();
                    Update_Battle_HotFix();
                    _state_timer -= Time.deltaTime;
                    if (_state_timer < 0)
                    {
                        _state = GBA_Adventurer_State.Rest;
                        _state_timer = Random.Range(0.5f, 2);
                    }
                    break;
                // Weak is the phase-two fighting state. It uses the weak attack timers and ranges
                // instead of the phase-one ones.
                case GBA_Adventurer_State.Weak:
                    UpdateBattleMove();
                    UpdateWeakAttack0();
                    UpdateWeakAttack1();
                    UpdateWeakAttack2();
                    Update_Weak_HotFix();
                    _state_timer -= Time.deltaTime;
                    if (_state_timer < 0)
                    {
                        _state = GBA_Adventurer_State.Rest;
                        _state_timer = Random.Range(0.5f, 2);
                    }
                    break;
                default:
                    break;
            }
            // These run every frame after the switch, whatever the state.
            UpdateAttackTargetList();
            UpdateAttackingMove();
            
            Update_GBA_Link();
            Update_GBA_Link_With_Athena();
            Update_GBA_Link_With_BloodWolf();
            Update_HotFix();
            Update_HotFix_0();
            Update_HotFix_1();
            Update_HotFix_2();
            Update_HotFix_3();
            Update_HotFix_4();
        }

        void Update_HotFix()
        {

        }
        void Update_Ready_HotFix()
        {

        }
        void Update_Rest_HotFix()
        {

        }
        void Update_Battle_HotFix()
        {

        }
        void Update_Weak_HotFix()
        {

        }
        void Update_HotFix_0()
        {

        }
        void Update_HotFix_1()
        {

        }
        void Update_HotFix_2()
        {

        }
        void Update_HotFix_3()
        {

        }
        void Update_HotFix_4()
        {

        }
        void Anim_HotFix_0(string value)
        {

        }
        void Anim_HotFix_1(string value)
        {

        }
        void Anim_HotFix_2(string value)
        {

        }
        void Anim_HotFix_3(string value)
        {

        }
        void Anim_HotFix_4(string value)
        {

        }
        void Anim_HotFix_5(string value)
        {

        }
        void Anim_HotFix_6(string value)
        {

        }

        /// <summary>
        /// Plays the born animation, then shakes the camera and joystick half a second later.
        /// </summary>
        public override void StartAnim()
        {
            base.StartAnim();
            _isHadStartAnim = true;
            StartCoroutine("StartAnimProcess");
        }
        IEnumerator StartAnimProcess()
        {
            _monsterAnim.born();
            yield return new WaitForSeconds(0.5f);
            _ddSystem.camCtrl.Shake(0.5f, 0.05f);
            _ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
        }
        /// <summary>
        /// Cancels the pending shake from StartAnim. If StartAnim never ran, it plays born and the
        /// shake immediately so they still happen once.
        /// </summary>
        public override void StopPainting()
        {
            base.StopPainting();
            StopCoroutine("StartAnimProcess");
            if (!_isHadStartAnim)
            {
                _monsterAnim.born();
                _ddSystem.camCtrl.Shake(0.5f, 0.05f);
                _ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
            }
        }
        /// <summary>
        /// The AI starts 5 s after this call. At the same moment, the "die" state's clip is
        /// replaced with m_dieAnimation.
        /// </summary>
        [DoNotRename]
        public override void PaintingEnd()
        {
            base.PaintingEnd();
            StartCoroutine(DelayStartAI());
        }
        IEnumerator DelayStartAI()
        {
            yield return new WaitForSeconds(5);
            _isStartAI = true;

            _monsterAnim.ChangeStateClip("die", m_dieAnimation);
        }

        /// <summary>
        /// Plays the death animation, then after 1 s switches the "die" state to the looping clip
        /// and adds the dizzy effect.
        /// </summary>
        public override void BossDie()
        {
            base.BossDie();
            _monster.die();
            StartCoroutine(ChangeBossDieLoopAnim());
        }
        IEnumerator ChangeBossDieLoopAnim()
        {
            yield return new WaitForSeconds(1);
            _monsterAnim.ChangeStateClip("die",m_dieLoopAnimation);
            SetDizzy();
        }

        /// <summary>
        /// Does nothing if no prefab is set or the "noumenon" child is missing. Otherwise the
        /// effect is parented to that child at dizzy_offset and dizzy_scale.
        /// </summary>
        void SetDizzy()
        {
            if (dizzy_prefab != null)
            {
                var parent = transform.Find("noumenon");
                if (parent == null)
                {
                    return;
                }
                var ff = Instantiate(dizzy_prefab);
                var ff_t = ff.transform;
                ff_t.parent = parent;
                ff_t.localPosition = dizzy_offset;
                ff_t.localScale = dizzy_scale;
            }
        }
        void ChangeAnimClipWhenStart()
        {
            if (tAnimationClips == null || tAnimationClips.Length == 0)
            {
                return;
            }
            if (ac.name == "Lv2_adventurerGBA")
            {
                foreach (var item in tAnimationClips)
                {
                    if (item.name == " ")
                    {
                    }
                }
            }else if (ac.name == "adventurerGBA")
            {
                foreach (var item in tAnimationClips)
                {
                    if (item.name == " ")
                    {
                        
                    }
                }
            }
           
        }

        void ChangeAnimClipWhenDie()
        {
            if (tAnimationClips == null || tAnimationClips.Length == 0)
            {
                return;
            }
        }

        /// <summary>
        /// Like the other attack routines, its cooldown only counts down while it is being called.
        /// Once ready, it checks one random target per frame and fires if that target is 1–4 units
        /// away horizontally and within 0.4 vertically. The next cooldown is 4 × 0.8–1.2 = 3.2–4.8
        /// s. A miss just retries next frame.
        /// </summary>
        void UpdateAttack0()
        {
            if (_attack0_timer > 0)
            {
                _attack0_timer-=Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            if (_attack_target_list.Count > 0)
            {
                var index = Random.Range(0, _attack_target_list.Count);
                var _tt = _attack_target_list[index];
                if (_tt == null || !_tt.IsAlive)
                {
                    return;
                }
                var dis_x = Mathf.Abs(_tt.transform.position.x - transform.position.x);
                var dis_y = Mathf.Abs(_tt.transform.position.y - transform.position.y);
                if (dis_x > 1 && dis_x < 4 && dis_y < 0.4f)
                {
                    FlushAttackCD();
                    _attack0_timer = _attack0_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(_tt.transform);
                    _monsterAnim.attack0();
                    _attack0_target = _tt.transform;
                }
            }
        }

        /// <summary>
        /// Fires at targets 3–6 units away horizontally and within 4 vertically, with a cooldown of
        /// 7 × 1–1.5 = 7–10.5 s. The stored target steers the lunge in UpdateAttackingMove.
        /// </summary>
        void UpdateAttack1()
        {
            if (_attack1_timer > 0)
            {
                _attack1_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            if (_attack_target_list.Count > 0)
            {
                var index = Random.Range(0, _attack_target_list.Count);
                var _tt = _attack_target_list[index];
                if (_tt == null || !_tt.IsAlive)
                {
                    return;
                }
                var dis_x = Mathf.Abs(_tt.transform.position.x - transform.position.x);
                var dis_y = Mathf.Abs(_tt.transform.position.y - transform.position.y);
                if (dis_x > 3 && dis_x < 6 && dis_y < 4)
                {
                    FlushAttackCD();
                    _attack1_timer = _attack1_interval * Random.Range(1f, 1.5f);
                    TurnToTransform(_tt.transform);
                    _monsterAnim.attack1();
                    _attack1_target = _tt.transform;
                }
            }
        }

        /// <summary>
        /// Scans every listed target instead of one random pick. It fires for any target 0–5 units
        /// away horizontally and within 2 vertically, with a cooldown of 2.4–3.6 s.
        /// </summary>
        void UpdateAttack2()
        {
            if (_attack2_timer > 0)
            {
                _attack2_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            foreach (var item in _attack_target_list)
            {
                var dis_pos_x = Mathf.Abs(item.transform.position.x - transform.position.x);
                var dis_pos_y = Mathf.Abs(item.transform.position.y - transform.position.y);
                if (dis_pos_x > 0 && dis_pos_x < 5 && dis_pos_y < 2)
                {
                    FlushAttackCD();
                    _attack2_timer = _attack2_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(item.transform);
                    _monsterAnim.attack2();
                    _attack2_target = item.transform;
                }
            }
        }

        /// <summary>
        /// Animation event raised after attack2. If a hero is within 3.5 units, it chains straight
        /// into attack0 or attack3 without the isCanAtk and range checks, and resets that attack's
        /// cooldown. Random.Range(0, 100) returns 0–99, so values 0–59 give attack0 60% of the
        /// time.
        /// </summary>
        [DoNotRename]
        void AnimEvtSkillAfterAttack2()
        {
            if (!_monster.IsAlive)
            {
                return;
            }
            if (_isBossDead)
            {
                return;
            }
            var hero = MyAI.getNearestTransform(_ddSystem.stageCtrl.cur_stage.hero_layer, transform, 3.5f);
            if (hero != null)
            {
                var chance = Random.Range(0, 100);
                if (chance < 60)
                {
                    _attack0_timer = _attack0_interval * Random.Range(0.8f, 1.2f);
                    _monsterAnim.animator.CrossFade("attack0",0.1f);
                    _monster.DoAttack("attack0",false);
                }
                else
                {
                    _attack3_timer = _attack3_interval * Random.Range(0.8f, 1.2f);
                    
                    _monsterAnim.animator.CrossFade("attack3",0.1f);
                    _monster.DoAttack("attack3", false);
                }
            }
        }

        /// <summary>
        /// Fires for any listed target 1–2.5 units away horizontally and within 0.4 vertically,
        /// with a cooldown of 3.2–4.8 s.
        /// </summary>
        void UpdateAttack3()
        {
            if (_attack3_timer > 0)
            {
                _attack3_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            foreach (var item in _attack_target_list)
            {
                var dis_pos_x = Mathf.Abs(item.transform.position.x - transform.position.x);
                var dis_pos_y = Mathf.Abs(item.transform.position.y - transform.position.y);
                if (dis_pos_x > 1 && dis_pos_x < 2.5 && dis_pos_y < 0.4f)
                {
                    FlushAttackCD();
                    _attack3_timer = _attack3_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(item.transform);
                    _monsterAnim.attack3();
                    _attack3_target = item.transform;
                }
            }
        }

        /// <summary>
        /// Returns early if the phase-two controller is already in use. Otherwise it sets the flag
        /// locally so the master does not send the RPC again, then sends the RPC to all clients,
        /// including itself.
        /// </summary>
        void UpdateWeak()
        {
            if (_animator.runtimeAnimatorController == m_change_object.GetComponent<Animator>().runtimeAnimatorController)
            {
                return;
            }
            _isPhase2 = true;

            DDSystem.FuncRpcVoid func = RpcChangeToPhase2;
            DDSystem.Instance.CallRpcByViewID(PhotonTargets.All, func, photonView.viewID);
        }
        /// <summary>
        /// Runs on every client, so each one swaps the controller and stats itself.
        /// </summary>
        void RpcChangeToPhase2()
        {
            _isPhase2 = true;
            StartCoroutine(ChangeToPhase2_Process());
        }
        /// <summary>
        /// After the controller swap and born animation, it waits 0.5 s before restoring
        /// damage_factor and loading the phase-two actions. Playing idle at time 0 and calling
        /// Update(0) makes the new controller show idle at once.
        /// </summary>
        IEnumerator ChangeToPhase2_Process()
        {
            _animator.runtimeAnimatorController = m_change_object.GetComponent<Animator>().runtimeAnimatorController;
            _monsterAnim.born();
            _monster.MoveSpeed = moveSpeedPhase2;
            yield return new WaitForSeconds(0.5f);
            _monster.damage_factor /= 0.5f;
            _monster.SetActionDatas(actionsPhase2);
            _monsterAnim.animator.Play("idle", 0, 0);
            _monsterAnim.animator.Update(0);
            yield return null;
        }

        /// <summary>
        /// Phase-two version of attack0. It fires for a target 1–3 units away horizontally and
        /// within 0.4 vertically, with a cooldown of 4.8–7.2 s.
        /// </summary>
        void UpdateWeakAttack0()
        {
            if (_weak_attack0_timer > 0)
            {
                _weak_attack0_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            if (_attack_target_list.Count > 0)
            {
                var index = Random.Range(0, _attack_target_list.Count);
                var _tt = _attack_target_list[index];
                if (_tt == null || !_tt.IsAlive)
                {
                    return;
                }
                var dis_x = Mathf.Abs(_tt.transform.position.x - transform.position.x);
                var dis_y = Mathf.Abs(_tt.transform.position.y - transform.position.y);
                if (dis_x > 1 && dis_x < 3 && dis_y < 0.4f)
                {
                    FlushAttackCD();
                    _weak_attack0_timer = _weak_attack0_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(_tt.transform);
                    _monsterAnim.attack0();
                    _weak_attack0_target = _tt.transform;
                }
            }
        }

        /// <summary>
        /// Fires for a target 1–5 units away horizontally and within 0.6 vertically, with a
        /// cooldown of 4 × 2–2.5 = 8–10 s. It stores no target, so no lunge follows.
        /// </summary>
        void UpdateWeakAttack1()
        {
            if (_weak_attack1_timer > 0)
            {
                _weak_attack1_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            if (_attack_target_list.Count > 0)
            {
                var index = Random.Range(0, _attack_target_list.Count);
                var _tt = _attack_target_list[index];
                if (_tt == null || !_tt.IsAlive)
                {
                    return;
                }
                var dis_x = Mathf.Abs(_tt.transform.position.x - transform.position.x);
                var dis_y = Mathf.Abs(_tt.transform.position.y - transform.position.y);
                if (dis_x > 1 && dis_x < 5 && dis_y < 0.6f)
                {
                    FlushAttackCD();
                    _weak_attack1_timer = _weak_attack1_interval * Random.Range(2f, 2.5f);
                    TurnToTransform(_tt.transform);
                    _monsterAnim.attack1();
                }
            }
        }

        /// <summary>
        /// Scans every listed target and fires for any that is 1–4 units away horizontally and
        /// within 0.6 vertically, with a cooldown of 6 × 2–2.5 = 12–15 s.
        /// </summary>
        void UpdateWeakAttack2()
        {
            if (_weak_attack2_timer > 0)
            {
                _weak_attack2_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            foreach (var item in _attack_target_list)
            {
                var dis_pos_x = Mathf.Abs(item.transform.position.x - transform.position.x);
                var dis_pos_y = Mathf.Abs(item.transform.position.y - transform.position.y);
                if (dis_pos_x > 1 && dis_pos_x < 4 && dis_pos_y < 0.6f)
                {
                    FlushAttackCD();
                    _weak_attack2_timer = _weak_attack2_interval * Random.Range(2f, 2.5f);
                    TurnToTransform(item.transform);
                    _monsterAnim.attack2();
                    _weak_attack2_target = item.transform;
                }
            }
        }

        /// <summary>
        /// Fires for a random target 2–5.5 units away horizontally and within 1.2 vertically.
        /// </summary>
        void UpdateWeakAttack3()
        {
            if (_weak_attack3_timer > 0)
            {
                _weak_attack3_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            if (_attack_target_list.Count > 0)
            {
                var index = Random.Range(0, _attack_target_list.Count);
                var _tt = _attack_target_list[index];
                if (_tt == null || !_tt.IsAlive)
                {
                    return;
                }
                var dis_x = Mathf.Abs(_tt.transform.position.x - transform.position.x);
                var dis_y = Mathf.Abs(_tt.transform.position.y - transform.position.y);
                if (dis_x > 2 && dis_x < 5.5f && dis_y < 1.2f) 
                {
                    FlushAttackCD();
                    _weak_attack3_timer = _weak_attack3_interval * Random.Range(0.8f, 1.2f);
                    TurnToTransform(_tt.transform);
                    _monsterAnim.attack3();
                    _weak_attack3_target = _tt.transform;
                }
            }
        }

        void Update_GBA_Link()
        {
        }

        void Update_GBA_Link_With_Athena()
        {
        }

        void Update_GBA_Link_With_BloodWolf()
        {
        }

        /// <summary>
        /// The product is negative when the target is on the side opposite the sign of getDir().
        /// For example, getDir() = 1 with the target 2 units to the left gives 1 × -2 = -2, so a
        /// turn is requested.
        /// </summary>
        void TurnToTransform(Transform target)
        {
            if (_monster.getDir() * (target.position.x - transform.position.x) < 0)
            {
                _monster.moveHandler.needTurn = true;
            }
        }

        /// <summary>
        /// Rebuilds the list once per second from the hero_layer children that have a living
        /// Creature. Between refreshes it can still hold heroes that have since died, which is why
        /// the random-pick attacks check IsAlive.
        /// </summary>
        void UpdateAttackTargetList()
        {
            if (_reset_target_list_timer > 0)
            {
                _reset_target_list_timer -= Time.deltaTime;
                return;
            }
            _reset_target_list_timer = 1;
            _attack_target_list.Clear();
            for (int i = 0; i < _ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
            {
                var hh = _ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i).GetComponent<Creature>();
                if (hh != null  && hh.IsAlive)
                {
                    _attack_target_list.Add(hh);
                }
            }
        }

        /// <summary>
        /// In phase one, during attack1 and between 0.231 s and 0.604 s of clip time, this pushes
        /// the boss toward a point 0.7 units short of the target on its facing side. The direction
        /// is re-aimed only before 0.4 s and is zeroed once within 0.1 units.
        /// </summary>
        void UpdateAttackingMove()
        {
            if (!_isPhase2)
            {
                var cur_anim_key = _monsterAnim.cur_stateInfo.fullPathHash;
                if (cur_anim_key == Animator.StringToHash("Base Layer.attack1") && _attack1_target != null)
                {
                    var t = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                    if (t > 0.231f && t < 0.604f)
                    {
                        var atk_p = _attack1_target.position;
                        atk_p.x -= (_monster.getDir() * 0.7f);

                        if (t < 0.4f)
                        {
                            _atk1_move_dir = (atk_p - transform.position).normalized;
                        }

                        if (((Vector2)(atk_p - transform.position)).magnitude < 0.1f)
                        {
                            _atk1_move_dir = Vector2.zero;
                        }
                        var mm = (Vector2)_atk1_move_dir * _atk1_move_speed;
                        _monster.moveHandler.offset_x = mm.x;
                        _monster.moveHandler.offset_y = mm.y;
                    }
                }
            }
        }

        /// <summary>
        /// Raises every cooldown and the state timer to at least 1 s. For example, an attack2 timer
        /// at 0.3 becomes 1, while an attack1 timer at 5 is left alone. No second attack can start
        /// within a second, and the state cannot end right after an attack begins.
        /// </summary>
        void FlushAttackCD()
        {
            if (_attack0_timer < 1)
            {
                _attack0_timer = 1;
            }
            if (_attack1_timer < 1)
            {
                _attack1_timer = 1;
            }
            if (_attack2_timer < 1)
            {
                _attack2_timer = 1;
            }
            if (_attack3_timer < 1)
            {
                _attack3_timer = 1;
            }
            if (_weak_attack0_timer < 1)
            {
                _weak_attack0_timer = 1;
            }
            if (_weak_attack1_timer < 1)
            {
                _weak_attack1_timer = 1;
            }
            if (_weak_attack2_timer < 1)
            {
                _weak_attack2_timer = 1;
            }
            if (_weak_attack3_timer < 1)
            {
                _weak_attack3_timer = 1;
            }
            if (_state_timer < 1)
            {
                _state_timer = 1;
            }
        }

        /// <summary>
        /// Movement state shared by UpdateBattleMove and its three move modes.
        /// </summary>
        Transform move_target;
        float reset_move_target_timer;
        Vector2 move_2_p;
        bool isNeedResetMoveP = true;
        bool isMoveToP = false;
        bool isMoveAway = false;
        float moveAway_timer;

        /// <summary>
        /// Mode precedence is walking to move_2_p, then backing off, then chasing. Nothing moves
        /// unless _monsterAnim.move() returns true. A new point must lie under 8 units from the
        /// target and over 4 units from the boss.
        /// </summary>
        void UpdateBattleMove()
        {
            SelectTarget();
            if (isNeedResetMoveP)
            {
                isNeedResetMoveP = false;
                isMoveToP = true;
                move_2_p = getSuitMoveP(move_target, 8, 4);
            }
            var ready2move = _monsterAnim.move();
            if (ready2move)
            {
                if (isMoveToP)
                {
                    MoveToP();
                }
                else if (isMoveAway)
                {
                    MoveAway();
                }
                else
                {
                    NotMoveAway();
                }
            }
        }

        /// <summary>
        /// Tripling... multiplying y by 4 before normalizing favors lining up vertically. For
        /// example, an offset of (4,1) becomes (4,4), a 45° heading, at 1.2 × MoveSpeed. The walk
        /// ends when MyMath.DistanceYHalf drops below 0.2.
        /// </summary>
        void MoveToP()
        {
            var forward = ((Vector2)move_2_p - (Vector2)transform.position);
            forward.y *= 4;
            forward = forward.normalized * _monster.MoveSpeed * 1.2f;
            _monster.moveHandler.offset_x = forward.x;
            _monster.moveHandler.offset_y = forward.y;

            if ((move_target.position.x - transform.position.x) * _monster.getDir() < 0)
            {
                _monster.moveHandler.needTurn = true;
            }

            var dis_y = MyMath.DistanceYHalf(move_2_p, transform.position);
            if (dis_y < 0.2f)
            {
                isMoveToP = false;
            }
        }

        /// <summary>
        /// Mirroring x and weighting y by 3 moves the boss away horizontally but toward the
        /// target's row. A target at (+2,+1) gives the heading (-2,+3) at 1.3 × MoveSpeed. When the
        /// timer ends it rests, and the rest lasts only 0.5–1.5 s if it came from Battle.
        /// </summary>
        void MoveAway()
        {
            var forward = move_target.position - transform.position;
            forward.x *= -1;
            forward.y *= 3;
            forward = ((Vector2)forward).normalized * _monster.MoveSpeed * 1.3f;
            _monster.moveHandler.offset_x = forward.x;
            _monster.moveHandler.offset_y = forward.y;

            if ((move_target.position.x - transform.position.x) * _monster.getDir() < 0)
            {
                _monster.moveHandler.needTurn = true;
            }

            moveAway_timer -= Time.deltaTime;
            if (moveAway_timer < 0)
            {
                isMoveAway = false;
                if (_state == GBA_Adventurer_State.Battle)
                {
                    _state_timer = Random.Range(0.5f, 1.5f);
                }
                _state = GBA_Adventurer_State.Rest;
            }
        }

        /// <summary>
        /// Chases the target with y weighted by 4. Once MyMath.DistanceYHalf is under 4, or the
        /// offset is more vertical than horizontal, Random.Range(0, 10) &lt; 4 picks a new grid
        /// point 40% of the time. Otherwise the boss backs off for 0.5–2 s.
        /// </summary>
        void NotMoveAway()
        {
            var dis_y = MyMath.DistanceYHalf(move_target.position, transform.position);
            var dis_pos_x = Mathf.Abs(move_target.position.x - transform.position.x);
            var dis_pos_y = Mathf.Abs(move_target.position.y - transform.position.y);
            var forward = ((Vector2)move_target.position - (Vector2)transform.position);
            forward.y *= 4;
            forward = forward.normalized * _monster.MoveSpeed;
            _monster.moveHandler.offset_x = forward.x;
            _monster.moveHandler.offset_y = forward.y;

            if ((move_target.position.x - transform.position.x) * _monster.getDir() < 0)
            {
                _monster.moveHandler.needTurn = true;
            }

            if (dis_y < 4 || (dis_pos_x < dis_pos_y))
            {
                if (Random.Range(0, 10) < 4)
                {
                    isNeedResetMoveP = true;
                }
                else
                {
                    isMoveAway = true;
                    moveAway_timer = Random.Range(0.5f, 2f);
                }
            }
        }

        /// <summary>
        /// Every 1–2 s it drops a dead target and picks the nearest hero if none is held. If a
        /// target is held, it may switch to a random hero discovered within 6 units; when that
        /// search returns null, the current target is kept.
        /// </summary>
        void SelectTarget()
        {
            reset_move_target_timer -= Time.deltaTime;
            if (reset_move_target_timer < 0 || move_target == null)
            {
                if (reset_move_target_timer < 0 && move_target != null)
                {
                    var target_creature = move_target.GetComponent<Creature>();
                    if (target_creature != null)
                    {
                        if (!target_creature.IsAlive)
                        {
                            move_target = null;
                        }
                    }
                }
                reset_move_target_timer = Random.Range(1f, 2f);
                if (move_target == null)
                {
                    move_target = MyAI.getNearestTransform(_ddSystem.stageCtrl.cur_stage.hero_layer, transform);
                }
                else
                {
                    var new_modify_target = MyAI.getRandomTransformDiscovered(_ddSystem.stageCtrl.cur_stage.hero_layer, transform, 6f);
                    if (new_modify_target != null)
                    {
                        move_target = new_modify_target;
                    }
                }
            }
            if (move_target == null)
            {
                return;
            }
            
        }

        /// <summary>
        /// Tries up to 10 random grid points. It accepts one more than 3 and less than
        /// away_2_target_max from the target, more than away_2_self_min from the boss, and offset
        /// from the target more horizontally than vertically. Otherwise it falls back to the
        /// rectangle's centre, so corners (0,0) and (10,4) give (5,2).
        /// </summary>
        Vector2 getSuitMoveP(Transform target, float away_2_target_max, float away_2_self_min)
        {
            Vector2 suit_p = new Vector2((LB_corner.x + RT_corner.x) / 2, (LB_corner.y + RT_corner.y) / 2);
            for (int i = 0; i < 10; i++)
            {
                int index = Random.Range(0, _move_points_list.Count);
                var p = _move_points_list[index];
                var dis = MyMath.DistanceYHalf(target.position, p);
                var dis2 = MyMath.DistanceYHalf(transform.position, p);
                var dis_pos_x = Mathf.Abs(target.position.x - p.x);
                var dis_pos_y = Mathf.Abs(target.position.y - p.y);
                if (dis < away_2_target_max && dis > 3 && dis2 > away_2_self_min && dis_pos_x > dis_pos_y)
                {
                    return p;
                }
            }

            Debug.Log("boss to center");
            return suit_p;
        }
    }
}
