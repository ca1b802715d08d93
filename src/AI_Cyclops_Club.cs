/*
 * Cyclops that approaches its target three ways or rests, and chooses between a skill swing
 * (attack1) and a normal swing (attack0) by reach and facing. Start enables doSkill, so the first
 * chance in range goes to the skill. The soul erosion animation event spawns an extra damage
 * object through Extra_DamageObject, but only while m_isSoulErosion is set.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex {
    public class AI_Cyclops_Club : AI_Cyclops_Basic {

        private Extra_DamageObject extra_damageObject;

        protected override void Start() {
            base.Start();
            doSkill = true;
            extra_damageObject = GetComponent<Extra_DamageObject>();
        }

        protected override void resetTarget() {
            base.resetTarget();
            if (null == this.attack_target) {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 9);
            }
            else {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15);
            }
        }

        protected override void move() {
            base.move();
            switch (m_moveType) {
                case MonsterMoveType.None: {
                    int tmp_rand = Random.Range(0, 10);
                    // One roll in ten rests for 0.2 to 1.5 s, and every other roll approaches with
                    // beginMoveToTargetThreeWay.
                    if (tmp_rand == 0) {
                        beginRest(Random.Range(0.2f, 1.5f));
                    }
                    else {
                        beginMoveToTargetThreeWay(3f, 2.5f);
                    }
                    break;
                }
            }
            if (monster.moveHandler.isBlock()) {
                beginBlockMove(2);
            }
        }

        protected override void attack() {
            base.attack();

            // The skill reaches AttackDis + 1 and needs the target on the facing side, meaning
            // diff_x times getDir() is positive. With AttackDis 2 it allows distances under 3 with
            // an x gap over 1.6, while the normal swing needs under 2 with an x gap over 1.
            if (doSkill
                && dist_2_target < monster.AttackDis + 1f
                && diff_y_abs < 0.2f
                && diff_x_abs > monster.AttackDis * 0.8f
                && diff_x * monster.getDir() > 0f
                && monsterAnim.isCanAtk()
            ) {
                doSkill = false;
                turnToTarget();
                monsterAnim.attack1();
                beginRest(Random.Range(0.3f, 1f));

            }
            else if (doAttack
                && dist_2_target < monster.AttackDis
                && diff_y_abs < 0.2f
                && diff_x_abs > monster.AttackDis / 2
                && monsterAnim.isCanAtk()) {

                doAttack = false;
                turnToTarget();
                monsterAnim.attack0();
                if (Random.Range(0, 100) < 20) {
                    beginMoveAwayForTarget(Random.Range(1f, 3f),
                                             Random.Range(2f, 5f), 0.12f);
                }
                else {
                    beginRest(Random.Range(0.2f, 1f));
                }
            }
        }

        [DoNotRename]
        public void SoulErosionAtkBronExtraObject() {
            if (m_isSoulErosion) {
                extra_damageObject.bornExtraDamageObj(Creature.CreatureType.Enemy);
            }
        }
    }

}
