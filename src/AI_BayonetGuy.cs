/*
 * Drives a monster that starts dormant, wakes when a hero comes near, then wanders and chooses
 * among three attacks by how far away its target is. Update runs only on the owning client. Each
 * frame it counts down the two attack cooldowns, checks whether a dormant monster should wake, and
 * then calls SyncDashInfo. attack() tests distance bands built from monster.AttackDis in a fixed
 * order, and the two timed attacks restart their own cooldown when chosen. SyncDashInfo steers the
 * dash toward the target and sends the dash direction to other clients once per dash.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex {
    public class AI_BayonetGuy : MonsterAI {

        /// <summary>
        /// Cooldown lengths: attack0 and attack2 copy these into their timers each time they fire.
        /// </summary>
        private float _attack0_interval = 4f;
        private float _attack2_interval = 6f;

        /// <summary>
        /// Both timers start at 0, so the timed attacks are ready at once. Update lowers a timer
        /// only while it is positive, and attack() accepts a timer at or below zero as ready.
        /// </summary>
        private float _attack0_timer;
        private float _attack2_timer;

        /// <summary>
        /// Set on every frame without a dash and cleared after the first direction RPC of a dash,
        /// so other clients get the direction once for each dash that follows a non-dash frame.
        /// </summary>
        private bool _sync_dash_info_flag;

        protected override void resetTarget() {
            base.resetTarget();
            // The search radius is 10 while there is no target and 15 when re-picking with a
            // target already held.
            if (null == this.attack_target) {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 10);
            }
            else {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15);
            }
        }

        protected override void move() {
            base.move();
            switch (m_moveType) {
                case MonsterMoveType.None: {
                    // tmp_rand runs from 0 to 9, and values 0 and 1 (20%) rest. Otherwise distance
                    // decides first: an x gap over 3 approaches, and a distance under 1.2 backs
                    // off. Only between those limits does the roll choose, with 2 to 7 taking the
                    // three-way approach and 8 or 9 moving away.
                    int tmp_rand = Random.Range(0, 10);
                    if (tmp_rand < 2) {
                        beginRest(Random.Range(1f, 1.5f));
                        break;
                    }
                    if (diff_x_abs > 3f) {
                        beginMoveToTargetYPrefered(5f, 2, 3f);
                    }
                    else if (dist_2_target < 1.2f) {
                        beginMoveAwayTargetXAwayYNear(Random.Range(0.5f, 2f));
                    }
                    else if (tmp_rand < 8) {
                        beginMoveToTargetThreeWay(3f, 2.5f);
                    }
                    else {
                        beginMoveAwayForTarget(2f, 7, Random.Range(-0.1f, 0.1f));
                    }
                    break;
                }

            }
            // Checked after the switch, so a blocked monster switches to the block move whatever
            // was just chosen.
            if (monster.moveHandler.isBlock()) {
                beginBlockMove(2);
            }
        }

        protected override void Start() {
            base.Start();
            // The animator is held in unactivated, and Update reads that state as dormant until
            // discoverTarget plays born.
            monsterAnim.unactivated();
        }

        protected override void Update() {
            // Non-owners skip everything, including the base AI and both cooldowns.
            if (!this.monster.IsOwner) {
                return;
            }

            base.Update();



            if (_attack0_timer > 0) {
                _attack0_timer -= Time.deltaTime;
            }

            if (_attack2_timer > 0) {
                _attack2_timer -= Time.deltaTime;
            }

            // isNotInState returns false here while the animator is in unactivated. Any hero
            // within 8 units on x, whatever the y gap, triggers discoverTarget, and the break
            // limits it to one call per frame.
            if (!monsterAnim.isNotInState("unactivated")) {
                foreach (Transform item in ddSystem.stageCtrl.cur_stage.hero_layer) {
                    if (Mathf.Abs(item.transform.position.x - transform.position.x) < 8f) {
                        discoverTarget();
                        break;
                    }
                }
            }

            SyncDashInfo();
        }

        protected override void discoverTarget() {
            // With no attack_target the monster stays unactivated, and Update tries again on a
            // later frame.
            if (this.attack_target == null) {
                return;
            }

            base.discoverTarget();
            reset_target_time = 1f;
            monsterAnim.born();
        }

        protected override void attack() {
            base.attack();
            if (doAttack && monsterAnim.isCanAtk()) {
                // Example with AttackDis 2: attack0 covers distances 2.4 to 3.6 when its cooldown
                // is ready. attack1 covers distances under 2 with a y gap under 0.2 and an x gap
                // over 1. attack2 covers 2.4 to 4.4 when ready. Because the order is fixed,
                // attack0 wins inside 2.4 to 3.6 whenever both cooldowns are ready.
                if (dist_2_target < monster.AttackDis * 1.8f
                    && dist_2_target > monster.AttackDis * 1.2f
                    && _attack0_timer <= 0) {
                    this.doAttack = false;
                    turnToTarget();
                    monsterAnim.attack0();
                    this._attack0_timer = _attack0_interval;

                    // There is a 30% chance to back away after attack0 and a short rest otherwise.
                    // attack1 and attack2 below back away 15% of the time.
                    if (UnityEngine.Random.Range(0, 100) < 30) {
                        beginMoveAwayForTarget(UnityEngine.Random.Range(1f, 3f),
                                                 UnityEngine.Random.Range(2f, 5f), 0.12f);
                    }
                    else {
                        beginRest(UnityEngine.Random.Range(0.2f, 1f));
                    }


                }
                else if (dist_2_target < monster.AttackDis
                    && diff_y_abs < 0.2f
                    && diff_x_abs > monster.AttackDis / 2) {

                    this.doAttack = false;
                    turnToTarget();
                    monsterAnim.attack1();

                    if (UnityEngine.Random.Range(0, 100) < 15) {
                        beginMoveAwayForTarget(UnityEngine.Random.Range(1f, 3f),
                                                 UnityEngine.Random.Range(2f, 5f), 0.12f);
                    }
                    else {
                        beginRest(UnityEngine.Random.Range(0.2f, 1f));
                    }
                }
                else if (dist_2_target < monster.AttackDis * 2.2f
                    && dist_2_target > monster.AttackDis * 1.2f
                    && _attack2_timer <= 0) {
                    doAttack = false;
                    turnToTarget();
                    monsterAnim.attack2();
                    _attack2_timer = _attack2_interval;
                    if (UnityEngine.Random.Range(0, 100) < 15) {
                        beginMoveAwayForTarget(UnityEngine.Random.Range(1f, 3f),
                                                 UnityEngine.Random.Range(2f, 5f), 0.12f);
                    }
                    else {
                        beginRest(UnityEngine.Random.Range(0.2f, 1f));
                    }
                }
            }
        }

        private void SyncDashInfo() {
            // While dashing toward a target more than 1 unit away by DistanceYHalf, the direction
            // doubles the vertical offset and forces the horizontal part onto the facing side. For
            // example, an offset of (-3, 1) with getDir() giving 1 becomes (3, 2), which
            // normalizes to about (0.83, 0.55).
            if (monster.isDashFont) {
                if (attack_target != null) {
                    float distance = MyMath.DistanceYHalf(attack_target.position, transform.position);
                    if (distance > 1f) {
                        Vector2 dash_dir = attack_target.position - transform.position;
                        dash_dir.y *= 2.0f;
                        monster.dash_dir = new Vector2(monster.getDir() * Mathf.Abs(dash_dir.x), dash_dir.y).normalized;
                    }
                    else {
                        // Within 1 unit the dash front speed drops to zero. The RPC goes out only
                        // when the speed was nonzero, so others are told once.
                        if (monster.dashFront_speed != 0f) {
                            photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, 0f);
                        }
                        monster.dashFront_speed = 0f;
                    }
                }
                else {
                    // Without a target the dash runs straight along the facing direction.
                    monster.dash_dir = new Vector2((float)monster.getDir(), 0f);
                }

                if (_sync_dash_info_flag) {
                    _sync_dash_info_flag = false;
                    monster.photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
                }
            }
            else {
                _sync_dash_info_flag = true;
            }
        }
    }
}
