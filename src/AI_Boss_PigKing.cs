/*
 * Drives a boss monster on the master client. After the intro and a two-second delay, Update moves
 * the boss between Ready, Rest and Battle states. It counts down a cooldown per move and fires an
 * attack or skill animation when a hero stands inside that move's distance window. Targets come
 * from a list of living Creatures under the stage's hero layer, rebuilt once a second.
 * UpdateAttackingMove pushes the boss toward the chosen target during set time windows of the
 * attack0, attack1 and skill animations. Animation events spawn fart effects and set the attack
 * direction and debuff on the shared DamageInfo, while FlushAttackCD keeps all cooldowns and the
 * state timer at one second or more whenever a move starts.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Solvenex;

namespace Solvenex
{
    /// <summary>
    /// Boss behaviour built on BossAI; the intro, painting, start and death hooks are overridden to
    /// add this boss's own animation and AI start timing.
    /// </summary>
    public class AI_Boss_PigKing : BossAI
    {
        /// <summary>
        /// _state is never given an initial value, so it starts at the enum's zero value, Ready.
        /// </summary>
        protected enum PigKing_State
        {
            None = -1,
            Ready = 0,
            Rest = 1,
            Battle = 2,
        }

        /// <summary>
        /// Prefab instantiated by the fart animation events; it must carry an Entity component,
        /// since changeDir is called on it without a null check.
        /// </summary>
        public GameObject fart_effect;

        /// <summary>
        /// Corners of the rectangle whose points, at steps of one unit, form the grid of move
        /// destinations, e.g. LB (0,-2) and RT (3,1) give x 0..3 by y -2..1, 16 points. The
        /// rectangle's centre is the fallback point in getSuitMoveP.
        /// </summary>
        public Vector2 LB_corner;
        public Vector2 RT_corner;

        /// <summary>
        /// Reassigned to 2..7 before each attack1 repeat sequence; _is_first_fellDown stays false
        /// while that sequence runs, which blocks a second sequence and pauses UpdateBattleMove.
        /// </summary>
        private int _fellDown_times = 3;
        private bool _is_first_fellDown = true;

        /// <summary>
        /// Component references cached once in Start; every Update path after the guards relies on
        /// them.
        /// </summary>
        private DDSystem _ddSystem;
        private Monster _monster;
        private MonsterAnim _monsterAnim;
        private BodyCollideDetector _bodyCollideDetector;
        private Extra_DamageObject _extraDamageObject;
        private DamageInfo _damageInfo;
        private Animator _animator;

        /// <summary>
        /// _isStartAI turns true two seconds after PaintingEnd; _isBossDead latches after the death
        /// handling in Update has run once.
        /// </summary>
        private bool _isStartAI;
        private bool _isBossDead;

        private List<Vector2> _move_points_list;
        /// <summary>
        /// Rebuilt every second by UpdateAttackTargetList; the attack methods pick from it by
        /// index.
        /// </summary>
        private List<Creature> _attack_target_list;

        //status
        private PigKing_State _state;
        /// <summary>
        /// Time left in the current Battle or Rest phase; attack starts, FlushAttackCD and the
        /// attack1 repeat coroutine also overwrite it.
        /// </summary>
        private float _state_timer;

        /// <summary>
        /// Set by StartAnim so that StopPainting does not replay the intro result.
        /// </summary>
        private bool _isHadStartAnim;

        //attack0
        private float _attack0_timer;
        /// <summary>
        /// Each move has a countdown timer that only decreases while positive. When the move fires,
        /// its timer is reset to its interval times a random factor.
        /// </summary>
        private float _attack0_interval;
        /// <summary>
        /// Transforms that UpdateAttackingMove steers toward while the matching animation plays.
        /// </summary>
        private Transform _attack0_target;

        //attack1
        private float _attack1_timer;
        private float _attack1_interval;
        private Transform _attack1_target;

        //attack2
        private float _attack2_timer;
        private float _attack2_interval;
        private Transform _attack2_target;

        //skill
        private float _skill_timer;
        private float _skill_interval;
        private Transform _skill_target;

        //run
        private float _run_timer;
        private float _run_interval;
        private float _dashAttack_timer;
        private float _dashAttack_interval;
        private Transform _run_target;

        /// <summary>
        /// Starts at zero, so the target list is built on the first Update that gets past the
        /// guards.
        /// </summary>
        private float _reset_target_list_timer;

        //攻击0时
        private Vector2 _atk0_move_dir;
        /// <summary>
        /// Base lunge speed, multiplied per animation: 10 for attack0, 25 for attack1, 4.5 and 9
        /// for the two skill windows.
        /// </summary>
        private float _atk0_move_speed = 5f;

        //dash
        private Vector2 _dsh_move_dir;
        private float _dsh_move_speed = 5f;

        //binary_ai
        private Transform move_target;
        /// <summary>
        /// Seconds until UpdateBattleMove reconsiders its move target; reset to 1 to 3 seconds each
        /// time.
        /// </summary>
        private float reset_move_target_timer;

        /// <summary>
        /// Wander state for UpdateBattleMove. isNeedResetMoveP asks for a new grid point, isMoveToP
        /// holds while walking to it, and isMoveAway holds while backing off for moveAway_timer
        /// seconds.
        /// </summary>
        private Vector2 move_2_p;
        private bool isNeedResetMoveP;
        private bool isMoveToP;
        private bool isMoveAway;
        private float moveAway_timer;
        /// <summary>
        /// Looks components up by fixed paths: a "system" object and the children "noumenon" and
        /// "noumenon/damageObject". If any is missing, Find returns null and the GetComponent call
        /// on it throws NullReferenceException.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            _ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            _monster = GetComponent<Monster>();
            _monsterAnim = GetComponent<MonsterAnim>();
            _bodyCollideDetector = transform.Find("noumenon").GetComponent<BodyCollideDetector>();
            _extraDamageObject = GetComponent<Extra_DamageObject>();
            _damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            _monsterAnim.unactivated();
            _animator = GetComponent<Animator>();
            

            _move_points_list = new List<Vector2>();
            // The float loops step by exactly 1 and include both ends; if LB is greater than RT on
            // either axis, the grid stays empty.
            for (float i = LB_corner.x; i <= RT_corner.x; i++)
            {
                for (float j = LB_corner.y; j <= RT_corner.y; j++)
                {
                    _move_points_list.Add(new Vector2(i, j));
                }
            }
            _attack_target_list = new List<Creature>();
            _attack0_interval = 5f;
            _attack1_interval = 20f;
            _attack2_interval = 3f;
            _skill_interval = 6f;
            // Random starting cooldowns stagger the first uses, e.g. attack1 may first be ready
            // anywhere from 0 to 20 seconds into the fight.
            _attack0_timer = UnityEngine.Random.Range(0f, _attack0_interval);
            _attack1_timer = UnityEngine.Random.Range(0f, _attack1_interval);
            _attack2_timer = UnityEngine.Random.Range(0f, _attack2_interval);
            _skill_timer = UnityEngine.Random.Range(0f, _skill_interval);
                Start_HotFix();
        }
        void Start_HotFix()
        {
            
        }

        /// <summary>
        /// Guard order matters. Death handling sits before the master-client check, so every client
        /// disables colliders when the boss dies, while only the master client runs the AI below.
        /// </summary>
        private void Update()
        {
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
            // Runs once, because _isBossDead then makes every later frame return early. It
            // disables the detector for movement by others after 5 seconds, turns off the shadow
            // collider and tells each hero's move handler to reset its direction.
            if (!_monster.IsAlive)
            {
                //其他人移动时碰撞的脚本
                _isBossDead = true;
                OthersOut_MoveCollideDetector othersOut_MoveCollideDetector = GetComponentInChildren<OthersOut_MoveCollideDetector>();
                if (othersOut_MoveCollideDetector != null)
                {
                    othersOut_MoveCollideDetector.DisableDelay(5f);
                }
                var shadowCollider = _monster.ShadowCollider;
                if (shadowCollider != null)
                {
                    shadowCollider.enabled = false;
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
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            // Inherited pause. While positive it counts down and skips the AI, and on the frame it
            // expires the boss's own move handler is told to reset direction.
            if (delay_ai_timer > 0f)
            {
                delay_ai_timer -= Time.deltaTime;
                if (delay_ai_timer <= 0f)
                {
                    _monster.moveHandler.needResetDir = true;
                }
                return;
            }
            if (_ddSystem.isHerosDie())
            {
                return;
            }

            // Ready turns into Battle for 7 to 15 seconds when any hero is within 12 units on x or
            // the boss has lost any HP. If both hold, the HP check rolls the timer a second time.
            if (_state == PigKing_State.Ready)
            {
                foreach (var item in _ddSystem.heros)
                {
                    if (Mathf.Abs(item.transform.position.x - transform.position.x) < 12f)
                    {
                        _state = PigKing_State.Battle;
                        _state_timer = Random.Range(7f, 15f);
                        break;
                    }
                }
                // Covers a hero hitting the boss from beyond 12 units.
                if (_monster.propertiesInspector.CurrentHp < _monster.propertiesInspector.maxHp)
                {
                    _state = PigKing_State.Battle;
                    _state_timer = Random.Range(7f, 15f);
                }
                Update_Ready_HotFix();
            }
            else if (_state == PigKing_State.Rest)
            {
                // Rest plays idle each frame but still checks every attack, so the boss can strike
                // while resting.
                _monsterAnim.idle();
                UpdateAttack0();
                UpdateAttack1();
                UpdateAttack2();
                UpdateSkill();
                Update_Rest_HotFix();
                // The rest timer is frozen while the "die" animation plays.
                if (_monsterAnim.isNotInState("die"))
                {
                    _state_timer -= Time.deltaTime;
                    // Battle resumes only once _run_timer is positive, which FlushAttackCD
                    // guarantees after any move has fired; the new Battle phase lasts 3 to 10
                    // seconds.
                    if (_state_timer < 0f && _run_timer > 0f)
                    {
                        _state_timer = Random.Range(3f, 10f);
                        _state = PigKing_State.Battle;
                    }
                }
            }
            else if (_state == PigKing_State.Battle)
            {
                // Battle walks the boss via UpdateBattleMove, and when its timer drops below zero
                // it rests for 0.5 to 2 seconds.
                UpdateBattleMove();
                UpdateAttack0();
                UpdateAttack1();
                UpdateAttack2();
                UpdateSkill();
                Update_Battle_HotFix();
                _state_timer -= Time.deltaTime;
                if (_state_timer < 0f)
                {
                    _state = PigKing_State.Rest;
                    _state_timer = Random.Range(0.5f, 2f);
                }
            }
            // These run in every state, Ready included, after the state branch.
            UpdateAttackTargetList();
            UpdateAttackingMove();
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
        /// Starts the intro coroutine by its string name so that StopPainting can stop it by the
        /// same name.
        /// </summary>
        public override void StartAnim()
        {
            base.StartAnim();
            _isHadStartAnim = true;
            base.StartCoroutine("StartAnimProcess");
        }

        /// <summary>
        /// Plays born, then 0.1 seconds later places the boss at (10,0,0), then 0.5 seconds later
        /// shakes the camera and the joystick.
        /// </summary>
        private IEnumerator StartAnimProcess()
        {
            _monsterAnim.born();
            yield return new WaitForSeconds(0.1f);
            transform.position = new Vector3(10f, 0f, 0f);
            yield return new WaitForSeconds(0.5f);
            _ddSystem.camCtrl.Shake(0.5f, 0.05f);
            _ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
        }

        /// <summary>
        /// If StartAnim never ran, the intro's end result is applied at once without waits. If
        /// StartAnim ran but the coroutine was stopped early, the steps it had not reached are
        /// skipped.
        /// </summary>
        public override void StopPainting()
        {
            base.StopPainting();
            base.StopCoroutine("StartAnimProcess");

            if (!_isHadStartAnim)
            {
                _monsterAnim.born();
                transform.position = new Vector3(10f, 0f, 0f);
                _ddSystem.camCtrl.Shake(0.5f, 0.05f);
                _ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
            }
        }

        /// <summary>
        /// The AI starts two seconds after this, through DelayStartAI setting _isStartAI.
        /// </summary>
        public override void PaintingEnd()
        {
            base.PaintingEnd();
            StartCoroutine(DelayStartAI());
        }

        private IEnumerator DelayStartAI()
        {
            yield return new WaitForSeconds(2f);
            _isStartAI = true;
        }

        /// <summary>
        /// The base death handling runs before the monster's own die animation.
        /// </summary>
        public override void BossDie()
        {
            base.BossDie();
            _monster.die();
        }

        /// <summary>
        /// Attack0 fires when its cooldown is spent, the animation allows attacks, and one randomly
        /// picked target is 2 to 4 units away on x and within 0.3 on y. For example, dx 3 and dy
        /// 0.1 fires, while dx 1.5 does not and leaves the timer spent, so the check repeats next
        /// frame. The new cooldown is 4 to 6 seconds.
        /// </summary>
        private void UpdateAttack0()
        {
            if (_attack0_timer > 0f)
            {
                _attack0_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            // Random.Range with ints excludes the upper bound, so index runs 0..Count-1; this
            // needs at least one listed target, because index 0 of an empty list throws.
            int index = UnityEngine.Random.Range(0, _attack_target_list.Count);
            Creature target = _attack_target_list[index];
            if (target == null || target.IsAlive == false)
            {
                return;
            }

            float target_dis_x = Mathf.Abs(target.transform.position.x - transform.position.x);
            float target_dis_y = Mathf.Abs(target.transform.position.y - transform.position.y);
            if (target_dis_x < 4f && target_dis_x > 2f && target_dis_y < 0.3f)
            {
                FlushAttackCD();
                _attack0_timer = _attack0_interval * UnityEngine.Random.Range(0.8f, 1.2f);
                TurnToTransform(target.transform);
                _monsterAnim.attack0();
                _attack0_target = target.transform;
            }
        }

        /// <summary>
        /// 攻击1放屁
        /// </summary>
        private void UpdateAttack1()
        {
            if (_attack1_timer > 0f)
            {
                _attack1_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            int index = UnityEngine.Random.Range(0, _attack_target_list.Count);
            Creature target = _attack_target_list[index];
            if (target == null || target.IsAlive == false)
            {
                return;
            }

            float target_dis_x = Mathf.Abs(target.transform.position.x - transform.position.x);
            float target_dis_y = Mathf.Abs(target.transform.position.y - transform.position.y);
            if (target_dis_x < 10f && target_dis_x > 1f && target_dis_y < 5f)
            {
                FlushAttackCD();
                _attack1_timer = _attack1_interval * UnityEngine.Random.Range(1f, 1.5f);
                TurnToTransform(target.transform);
                _monsterAnim.attack1();
                _attack1_target = target.transform;
            }
        }
        /// <summary>
        /// Animation event: spawns one fart effect a unit behind the boss, facing its direction,
        /// and one a unit in front, facing the opposite way, both under the stage's effect layer,
        /// then sets the damage to hit both sides.
        /// </summary>
        private void AnimEvt_Attack1FellDown()
        {
            GameObject fart = GameObject.Instantiate(fart_effect);
            fart.transform.parent = _ddSystem.stageCtrl.cur_stage.effect_layer;
            fart.transform.position = transform.position - new Vector3(_monster.getDir() * 1f, 0f, 0f);
            fart.GetComponent<Entity>().changeDir(_monster.getDir());

            GameObject fart2 = GameObject.Instantiate(fart_effect);
            fart2.transform.parent = _ddSystem.stageCtrl.cur_stage.effect_layer;
            fart2.transform.position = transform.position - new Vector3(-_monster.getDir() * 1f, 0f, 0f);
            fart2.GetComponent<Entity>().changeDir(-_monster.getDir());

            _damageInfo.atk_dir = ActionInfo.AttackDir.Both;
        }
        /// <summary>
        /// Only the first loop event of a sequence starts the repeat coroutine. The flag then
        /// blocks further starts until the coroutine finishes, and idle is played first to
        /// interrupt the running clip.
        /// </summary>
        private void AnimEvt_Attack1Loop()
        {
            if (_is_first_fellDown)
            {
                _fellDown_times = UnityEngine.Random.Range(2, 8);
                _is_first_fellDown = false;
                _monsterAnim.animator.Play("idle");
                StartCoroutine(AnimEvt_Attack1FellDown_Process(_fellDown_times));
            }

        }

        /// <summary>
        /// The loop includes times, so it plays attack1 times+1 times, e.g. times 3 gives four
        /// plays 1.35 seconds apart, then a 3-second wait before the flag is reset.
        /// </summary>
        private IEnumerator AnimEvt_Attack1FellDown_Process(int times)
        {
            for (int i = 0; i <= times; i++)
            {
                // Each replay faces the stored target again.
                TurnToTransform(_attack1_target);
                _monsterAnim.animator.Play("attack1");
                // Holding the state timer at 3 keeps it from running out during the sequence, so
                // Battle does not switch to Rest mid-sequence.
                _state_timer = 3f;
                //每次屁的间隔
                yield return new WaitForSeconds(1.35f);
            }
            yield return new WaitForSeconds(3f);
            _is_first_fellDown = true;
        }
        /// <summary>
        /// Attack2 takes the first listed target that is 1.5 to 3 units away on x, within 0.3 on y
        /// and not knocked down, then stops looking. The boss reverses its facing and sets the
        /// damage direction to Back. A poison debuff is attached to the shared DamageInfo, and the
        /// cooldown becomes 2.4 to 3.6 seconds.
        /// </summary>
        private void UpdateAttack2()
        {
            if (_attack2_timer > 0f)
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

                float target_dis_x = Mathf.Abs(item.transform.position.x - transform.position.x);
                float target_dis_y = Mathf.Abs(item.transform.position.y - transform.position.y);
                if (target_dis_x > 1.5f && target_dis_x < 3f && target_dis_y < 0.3f)
                {
                    if (item.IsFellDown)
                    {
                        continue;
                    }
                    FlushAttackCD();
                    _attack2_timer = _attack2_interval * UnityEngine.Random.Range(0.8f, 1.2f);
                    _monster.changeDir(-_monster.getDir());
                    _damageInfo.atk_dir = ActionInfo.AttackDir.Back;
                    _monsterAnim.attack2();
                    Debuff.DebuffInfo debuffInfo = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Poisoned, 6, 5f, 3f);
                    _damageInfo.debuff_obj = debuffInfo;
                    _attack2_target = item.transform;
                    break;
                }
            }
        }

        /// <summary>
        /// Animation event: the debuff attached by attack2 is removed here, so it rides only on
        /// hits that land before this event.
        /// </summary>
        private void AnimEvt_Fart()
        {
            StartCoroutine(Fart_Process());
            _damageInfo.debuff_obj = null;
        }

        /// <summary>
        /// Spawns one effect a unit behind the boss, facing its direction, and sets the damage to
        /// hit both sides.
        /// </summary>
        private IEnumerator Fart_Process()
        {
            GameObject fart = GameObject.Instantiate(fart_effect);
            fart.transform.parent = _ddSystem.stageCtrl.cur_stage.effect_layer;
            fart.transform.position = transform.position - new Vector3(_monster.getDir() * 1f, 0f, 0f);
            fart.GetComponent<Entity>().changeDir(_monster.getDir());
            _damageInfo.atk_dir = ActionInfo.AttackDir.Both;
            yield return new WaitForSeconds(5f);
        }
        /// <summary>
        /// Skill checks every listed target for x between 2 and 3.5 and y under 0.4. The loop has
        /// no break, so when several heroes match, the last match in the list is the transform the
        /// skill steers toward through _run_target.
        /// </summary>
        private void UpdateSkill()
        {
            if (_skill_timer > 0f)
            {
                _skill_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            foreach (var item in _attack_target_list)
            {
                float target_dis_x = Mathf.Abs(item.transform.position.x - transform.position.x);
                float target_dis_y = Mathf.Abs(item.transform.position.y - transform.position.y);
                if (target_dis_x < 3.5f && target_dis_x > 2f && target_dis_y < 0.4f)
                {
                    FlushAttackCD();
                    _skill_timer = _skill_interval * UnityEngine.Random.Range(0.8f, 1.2f);
                    TurnToTransform(item.transform);
                    _monsterAnim.skill();
                    _skill_target = item.transform;
                    _run_target = item.transform;
                }
            }
        }
        /// <summary>
        /// Starts a run when a random target is 5 to 10 units away on x and within 3 on y. While
        /// the run animation plays, it dash attacks once the target is 1 to 4 units away on x and
        /// within 2 on y, then rests for 1 to 2 seconds.
        /// </summary>
        private void UpdateRun()
        {
            if (_run_timer > 0f)
            {
                _run_timer -= Time.deltaTime;
                return;
            }
            if (!_monsterAnim.isCanAtk())
            {
                return;
            }
            int index = UnityEngine.Random.Range(0, _attack_target_list.Count);
            Creature target = _attack_target_list[index];
            if (target == null || target.IsAlive == false)
            {
                return;
            }

            float target_dis_x = Mathf.Abs(target.transform.position.x - transform.position.x);
            float target_dis_y = Mathf.Abs(target.transform.position.y - transform.position.y);
            if (target_dis_x < 10f && target_dis_x > 5f && target_dis_y < 3f)
            {
                FlushAttackCD();
                _run_timer = _run_interval * UnityEngine.Random.Range(0.8f, 1.2f);
                TurnToTransform(target.transform);
                _monsterAnim.run();
                _run_target = target.transform;
            }
            if (!_monsterAnim.isNotInState("run"))
            {
                if (_dashAttack_timer > 0f)
                {
                    _dashAttack_timer -= Time.deltaTime;
                    return;
                }
                float target_dis_x2 = Mathf.Abs(target.transform.position.x - transform.position.x);
                float target_dis_y2 = Mathf.Abs(target.transform.position.y - transform.position.y);
                if (target_dis_x2 < 4f && target_dis_x2 > 1f && target_dis_y2 < 2f)
                {
                    _monsterAnim.dashAttack();
                    _dashAttack_timer = _dashAttack_interval * UnityEngine.Random.Range(0.8f, 1.2f);
                    _state = PigKing_State.Rest;
                    _state_timer = Random.Range(1f, 2f);
                }
            }
        }

        /// <summary>
        /// A negative product of facing and x offset means the target is on the other side. For
        /// example, facing 1 with the target 2 units left gives -2, so a turn is requested; equal x
        /// gives 0 and no turn.
        /// </summary>
        private void TurnToTransform(Transform target)
        {
            if (target == null)
            {
                return;
            }
            if (_monster.getDir() * (target.position.x - transform.position.x) < 0f)
            {
                _monster.moveHandler.needTurn = true;
            }
        }

        /// <summary>
        /// Every second the list is rebuilt from the direct children of the hero layer that have a
        /// living Creature. Between rebuilds an entry can die, which is why the random picks check
        /// IsAlive.
        /// </summary>
        private void UpdateAttackTargetList()
        {
            if (_reset_target_list_timer > 0f)
            {
                _reset_target_list_timer -= Time.deltaTime;
            }
            else
            {
                _reset_target_list_timer = 1f;
                _attack_target_list.Clear();
                for (int i = 0; i < _ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
                {
                    Creature temp = _ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i).GetComponent<Creature>();
                    if (temp != null && temp.IsAlive)
                    {
                        _attack_target_list.Add(temp);
                    }
                }
            }
        }

        /// <summary>
        /// Elapsed seconds in the clip are normalizedTime times length, e.g. a 1.2-second clip at
        /// normalizedTime 0.5 is 0.6 seconds in. Attack0 at that point is inside its 0.4 to 0.975
        /// window, so the boss slides toward its target at 10 units per second.
        /// </summary>
        private void UpdateAttackingMove()
        {
            if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack0"))
            {
                if (_attack0_target != null)
                {
                    float temp = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                    if (temp > 0.4f && temp < 0.975f)
                    {
                        Vector3 temp_pos = _attack0_target.position;
                        // Aims 0.2 units short of the target on the facing axis. Within 0.1 units
                        // of that point the push drops to zero, so the boss does not jitter around
                        // it.
                        temp_pos.x -= _monster.getDir() * 0.2f;
                        _atk0_move_dir = (temp_pos - transform.position).normalized;
                        if (((Vector2)(temp_pos - transform.position)).magnitude < 0.1f)
                        {
                            _atk0_move_dir = Vector2.zero;
                        }
                        Vector2 velocity_temp = _atk0_move_dir * _atk0_move_speed * 2f;
                        _monster.moveHandler.offset_x = velocity_temp.x;
                        _monster.moveHandler.offset_y = velocity_temp.y;
                    }
                }
            }
            else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack1"))
            {
                if (_attack1_target != null)
                {
                    float temp = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                    if (temp > 0.35f && temp < 0.73f)
                    {
                        Vector3 temp_pos = _attack1_target.position;
                        // Attack1 aims 0.3 units past the target and moves at 25 during 0.35 to
                        // 0.73 seconds.
                        temp_pos.x += _monster.getDir() * 0.3f;
                        _atk0_move_dir = (temp_pos - transform.position).normalized;
                        if (((Vector2)(temp_pos - transform.position)).magnitude < 0.1f)
                        {
                            _atk0_move_dir = Vector2.zero;
                        }
                        Vector2 velocity_temp = _atk0_move_dir * _atk0_move_speed * 5f;
                        _monster.moveHandler.offset_x = velocity_temp.x;
                        _monster.moveHandler.offset_y = velocity_temp.y;
                    }
                }
            }
            else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skill"))
            {
                if (_run_target != null)
                {
                    float temp = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                    // Skill first closes in toward a point 1.2 units past the target at 4.5, then,
                    // between 0.483 and 0.6 seconds, moves to a point 1.1 units short of it at 9.
                    if (temp > 0.1f && temp < 0.45f)
                    {
                        Vector3 temp_pos = _run_target.position;
                        temp_pos.x += _monster.getDir() * 1.2f;
                        _atk0_move_dir = (temp_pos - transform.position).normalized;
                        if (((Vector2)(temp_pos - transform.position)).magnitude < 0.1f)
                        {
                            _atk0_move_dir = Vector2.zero;
                        }
                        Vector2 velocity_temp = _atk0_move_dir * _atk0_move_speed * 0.9f;
                        _monster.moveHandler.offset_x = velocity_temp.x;
                        _monster.moveHandler.offset_y = velocity_temp.y;
                    }
                    else if (temp > 0.483f && temp < 0.600f)
                    {
                        Vector3 temp_pos = _run_target.position;
                        temp_pos.x -= _monster.getDir() * 1.1f;
                        _atk0_move_dir = (temp_pos - transform.position).normalized;
                        if (((Vector2)(temp_pos - transform.position)).magnitude < 0.1f)
                        {
                            _atk0_move_dir = Vector2.zero;
                        }
                        Vector2 velocity_temp = _atk0_move_dir * _atk0_move_speed * 1.8f;
                        _monster.moveHandler.offset_x = velocity_temp.x;
                        _monster.moveHandler.offset_y = velocity_temp.y;
                    }
                }
            }
        }

        /// <summary>
        /// Raises each timer below 1 to exactly 1 and leaves longer ones alone, e.g. attack0 at
        /// -0.02 becomes 1 while attack1 at 12 stays 12. Callers then set their own move's longer
        /// cooldown. The state timer floor stops a state switch during the first second of a move.
        /// </summary>
        private void FlushAttackCD()
        {
            if (_attack0_timer < 1f)
            {
                _attack0_timer = 1f;
            }
            if (_attack1_timer < 1f)
            {
                _attack1_timer = 1f;
            }
            if (_attack2_timer < 1f)
            {
                _attack2_timer = 1f;
            }
            if (_skill_timer < 1f)
            {
                _skill_timer = 1f;
            }
            if (_run_timer < 1f)
            {
                _run_timer = 1f;
            }
            if (_dashAttack_timer < 1f)
            {
                _dashAttack_timer = 1f;
            }
            if (_state_timer < 1f)
            {
                _state_timer = 1f;
            }
        }
        /// <summary>
        /// Does nothing while an attack1 repeat sequence runs. The move target is reconsidered
        /// every 1 to 3 seconds or whenever there is none, and a dead target is dropped first.
        /// </summary>
        private void UpdateBattleMove()
        {
            if (!_is_first_fellDown)
            {
                return;
            }
            reset_move_target_timer -= Time.deltaTime;
            if (reset_move_target_timer < 0f || move_target == null)
            {
                if (reset_move_target_timer < 0f && move_target != null)
                {
                    Creature cre = move_target.GetComponent<Creature>();
                    if (cre != null && cre.IsAlive == false)
                    {
                        move_target = null;
                    }
                }
                reset_move_target_timer = UnityEngine.Random.Range(1f, 3f);
                if (move_target == null)
                {
                    // With no target, take the hero-layer transform from getNearestTransform;
                    // otherwise try getRandomTransformDiscovered and keep the current target when
                    // it returns null.
                    move_target = MyAI.getNearestTransform(_ddSystem.stageCtrl.cur_stage.hero_layer, transform);
                }
                else
                {
                    Transform next_target = MyAI.getRandomTransformDiscovered(_ddSystem.stageCtrl.cur_stage.hero_layer, transform, 8f);
                    if (next_target != null)
                    {
                        move_target = next_target;
                    }
                }
            }
            if (move_target == null)
            {
                return;
            }
            

            if (isNeedResetMoveP)
            {
                isNeedResetMoveP = false;
                isMoveToP = true;
                // Grid point at most 8 away from the target and more than 4 from the boss, as
                // judged by getSuitMoveP.
                move_2_p = getSuitMoveP(move_target, 8f, 4f);
            }

            
            // Offsets are applied only when move() returns true; the boss still keeps facing its
            // target through the needTurn checks below.
            bool moveIsActionEnd = _monsterAnim.move();
            if (moveIsActionEnd)
            {
                if (isMoveToP)
                {
                    Vector2 offset = (move_2_p - (Vector2)transform.position);
                    // Scaling y by 4 before normalising tilts the path toward vertical, e.g.
                    // offset (2,0.5) becomes (2,2), a 45-degree path at 1.2 times MoveSpeed.
                    offset.y *= 4f;
                    offset = offset.normalized * _monster.MoveSpeed *1.2f;
                    _monster.moveHandler.offset_x = offset.x;
                    _monster.moveHandler.offset_y = offset.y;
                    if ((move_target.position.x - transform.position.x) * _monster.getDir() < 0f)
                    {
                        _monster.moveHandler.needTurn = true;
                    }
                    float dis2 = MyMath.DistanceYHalf(move_2_p, transform.position);
                    if (dis2 < 0.2f)
                    {
                        isMoveToP = false;
                    }
                }
                else
                {
                    float dis = MyMath.DistanceYHalf(move_target.position, transform.position);
                    float disX = Mathf.Abs(move_target.position.x - transform.position.x);
                    float disY = Mathf.Abs(move_target.position.y - transform.position.y);
                    // Backs off with x flipped and y tripled at 1.3 times MoveSpeed while still
                    // facing the target. When the timer ends, the boss rests; the rest length is
                    // rerolled only when leaving Battle.
                    if (isMoveAway)
                    {
                        Vector2 offset = (move_target.position - transform.position);
                        offset.x *= -1f;
                        offset.y *= 3f;
                        offset = offset.normalized * _monster.MoveSpeed * 1.3f;
                        _monster.moveHandler.offset_x = offset.x;
                        _monster.moveHandler.offset_y = offset.y;
                        if ((move_target.position.x - transform.position.x) * _monster.getDir() < 0f)
                        {
                            _monster.moveHandler.needTurn = true;
                        }
                        moveAway_timer -= Time.deltaTime;
                        if (moveAway_timer < 0f)
                        {
                            isMoveAway = false;
                            if (_state == PigKing_State.Battle)
                            {
                                _state_timer = Random.Range(0.5f, 1.5f);
                            }
                            _state = PigKing_State.Rest;
                        }
                    }
                    else
                    {
                        Vector2 offset = (move_target.position - transform.position);
                        offset.y *= 4f;
                        offset = offset.normalized * _monster.MoveSpeed;
                        _monster.moveHandler.offset_x = offset.x;
                        _monster.moveHandler.offset_y = offset.y;
                        if ((move_target.position.x - transform.position.x) * _monster.getDir() < 0f)
                        {
                            _monster.moveHandler.needTurn = true;
                        }
                        // When the boss is within 3, or the target is more above or below than
                        // beside it, it picks a new point 4 times in 10 (Range(0,10) gives 0..9),
                        // otherwise it backs away for 0.5 to 1.5 seconds.
                        if (dis < 3f || disX < disY)
                        {
                            if (UnityEngine.Random.Range(0, 10) < 4)
                            {
                                isNeedResetMoveP = true;
                                isMoveAway = false;
                            }
                            else
                            {
                                isMoveAway = true;
                                moveAway_timer = Random.Range(0.5f, 1.5f);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chases _run_target and falls back to Rest when the target is missing, knocked down or
        /// behind the boss, when the timer runs out, or when a hit or knock-down animation plays.
        /// The target must carry a Creature component. Timer expiry does not return, so the boss
        /// still moves on that frame.
        /// </summary>
        private void UpdateRunToTarget()
        {
            if (_run_target == null)
            {
                _state = PigKing_State.Rest;
                _state_timer = 1f;
                return;
            }
            if (_run_target.GetComponent<Creature>().IsFellDown)
            {
                _state = PigKing_State.Rest;
                _state_timer = 1f;
                return;
            }
            _state_timer -= Time.deltaTime;
            if (_state_timer < 0f)
            {
                _state = PigKing_State.Rest;
                _state_timer = UnityEngine.Random.Range(1f, 2f);
            }
            float diff_x = _run_target.position.x - transform.position.x;
            if (diff_x * _monster.getDir() < 0f)
            {
                _state = PigKing_State.Rest;
                _state_timer = UnityEngine.Random.Range(1f, 2f);
                return;
            }
            bool moveIsActionEnd = _monsterAnim.run();
            if (moveIsActionEnd)
            {
                Vector3 target_point = _run_target.position - transform.position;
                target_point.y *= 3f;
                // When either side is blocked and the boss sits beyond ±1 on y, the vertical push
                // is forced to 4 toward the middle, which lets it slide off the wall.
                if ((!_monster.moveHandler.canLeft) || (!_monster.moveHandler.canRight))
                {
                    if (transform.position.y < -1f)
                    {
                        target_point.y = 4f;
                    }
                    else if (transform.position.y > 1f)
                    {
                        target_point.y = -4f;
                    }
                }
                target_point = target_point.normalized * _monster.MoveSpeed * 1.3f;
                _monster.moveHandler.offset_x = target_point.x;
                _monster.moveHandler.offset_y = target_point.y;
                if (target_point.x *  _monster.getDir() < 0f)
                {
                    _monster.moveHandler.needTurn = true;
                }
            }
            if ((!_monsterAnim.isNotInState("beAttackedA")) || (!_monsterAnim.isNotInState("beAttackedB")) || (!_monsterAnim.isNotInState("beKnockedDown")))
            {
                _state = PigKing_State.Rest;
                _state_timer = UnityEngine.Random.Range(1f, 2f);
            }
        }

        /// <summary>
        /// 返回一个离当前目标点不会太近的点
        /// </summary>
        /// <param name="target"></param>
        /// <param name="away_2_target_max"></param>
        /// <param name="away_2_self_min"></param>
        /// <returns></returns>
        private Vector2 getSuitMoveP(Transform target, float away_2_target_max, float away_2_self_min)
        {
            // Tries up to 10 random grid points and returns the first one 3 to away_2_target_max
            // from the target, more than away_2_self_min from the boss, and further from the
            // target on x than on y. Otherwise it returns the rectangle's centre, e.g. (0,0) for
            // corners (-6,-2) and (6,2). The grid must not be empty, since index 0 of an empty
            // list throws.
            Vector2 result = new Vector2((LB_corner.x + RT_corner.x) / 2f, (LB_corner.y + RT_corner.y) / 2f);
            for (int i = 0; i < 10; i++)
            {
                int index = UnityEngine.Random.Range(0, _move_points_list.Count);
                Vector2 check = _move_points_list[index];
                float disY2PerX_2_target = MyMath.DistanceYHalf(target.position, check);
                float disY2PerX_2_self = MyMath.DistanceYHalf(transform.position, check);
                float disX = Mathf.Abs(target.position.x - check.x);
                float disY = Mathf.Abs(target.position.y - check.y);
                if (
                     disY2PerX_2_target < away_2_target_max
                    && disY2PerX_2_target > 3f
                    && disY2PerX_2_self > away_2_self_min
                    && disX > disY
                    )
                {
                    return check;
                }
            }
            return result;
        }
    }
}
