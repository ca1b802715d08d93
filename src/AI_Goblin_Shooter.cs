/*
 * Runs a shooter goblin that circles its target and fires when in range. Its vertical tolerance
 * alternates between 1 and 0.2 after each shot. Each shot is followed by a 30% chance to retreat,
 * and otherwise a short rest.
 */
using System;
using UnityEngine;

using OPS.Obfuscator.Attribute;
namespace Solvenex
{
    public class AI_Goblin_Shooter : MonsterAI
    {
        /// <summary>
        /// Starts true, so the first shot may be taken up to 1 off-row. The next needs under 0.2,
        /// and so on alternately.
        /// </summary>
        private bool isScreenBullet = true;

        protected override void Start()
        {
            base.Start();
            attack_rate = 2;
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 7);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15);
            }
        }

        protected override void move()
        {
            base.move();
            if (MonsterMoveType.Stand == m_moveType)
            {
                // Values 0 and 1 (20%) rest. All other values circle the target.
                if (UnityEngine.Random.Range(0, 10) < 2)
                {
                    beginRest(UnityEngine.Random.Range(0.5f, 1.5f));
                }
                else
                {
                    beginMoveAroundTargetThreeWay(4, 6, 9);
                }
            }

            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(1);
            }
        }

        protected override void attack()
        {
            base.attack();
            
            bool is_same_row = false;
            if (isScreenBullet
                && diff_y_abs < 1)
            {
                is_same_row = true;
            }
            else if(diff_y_abs < 0.2f)
            {
                is_same_row = true;
            }

            if(dist_2_target < monster.AttackDis
                && is_same_row
                && doAttack
                && monsterAnim.isCanAtk())
            {
                doAttack = false;
                monsterAnim.attack0();

                turnToTarget();
                isScreenBullet = !isScreenBullet;
                if (UnityEngine.Random.Range(0, 100) < 30)
                {
                    // The retreat length uses the float overload, 0.5 to 3. The int range 3 to 8
                    // excludes 8, so it yields 3 to 7.
                    beginMoveAwayForTarget(UnityEngine.Random.Range(0.5f, 3), UnityEngine.Random.Range(3, 8), 0.15f);
                }
                else
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1f));
                }
            }
        }
    }
}
