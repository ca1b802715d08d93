/*
 * Runs a ranged goblin mage. It looks for a hero within 8, then keeps tracking the nearest hero
 * within 20. A flag flips after every shot, so each shot alternates the vertical tolerance for the
 * next one, and some shots are followed by a short rest.
 */
using System;
using UnityEngine;

using OPS.Obfuscator.Attribute;
namespace Solvenex
{
    public class AI_Goblin_Mage : MonsterAI
    {
        /// <summary>
        /// Starts false, so the first shot needs a vertical gap under 0.2. The next shot allows up
        /// to 0.8, and so on alternately.
        /// </summary>
        bool isScreenBullet = false;
        
        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 8);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 20);
            }
        }

        protected override void move()
        {
            base.move();
            if (MonsterMoveType.Stand == m_moveType)
            {
                // A value of 0 (10%) rests. A value of 1 (10%) moves to the target's other side.
                // All other values (80%) circle on one side.
                int move_idx = UnityEngine.Random.Range(0, 10);
                if (move_idx == 0)
                {
                    beginRest(UnityEngine.Random.Range(0.5f, 1.5f));
                }
                else if (move_idx == 1)
                {
                    beginMoveAroundForTargetAnotherSide(5, 6, 0.2f);
                }
                else
                {
                    beginMoveAroundForTargetOneSideAnotherWay(3, 6, 0.2f);
                }
            }

            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2);
            }
        }

        protected override void attack()
        {
            base.attack();

            bool is_same_row = false;
            if (isScreenBullet
                && diff_y_abs < 0.8f)
            {
                is_same_row = true;
            }
            else if (diff_y_abs < 0.2f)
            {
                is_same_row = true;
            }

            if (dist_2_target < monster.AttackDis
                && is_same_row
                && doAttack
                && monsterAnim.isCanAtk())
            {
                doAttack = false;
                monsterAnim.attack0();

                turnToTarget();
                isScreenBullet = !isScreenBullet;

                // 30% of shots are followed by a 0.3 to 1 s rest.
                if (UnityEngine.Random.Range(0, 100) < 30)
                {
                    beginRest(UnityEngine.Random.Range(0.3f, 1f));
                }
            }
        }
    }
}
