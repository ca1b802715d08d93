/*
 * Controls a warrior skull that searches for the nearest hero within 8 units, or 18 once a target
 * is held. When no movement is active, move chooses from a single roll between resting, walking
 * in, a three-way approach, backing off or circling, depending on whether the target is beyond 2
 * units. attack turns to face a level target within AttackDis and picks between two swings and a
 * skill, then always rests briefly.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Skull_BronzeWarrior : AI_Skull_Basic
    {
        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target) {
                attack_target = MyAI.getNearestTransform (hero_layer.transform, this.transform, 8f);
            } else {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 18f);
            }
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None) {
                // A 0 rests. Beyond 2 units, 1 to 5 walk in and 6 to 9 take the three-way
                // approach. Within 2 units, 1 to 3 back away, 4 to 7 circle, and 8 to 9 rest.
                int rand = Random.Range (0, 10);
                if (rand == 0) {
                    beginRest (Random.Range(0.5f, 1.5f));
                } else if (dist_2_target > 2f) {
                    if (rand < 6) {
                        beginMoveToTargetYPrefered (4f, 5, 1.2f);
                    } else {
                        beginMoveToTargetThreeWay (6f, 2.5f);
                    }
                } else {
                    if (rand < 4) {
                        beginMoveAwayForTarget (Random.Range (1f, 2f), 4f, 0.2f);
                    } else if (rand < 8) {
                        beginMoveToAround (Random.Range (0.5f, 2f), 4f, 3f);
                    } else {
                        beginRest (Random.Range (0.5f, 1f));
                    }
                }
            }
            if (monster.moveHandler.isBlock()) {
                beginBlockMove (2f);
            }
        }

        protected override void attack()
        {
            base.attack();
            if ((dist_2_target < monster.AttackDis && diff_y_abs < 0.3f) && doAttack && monsterAnim.isCanAtk()) {
                doAttack = false;
                turnToTarget();
                // Rolls 0 to 2 play attack0 (30%), 3 to 7 play attack1 (50%), and 8 to 9 play the
                // skill (20%).
                int rand = Random.Range (0, 10);
                if (rand < 3) {
                    monsterAnim.attack0 ();
                } else if (rand < 8) {
                    monsterAnim.attack1 ();
                } else {
                    monsterAnim.skill ();
                }
                beginRest (Random.Range (0.2f, 1f));
            }
        }
    }
}
