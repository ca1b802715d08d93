/*
 * Controls an archer that keeps its distance by circling or backing off from the target, and
 * shoots when roughly level with it. isScreenBullet flips after every shot, so shots alternate
 * between a strict 0.2 and a loose 1.0 height window.
 */
using Photon;
using UnityEngine;

namespace Solvenex
{
    public class AI_ForgottenSoldier_Bow : AI_ForgottenSoldier_Basic
    {
        bool isScreenBullet = false;

        public AI_ForgottenSoldier_Bow()
        {
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            // Searches 10 units with no target and 15 once engaged.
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

            if (MyAI.MoveNothing == m_moveType)
            {
                int r = Random.Range(0, 10);

                // r == 0 is tested first, so the 10% rest can happen even when the target is
                // close. Otherwise it retreats under 3 units, circles for r 1–5, and uses the
                // one-sided orbit for r 6–9.
                if (r == 0)
                {
                    beginRest(Random.Range(0.2f, 1.5f));
                }
                else if (dist_2_target < 3f)
                {
                    beginMoveAwayTargetXAwayYNear(2f);
                }
                else if (r < 6)
                {
                    beginMoveAroundTargetThreeWay(5f, 6f, 8f);
                }
                else
                {
                    beginMoveAroundForTargetOneSideAnotherWay(5, 5.5f, 0.12f);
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

            bool flag = false;

            if (isScreenBullet && diff_y_abs < 1f)
            {
                flag = true;
            }
            else if (diff_y_abs < 0.2f)
            {
                flag = true;
            }

            // The target must also be more than 1 unit away, so a hero right on top of the archer
            // is not shot.
            if (dist_2_target > 1 &&
                dist_2_target < monster.AttackDis &&
                flag &&
                doAttack &&
                monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();
                isScreenBullet = !isScreenBullet;
                monsterAnim.attack0();

                // 30% chance of a rest after shooting.
                if (Random.Range(0, 10) < 3)
                {
                    beginRest(Random.Range(0.2f, 1.5f));
                }
            }
        }
    }
}
