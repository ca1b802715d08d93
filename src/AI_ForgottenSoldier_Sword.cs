/*
 * Picks sword attacks for a melee soldier. When idle it mostly approaches the target, and inside
 * its attack band it chooses between two swings by distance and chance.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_ForgottenSoldier_Sword : AI_ForgottenSoldier_Basic
    {
        public AI_ForgottenSoldier_Sword()
        {
        }

        /// <summary>
        /// Target search: 10 units with no target, 15 once one exists.
        /// </summary>
        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 10);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15);
            }
        }

        protected override void move()
        {
            base.move();

            // New moves only when idle: 10% rest, otherwise approach.
            if (MyAI.MoveNothing == m_moveType)
            {
                if (Random.Range(0, 10) == 0)
                {
                    beginRest(Random.Range(0.2f, 1.5f));
                }
                else
                {
                    beginMoveToTargetThreeWay(3, 2.5f);
                }
            }

            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2f);
            }
        }

        protected override void attack()
        {
            base.attack();

            // Attack band example: AttackDis 2 needs a distance under 2, a height gap under 0.2
            // and a horizontal gap over 1.
            if (dist_2_target < monster.AttackDis &&
                diff_y_abs < 0.2f &&
                diff_x_abs > monster.AttackDis / 2 &&
                doAttack &&
                monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();

                int r = Random.Range(0, 10);

                // attack1 needs r 0–6 (70%) and a distance under 0.85 × AttackDis, which is 1.7 in
                // that example; otherwise attack0.
                if (r < 7 && dist_2_target < monster.AttackDis * 0.85f)
                {
                    monsterAnim.attack1();
                }
                else
                {
                    monsterAnim.attack0();
                }

                // 20% chance to back off afterwards, otherwise a rest of 0.2 to 1 s.
                if (Random.Range(0, 100) < 20)
                {
                    beginMoveAwayForTarget(Random.Range(1f, 3f), Random.Range(2f, 5f), 0.12f);
                }
                else
                {
                    beginRest(Random.Range(0.2f, 1f));
                }
            }
        }
    }
}
