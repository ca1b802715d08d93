/*
 * Drives a ranged mage enemy that keeps away from close heroes and picks between three attacks on
 * separate cooldowns: a triple shot, a single shot and an arcing fireball. attack() ticks both
 * cooldowns and then tries them in priority order, each within its own distance and height band.
 * Shots store the target's NetId on Extra_DamageObject before the animation plays, and
 * ShootFireBullet spawns projectiles at per-shot offsets. The fireball is aimed at the target's
 * "shadow" point and broadcast by RPC, so every client spawns the effect with damage taken from
 * the second attack entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex {
    public class AI_ForgottenMage_Red : MonsterAI {
        /// <summary>
        /// Name looked up in effectsMgr to get the fireball effect object.
        /// </summary>
        public string fireBallEffectName;

        public float tripleShootCD = 10;
        /// <summary>
        /// Spawn offsets indexed by the shot number; indexes past the end use the last entry.
        /// </summary>
        public List<Vector3> tripleShootOffset = new List<Vector3>();
        private Extra_DamageObject extraDamageObj;
        private float tripleShootTimer;

        public float fireballCD = 10;
        private float fireballTimer;
        protected override void Start() {
            base.Start();
            this.extraDamageObj = this.GetComponent<Extra_DamageObject>();
        }

        /// <summary>
        /// A newly acquired target delays the fireball by setting its timer to 3 s; an existing
        /// target may change to a random discovered hero within 15.
        /// </summary>
        protected override void resetTarget() {
            base.resetTarget();
            if (null == attack_target) {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 9);
                fireballTimer = 3;
            } else {
                Transform tt = MyAI.getRandomTransformDiscovered(hero_layer.transform, this.transform, 15);
                if (null != tt) {
                    attack_target = tt;
                }
            }
        }
        protected override void discoverTarget() {
            base.discoverTarget();
            // After discovering a target, reset_target_time is set to 3.
            reset_target_time = 3;
        }

        protected override void move() {
            base.move();

            // rate 0–1 rests. A muzzy target beyond 2.5 is approached; within 3.5 the mage backs
            // off on x while closing on y; rate 2–5 approaches, and the rest circle.
            if (m_moveType == ActionType.shift) {
                int rate = Random.Range(0, 10);
                if (rate < 2) {
                    beginRest(Random.Range(0.5f, 1.5f));
                } else if (isTargetMuzzy && dist_2_target > 2.5f) {
                    beginMoveToTargetYPrefered(2f, 10, 2.5f);
                } else if (dist_2_target < 3.5f) {
                    beginMoveAwayTargetXAwayYNear(2f);
                } else if (rate < 6) {
                    beginMoveToTargetYPrefered(3, 5, 2f);
                } else { //绕圈
                    beginMoveAroundForTargetOneSideAnotherWay(4, 5, 0.12f);
                }
            }

            if (this.monster.moveHandler.isBlock()) {
                beginBlockMove(2);
            }
        }
        protected override void attack() {
            base.attack();
            // Both timers tick before the early return, so they run even while no attack is
            // possible, and they stop at zero or just below it.
            tripleShootTimer -= tripleShootTimer > 0 ? Time.deltaTime : 0;
            fireballTimer -= fireballTimer > 0 ? Time.deltaTime : 0;
            if (!doAttack || !monsterAnim.isCanAtk()) {
                return;
            }

            // With AttackDis 5: the triple shot needs 2–5 units with |dy| < 0.25. The fireball
            // needs 2.5–6 with |dy| < 1.5, or 0.75–6 with 1 < |dy| < 4 and |dx| > 1.5. The single
            // shot needs under 5 with |dy| < 0.2.
            if (tripleShootTimer <= 0 &&//cd
                dist_2_target < monster.AttackDis &&
                dist_2_target > monster.AttackDis * 0.4f &&
                diff_y_abs < .25f) {
                TripleShoot();
            } else if (//火球，远距离丢
                fireballTimer <= 0 && //CD ok
                ((dist_2_target > monster.AttackDis * .5f &&
                dist_2_target < monster.AttackDis * 1.2f &&
                diff_y_abs < 1.5f) ||
                (dist_2_target > monster.AttackDis * .15f &&
                dist_2_target < monster.AttackDis * 1.2f &&
                diff_y_abs > 1 && diff_y_abs < 4 && diff_x_abs > 1.5f))) {
                SkillFireBall();
            } else if (dist_2_target < monster.AttackDis && diff_y_abs < .2f) {//近战
                Shoot();
            }
        }

        void Shoot() {
            if (!attack_target) {
                beginRest(Random.Range(0.5f, 2f));
                return;
            }
            // A target without a Creature component gets a rest instead of a shot.
            Creature c = attack_target.GetComponent<Creature>();
            if (!c) {//被代理人离开场景
                beginRest(Random.Range(0.5f, 2f));
                return;
            }

            doAttack = false;
            turnToTarget();

            // The target's NetId is stored before attack2 starts, so the projectile from this
            // animation uses it.
            extraDamageObj.ExtraObj_Attack_id = c.NetId;
            monsterAnim.attack2();
            beginRest(Random.Range(0.5f, 2f));
        }

        /// <summary>
        /// Same checks as Shoot, but plays attack0 and restarts the triple-shot cooldown with a
        /// longer rest.
        /// </summary>
        void TripleShoot() { //三连射
            if (!attack_target) {
                beginRest(Random.Range(0.5f, 2f));
                return;
            }
            Creature c = attack_target.GetComponent<Creature>();
            if (!c) {//被代理人离开场景
                beginRest(Random.Range(0.5f, 2f));
                return;
            }

            doAttack = false;
            turnToTarget();

            extraDamageObj.ExtraObj_Attack_id = c.NetId;
            monsterAnim.attack0();
            tripleShootTimer = tripleShootCD;
            beginRest(Random.Range(1.5f, 2f));
        }

        void ShootFireBullet(int fireballSet) {
            if (null == extraDamageObj) {
                return;
            }
            Vector3 offset = Vector3.zero;
            if (tripleShootOffset.Count > 0) {
                // Index clamped to the last offset; e.g. 3 offsets and fireballSet 5 use index 2,
                // and an empty list gives a zero offset. z is always 0.
                offset = tripleShootOffset[fireballSet > tripleShootOffset.Count - 1 ? tripleShootOffset.Count - 1 : fireballSet];
            }
            extraDamageObj.bornExtraDamageObj(Creature.CreatureType.Enemy, new Vector3(offset.x, offset.y, 0));
        }
        /// <summary>
        /// Cooldown, animation and rest apply locally even without ddSystem; only the broadcast
        /// needs it.
        /// </summary>
        void SkillFireBall() {
            doAttack = false;
            turnToTarget();
            monsterAnim.attack1();
            fireballTimer = fireballCD;
            beginRest(Random.Range(2f, 3f));
            if (null==ddSystem) { return; }
            Transform attack_target_shadow = attack_target.Find("shadow");
            Vector3 targetPos = attack_target_shadow.position;
            DDSystem.FuncRpcVector3 funcSkillFireBall_Event = new DDSystem.FuncRpcVector3(SkillFireBall_Event);
            ddSystem.CallRpcByViewID(PhotonTargets.All, funcSkillFireBall_Event, monster.photonView.viewID, new object[] { targetPos });
        }

        /// <summary>
        /// Runs on every client. The effect starts at the mage; damage is floor(attack ×
        /// Attack_Data[1].damage_factor), e.g. 37 × 1.5 gives 55, and nothing is configured unless
        /// at least two attack entries exist.
        /// </summary>
        void SkillFireBall_Event(Vector3 targetPos) {
            GameObject go = ddSystem.effectsMgr.getEffectByName(fireBallEffectName);
            if (go != null) {
                go.transform.position = this.transform.position;
                Effect_Fireball ef = go.GetComponent<Effect_Fireball>();
                if (monster.monsterData.Attack_Data.Count > 1) {
                    MonsterData.ActionData actionData = monster.monsterData.Attack_Data[1];
                    if (ef != null) {
                        ef.SetFireballInfo(this.transform, targetPos,
                                Mathf.FloorToInt(monster.propertiesInspector.attack * actionData.damage_factor),
                                    actionData.hardValue);
                    }
                }
            }
        }
    }
}
