/*
 * Cyclops that mostly keeps its distance and, when its skill is ready, launches a rolling charge
 * that move() drives frame by frame. Start registers with MonsterBeAttackedSub and sets both skill
 * cooldown fields from rollingAttackCD. attack() starts the roll if the monster is at or below 60%
 * HP or more than 5 units away; otherwise it swings attack3 at close range. A roll runs through
 * preparing (waiting for idle and aiming), timed steered rolling that leaves smoke and stones, and
 * an ending animation. Hit states, a block or a collision cut it short. Hits at or below 30% HP
 * store extra skill charges in lowHpPotential.
 */
using UnityEngine;

namespace Solvenex {
    public class AI_Cyclops_Timid : MonsterAI {

        /// <summary>
        /// Multiplier on monster.MoveSpeed while rolling, and the ending slide uses a fifth of it.
        /// </summary>
        public float rollingSpeedFactor = 5f;
        /// <summary>
        /// Roll length in seconds. rollingAttackTimer counts down from it, the ending starts at
        /// zero, and the roll is dropped at minus this value.
        /// </summary>
        public float rollingDurationDefalut = 2f;
        public float rollingAttackCD = 12f;

        /// <summary>
        /// Limit on the vertical part of rollingDir while steering during the roll.
        /// </summary>
        [Range(0f, 1f)]
        public float rollingAttackSteering = 0.3f;

        /// <summary>
        /// Stored skill charges. attack() spends one to re-arm doSkill whenever doSkill is false,
        /// and a hit at or below 30% HP sets the count to 2.
        /// </summary>
        [Range(0, 20)]
        public int lowHpPotential = 0;
        public float searchingScan = 14f;

        public bool isCreateRock = true;

        /// <summary>
        /// Ending animation state and the normalized time at which the ending completes. Each roll
        /// resets them to skillC and 0.3, and the first collision in a roll switches them to skillB
        /// and 0.6.
        /// </summary>
        string rollingAttackEnding = "skillC";
        float rollingEndShiftRate = 0.3f;

        private bool isRolling = false;
        private bool isPreparing = false;
        private float rollingAttackTimer = 0f;
        private bool rollingAttackDone = false;
        private Vector2 rollingDir;
        private bool rollingAttackEndDone = false;

        private float smokerTimer = 0f;

        private bool isHit = false;

        protected override void Start() {
            base.Start();

            MonsterBeAttackedSub.Instance.addObserver(this);
            this.skill_rate = rollingAttackCD;
            this.skill_timer = rollingAttackCD;


            // Names containing "mini" or "_little" lose their ShakeCameraReceiver.
            if (this.name.Contains("mini") || this.name.Contains("_little")) {
                UnityEngine.Object.Destroy(GetComponent<ShakeCameraReceiver>());
            }
        }

