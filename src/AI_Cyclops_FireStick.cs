/*
 * Cyclops that circles its target instead of closing straight in. After discovery it re-picks
 * every 2 from heroes it has discovered within 5. It fires attack0 when level and more than 2
 * units apart on x, and attack1 as a skill when under 2 units away.
 */
using UnityEngine;

namespace Solvenex {
    public class AI_Cyclops_FireStick : AI_Cyclops_Basic {
        protected override void resetTarget() {
            base.resetTarget();
            if (null == this.attack_target) {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 9);
            }
            else {
                // A non-null random discovered hero within 5 replaces the target, and null keeps
                // the current one.
                Transform temp = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 5);
                if (null != temp) {
                    attack_target = temp;
                }
            }
        }

        protected override void discoverTarget() {
            base.discoverTarget();
            reset_target_time = 2f;
        }

        protected override void move() {
            base.move();
            switch (m_moveType) {
                case MonsterMoveType.None: {
                    // 10% rest, 10% circle to the other side of the target, and 80% circle one
                    // side the other way.
                    int tmp_rand = Random.Range(0, 10);
                    if (tmp_rand == 0) {
                        beginRest(Random.Range(0.5f, 1.2f));
                    }
                    else if (tmp_rand == 1) {
                        beginMoveAroundForTargetAnotherSide(4f, 6, 0.2f);
                    }
                    else {
                        beginMoveAroundForTargetOneSideAnotherWay(3f, 3, 0.2f);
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

            // attack0 is checked first. The skill fires only when attack0's range test fails, and
            // just 40% of attack0 uses are followed by a rest.
            if (doAttack
                && dist_2_target < monster.AttackDis
                && diff_y_abs < 0.2f
                && diff_x_abs > 2f
                && monsterAnim.isCanAtk()) {
                doAttack = false;
                monsterAnim.attack0();
                turnToTarget();
                if (Random.Range(0, 100) < 40) {
                    beginRest(Random.Range(0.3f, 1f));
                }
            }
            else if (doSkill
                && dist_2_target < 2f
                && diff_y_abs < 0.2f
                && monsterAnim.isCanAtk()) {
                doSkill = false;
                monsterAnim.attack1();
                turnToTarget();
                beginRest(Random.Range(0.3f, 1f));
            }
        }
    }

}
