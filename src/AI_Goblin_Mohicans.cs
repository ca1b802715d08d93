/*
 * Runs a goblin with two attacks. attack0 is used at mid range within AttackDis, and attack1 is
 * gated by the skill cooldown for targets 2 to 6 away. Both attacks need the target on almost the
 * same row, with a vertical gap under 0.2. Start sets the skill rate and starts a coroutine that
 * writes the damage object's fly distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using OPS.Obfuscator.Attribute;
namespace Solvenex
{
    public class AI_Goblin_Mohicans : MonsterAI
    {
        protected override void Start()
        {
            base.Start();
            // Skill rate for attack1, the path gated by doSkill.
            skill_rate = 3.5f;
            StartCoroutine(delaySetAxeFlyDist());
        }

        /// <summary>
        /// Sets the Extra_DamageObject fly distance to 6 three times, at 2, 4 and 6 seconds after
        /// Start.
        /// </summary>
        IEnumerator delaySetAxeFlyDist()
        {
            yield return new WaitForSeconds(2);
            GetComponent<Extra_DamageObject>().fly_Dist = 6;
            yield return new WaitForSeconds(2);
            GetComponent<Extra_DamageObject>().fly_Dist = 6;
            yield return new WaitForSeconds(2);
            GetComponent<Extra_DamageObject>().fly_Dist = 6;
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 7.5f);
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
                // A value of 0 (10%) rests. Values 1 to 3 (30%) use the three-way approach. Values
                // 4 to 9 (60%) approach preferring the target's row.
                int move_idx = UnityEngine.Random.Range(0, 10);
                if (move_idx == 0)
                {
                    beginRest(UnityEngine.Random.Range(0.5f, 1.5f));
                }
                else if (move_idx < 4)
                {
                    beginMoveToTargetThreeWay(5, 2.5f);
                }
                else
                {
                    beginMoveToTargetYPrefered(3, 10, 1.2f);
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
            if (dist_2_target < monster.AttackDis
                && diff_y_abs < 0.2f
                && diff_x_abs > monster.AttackDis / 2
                && doAttack
                && monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack0();

                // Half of the attacks are followed by a 0.2 to 1 s rest.
                if (UnityEngine.Random.Range(0, 10) < 5)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1f));
                }
            }

            // The skill attack is used only in the band of distance 2 to 6, and only when doSkill
            // and isCanSkill both allow it.
            if (dist_2_target > 2 && dist_2_target < 6f
                && diff_y_abs < 0.2f
                && doSkill
                && monsterAnim.isCanSkill())
            {
                doSkill = false;
                turnToTarget();
                monsterAnim.attack1();

                if (UnityEngine.Random.Range(0, 10) < 5)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1f));
                }
            }
        }
    }
}