        protected override void resetTarget() {
            base.resetTarget();
            if (null == this.attack_target) {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, searchingScan);
            }
            else {
                Transform temp = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 5);
                if (null != temp) {
                    attack_target = temp;
                }
            }
        }

        protected override void move() {
            base.move();

            if (isRolling) {
                doRollingAttackMove();
            }
            else {
                doNormalMove();
            }
        }

        protected override void attack() {
            base.attack();

            // No decision while rolling, because move() runs the roll itself.
            if (attack_target == null || !doAttack || !monsterAnim.isCanAtk() || isRolling) {
                return;
            }

            if (this.lowHpPotential > 0 && !doSkill) {
                this.doSkill = true;
                this.lowHpPotential--;
            }


            if (doSkill && !monster.moveHandler.isBlock()) {
                // Example with maxHp 100: the roll starts at CurrentHp 60 or below at any
                // distance, and above that only from beyond 5 units. It never starts while
                // movement is blocked, and if these checks fail doSkill stays set and the close
                // swing below is tried.
                if (monster.propertiesInspector.CurrentHp <= monster.propertiesInspector.maxHp * 0.6 ||
                    dist_2_target > 5f) {
                    rollingAttack();
                    return;
                }
            }

            if (dist_2_target < monster.AttackDis && diff_y_abs < 0.2f) {
                this.doAttack = false;
                turnToTarget();
                monsterAnim.attack3();
            }
        }

        protected override void attackCollided() {
            // Only the first collision in a roll takes 0.8 s off the timer and switches to the
            // longer skillB ending.
            if (isRolling) {
                if (!isHit) {
                    rollingAttackTimer -= 0.8f;
                    rollingAttackEnding = "skillB";
                    rollingEndShiftRate = 0.6f;
                }
                isHit = true;
            }
        }

        protected override void monsterBeAttackedBefore(AttackInfo attackInfo) {
            // During a roll, an attack whose direction satisfies isTargetOpposite has its damage,
            // hard value and critical flag cleared.
            if (isRolling && monster.isTargetOpposite(attackInfo.attack_dir)) {
                attackInfo.real_damage = 0;
                attackInfo.hard_value = 0;
                attackInfo.isCritial = false;
            }

            if (monster.propertiesInspector.CurrentHp <= monster.propertiesInspector.maxHp * 0.3) {
                lowHpPotential = 2;
            }

        }

        void doNormalMove() {
            switch (m_moveType) {
                case MonsterMoveType.None: {
                    int tmp_rand = Random.Range(0, 10);
                    // doSkillNum is 3 while the skill is ready and 10 otherwise. Random.Range(0,
                    // 10) never exceeds 9, so backing away under 4 units happens only while the
                    // skill is ready, with 6 chances in 10 after the 10% rest roll.
                    int doSkillNum = 3;
                    if (!doSkill) {
                        doSkillNum += 7;
                    }
                    if (tmp_rand == 0) {
                        beginRest(Random.Range(1f, 2f));
                    }
                    else if (dist_2_target < 4 && Random.Range(0, 10) > doSkillNum) {
                        beginMoveAwayForTarget(Random.Range(2f, 4f), 7f, Random.Range(0f, 0.3f));
                    }
                    else {
                        beginMoveToTargetYPrefered(Random.Range(1f, 2f), 3, 1f);
                    }
                    break;
                }
                default: {
                    break;
                }
            }
        }

        void rollingAttack() {
            turnToTarget();
            // Clears the move type and both attack flags, so normal moves and attacks stay off for
            // the roll. The attack0 crossfade serves as the wind-up.
            this.m_moveType = MonsterMoveType.None;
            this.doAttack = false;
            this.doSkill = false;
            isRolling = true;
            isPreparing = true;
            rollingAttackTimer = rollingDurationDefalut;
            rollingAttackDone = false;
            rollingAttackEndDone = false;
            isHit = false;

            smokerTimer = 0;
            rollingAttackEnding = "skillC";
            rollingEndShiftRate = 0.3f;
            monsterAnim.animator.CrossFade("attack0", 0.1f);
        }

        void doRollingAttackMove() {
            if (isPreparing) {
                doRollingPrepare();
                return;
            }
            doRollingHardValue();
            if (!isRolling) return;
            rollingAttackTimer -= Time.deltaTime;

            // Timeline with rollingDurationDefalut 2: from 2 down to 0 the monster rolls with
            // block checks. Below 0 the ending animation starts once. While the animator is in the
            // ending state, doRollingEnd runs. At -2 the roll is dropped even if the ending never
            // completed.
            if (rollingAttackTimer < 0) {
                if (!rollingAttackDone) {
                    monsterAnim.animator.Play(rollingAttackEnding);
                }
                rollingAttackDone = true;
            }
            else {
                doRollingBlock();
                doRolling();
            }

            if (rollingAttackDone && !monsterAnim.isNotInState(rollingAttackEnding)) {
                doRollingEnd();
            }

            if (rollingAttackTimer < -1.0f * rollingDurationDefalut) {
                isRolling = false;
            }

        }

        void doRollingPrepare() {
            // Leaves preparing once the animator reaches idle. The aim updates only when
            // isTargetOpposite holds for the target's side, and otherwise rollingDir keeps its
            // last value.
            if (!monsterAnim.isNotInState("idle")) {
                isPreparing = false;
            }

            Vector2 dir = attack_target.position - transform.position;
            if (monster.isTargetOpposite(dir.x > 0 ? DIR.Right : DIR.Left)) {
                rollingDir = dir.normalized;
            }
        }

        void doRolling() {
            // Moves only while otherAttack("run") holds.
            bool isOtherAttack = monsterAnim.otherAttack("run");

            if (isOtherAttack) {
                Vector2 dir = attack_target.position - transform.position;
                if (monster.isTargetOpposite(dir.x > 0 ? DIR.Right : DIR.Left)) {
                    // The y part is clamped to plus or minus rollingAttackSteering while x keeps
                    // its prepared value, and the vector is not renormalized. For example, with
                    // 0.3 and a target 2 units below, y becomes -0.3.
                    rollingDir.y = Mathf.Abs(dir.y) > rollingAttackSteering ? Mathf.Sign(dir.y) * rollingAttackSteering : dir.y;
                }
                Vector2 way = rollingDir * monster.MoveSpeed * rollingSpeedFactor;

                monster.moveHandler.offset_x = way.x;
                monster.moveHandler.offset_y = way.y;

                smokerTimer -= Time.deltaTime;
                // Every 0.15 to 0.3 s it spawns a smoke puff and, with isCreateRock, a small stone
                // burst using a count from 4 to 8.
                if (smokerTimer < 0) {
                    smokerTimer = Random.Range(0.15f, 0.3f);
                    monster.BornSmoke(transform.position);
                    if (isCreateRock) {
                        monster.BornSmallStone(transform.position, Random.Range(4, 9), 3);
                    }
                }
            }
        }

        void doRollingEnd() {
            // The roll ends once the ending animation passes rollingEndShiftRate of its length.
            // Until then the monster slides at a fifth of the roll speed.
            if (monsterAnim.animator.GetCurrentAnimatorStateInfo(0).normalizedTime > rollingEndShiftRate) {
                rollingAttackEndDone = true;
            }

            if (rollingAttackEndDone) {
                isRolling = false;

                // Rests after the ending: at or below 30% HP, 3 to 4 s after skillC and 2 to 3 s
                // after skillB. Above 30%, 2 to 3 s after skillC and exactly 1 s after skillB.
                if (monster.propertiesInspector.CurrentHp <= monster.propertiesInspector.maxHp * 0.3) {
                    doAttack = false;
                    if (rollingAttackEnding == "skillC") {
                        beginRest(Random.Range(3f, 4f));
                    }
                    else {
                        beginRest(Random.Range(2f, 3f));
                    }
                }
                else {
                    doAttack = false;
                    Debug.LogError(rollingAttackEnding);
                    if (rollingAttackEnding == "skillC") {
                        beginRest(Random.Range(2f, 3f));
                    }
                    else {
                        beginRest(Random.Range(1f, 1f));
                    }
                }
            }
            else {
                Vector2 way = rollingDir * monster.MoveSpeed * rollingSpeedFactor * 0.2f;
                monster.moveHandler.offset_x = way.x;
                monster.moveHandler.offset_y = way.y;

                smokerTimer -= Time.deltaTime;
                if (smokerTimer < 0) {
                    smokerTimer = Random.Range(0.15f, 0.3f);
                    monster.BornSmoke(transform.position);
                    if (isCreateRock) {
                        monster.BornSmallStone(transform.position, 5, 4);
                    }
                }
            }

        }

        void doRollingHardValue() {
            if (isRolling) {
                // Entering any of the three hit states ends the roll, pushes the timer down by a
                // full duration and rests 2 s.
                if (!monsterAnim.isNotInState("beAttackedA") || !monsterAnim.isNotInState("beAttackedB") || !monsterAnim.isNotInState("beKnockedDown")) {
                    isRolling = false;
                    this.doAttack = false;
                    rollingAttackTimer -= rollingDurationDefalut;

                    beginRest(Random.Range(2f, 2f));
                }
            }
        }

        void doRollingBlock() {
            // Only checked while the timer is still non-negative. A blocked roll plays beAttackedB
            // and rests 2 to 3 s at or below 30% HP, or 1 to 2 s otherwise.
            if (monster.moveHandler.isBlock()) {
                monsterAnim.animator.CrossFade("beAttackedB", 0.1f);
                isRolling = false;
                rollingAttackTimer -= rollingDurationDefalut;

                if (monster.propertiesInspector.CurrentHp <= monster.propertiesInspector.maxHp * 0.3) {
                    doAttack = false;
                    beginRest(Random.Range(2f, 3f));
                }
                else {
                    beginRest(Random.Range(1f, 2f));
                }
            }
        }
    }

}
