/*
 * Controls a dismounted rider skull that searches for the nearest hero within 10 units, or 18 once
 * a target is held. When no movement is active, move rests or walks toward the target in one of
 * two ways, and block movement takes over whenever the move handler reports a block. attack faces
 * a level target within AttackDis, plays one of two swings at even odds, then rests briefly.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Skull_Rider_Self : AI_Skull_Basic
    {
        protected override void Start()
        {
            base.Start();
        }

        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target) {
                attack_target = MyAI.getNearestTransform (hero_layer.transform, this.transform, 10f);
            } else {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 18f);
            }
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None) {
                // A 0 rests (10%), 1 to 4 take the three-way approach (40%), and 5 to 9 walk in
                // preferring y (50%).
                int rand = Random.Range (0, 10);
                if (rand == 0) {
                    beginRest (Random.Range(0.2f, 1.5f));
                } else if (rand < 5) {
                    beginMoveToTargetThreeWay (3f, 2.5f);
                } else {
                    beginMoveToTargetYPrefered (3f, 5, 1.2f);
                }
            }
            if (monster.moveHandler.isBlock()) {
                beginBlockMove (2f);
            }
        }

        protected override void attack()
        {
            base.attack();
            // The target must be within AttackDis and less than 0.2 apart in y.
            if ((dist_2_target < monster.AttackDis && diff_y_abs < 0.2f) && doAttack && monsterAnim.isCanAtk()) {
                doAttack = false;
                turnToTarget();
                int rand = Random.Range (0, 10);
                if (rand < 5) {
                    monsterAnim.attack0 ();
                } else {
                    monsterAnim.attack1 ();
                }
                beginRest (Random.Range (0.2f, 1f));
            }
        }
    }
}
