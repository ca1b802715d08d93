/*
 * Runs a granite giant that stays inactive until it first discovers a target. At that point it
 * plays its birth animation, and only then do move and attack do anything past the base calls.
 * After that it keeps a horizontal distance from its target and uses melee up close. When the
 * target is far but within 9, it uses a skill aimed at the target's position.
 */
using System;
using UnityEngine;

using OPS.Obfuscator.Attribute;
namespace Solvenex
{
    public class AI_GraniteGiant : MonsterAI
    {
        /// <summary>
        /// Set by the first discoverTarget call. While false, move and attack return right after
        /// their base calls.
        /// </summary>
        bool isBorn = false;

        protected override void Start()
        {
            base.Start();
            monsterAnim.unactivated();
            skill_rate = 4;
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 6);
            }
            else
            {
                // A null result keeps the current target.
                Transform new_target = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 10);
                if (new_target != null)
                {
                    attack_target = new_target;
                }
            }
        }


        protected override void discoverTarget()
        {
            base.discoverTarget();

            if (!isBorn)
            {
                isBorn = true;
                monsterAnim.born();
            }

            // Sets the retarget interval to 3 on every discovery, not only the first.
            reset_target_time = 3;
        }


        protected override void move()
        {
            base.move();

            if (!isBorn)
            {
                return;
            }

            if (MonsterMoveType.Stand == m_moveType)
            {
                int move_idx = UnityEngine.Random.Range(0, 10);
                if (move_idx == 0)
                {
                    beginRest(UnityEngine.Random.Range(0.5f, 1f));
                }
                else if (diff_x_abs < 1.8f)
                {
                    // When closer than 1.8 horizontally, the giant backs away from the target
                    // along x.
                    beginMoveAwayTargetXAwayYNear(UnityEngine.Random.Range(1f, 1.5f));
                }
                else
                {
                    beginMoveToTargetYPrefered(4, 5, 2);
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

            if (!isBorn)
            {
                return;
            }

            if (doAttack
                && dist_2_target < monster.AttackDis
                && diff_y_abs < 0.4f
                && diff_x_abs > 0.5f
                && monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();

                // Even split between the two melee animations: values 0 to 4 play attack0 and
                // values 5 to 9 play attack1.
                int move_idx = UnityEngine.Random.Range(0, 10);
                if (move_idx < 5)
                {
                    monsterAnim.attack0();
                }
                else
                {
                    monsterAnim.attack1();
                }
                beginRest(UnityEngine.Random.Range(0f, 1f));
            }
            else if (doSkill
                && diff_x_abs > 5
                && dist_2_target < 9
                && monsterAnim.isCanSkill())
            {
                doSkill = false;
                turnToTarget();
                monsterAnim.skill();
                // BroadcastMessage calls MsgSetupAttackPos on this object and its children,
                // passing the target's current position.
                GetComponent<Extra_DamageObject>().BroadcastMessage("MsgSetupAttackPos", attack_target.position);
                beginRest(UnityEngine.Random.Range(0f, 1f));
            }
        }
    }
}
