/*
 * Drives a basic skull monster, with each override running the shared skull behaviour first and
 * then adding its own choice. resetTarget searches for the nearest hero within 10 units when no
 * target is held, or within 15 once one is held, so a held target is kept over a wider range. move
 * picks a rest or a three-way approach whenever no movement is active. attack swings only at a
 * target that is level with it and not too close horizontally.
 */
using UnityEngine;
namespace Solvenex
{
    public class AI_Skull : AI_Skull_Basic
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
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 15f);
            }
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None) {
                if (Random.Range(0, 10) == 0) {
                    beginRest (Random.Range(0.2f, 1.5f));
                } else {
                    beginMoveToTargetThreeWay (3f, 2.5f);
                }
            }
            if (monster.moveHandler.isBlock()) {
                beginBlockMove (2f);
            }
        }

        protected override void attack()
        {
            base.attack();
            // The target must be within AttackDis, less than 0.2 apart in y, and more than half of
            // AttackDis apart in x; for example, with AttackDis 2 the horizontal gap must exceed
            // 1.
            if((dist_2_target < monster.AttackDis && diff_y_abs < 0.2f) && (diff_x_abs > monster.AttackDis / 2f) && doAttack && monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();
                int rate = Random.Range(0,10);
                // attack1 is chosen 70% of the time, and only when the target is closer than 1.1;
                // every other case plays attack0.
                if (rate < 7 && dist_2_target < 1.1f) {
                    monsterAnim.attack1 ();
                } else {
                    monsterAnim.attack0 ();
                }

                // A roll of 0 to 19 out of 0 to 99 (20%) backs away after the swing; otherwise the
                // monster rests briefly.
                if (Random.Range (0, 100) < 20) {
                    beginMoveAwayForTarget (Random.Range (1f, 3f), Random.Range (2f, 5f), 0.12f);
                } else {
                    beginRest (Random.Range (0.2f, 1f));
                }
            }
        }
    }
}
