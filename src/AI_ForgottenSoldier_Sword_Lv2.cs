/*
 * Sword soldier AI with a third swing. Target search and idle movement match the plain sword
 * soldier; only the attack choice differs.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_ForgottenSoldier_Sword_Lv2 : AI_ForgottenSoldier_Basic
    {
        public AI_ForgottenSoldier_Sword_Lv2()
        {
        }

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

            // Only when no move is running: 10% rest, otherwise the three-way approach.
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

            // Same band as the plain sword: within AttackDis, height gap under 0.2, horizontal gap
            // over half AttackDis.
            if (dist_2_target < monster.AttackDis &&
                diff_y_abs < 0.2f &&
                diff_x_abs > monster.AttackDis / 2 &&
                doAttack &&
                monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();

                int r = Random.Range(0, 10);

                // Under 0.85 × AttackDis the odds are 40% attack1, 10% attack2 (r = 4) and 50%
                // attack0. Farther away, r 0–4 all fall to attack2, giving 50% attack2 and 50%
                // attack0.
                if (r < 4 && dist_2_target < monster.AttackDis * 0.85f)
                {
                    monsterAnim.attack1();
                }
                else if (r < 5)
                {
                    monsterAnim.attack2();
                }
                else
                {
                    monsterAnim.attack0();
                }

                // 20% chance to back off, otherwise a rest of 0.2 to 1 s.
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
