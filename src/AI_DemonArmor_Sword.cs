/*
 * Sword-armour enemy that starts unactivated, wakes through born when a target is discovered, and
 * then mixes two melee attacks with a skill strike. Its skill recharges on the 5.0 skill_rate set
 * in Start, and target searches repeat on a reset_target_time of 2.0 once it is awake.
 */
using System;
using UnityEngine;
using Photon;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_DemonArmor_Sword : MonsterAI
    {
        //--------------------------------------
        protected override void Start()
        {
            base.Start();

            monsterAnim.unactivated();
            skill_rate = 5.0f;
        }

        //--------------------------------------
        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)  //很遠，追搜
            {
                // Searches with 8.0 when no target is held and with 20.0 once one is.
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 8.0f);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 20.0f);
            }
        }

        //--------------------------------------
        protected override void discoverTarget()
        {
            base.discoverTarget();

            monsterAnim.born();  //重要，unactived才開始追搜

            reset_target_time = 2.0f;
        }

        //--------------------------------------
        protected override void move()
        {
            base.move();

            if (MonsterMoveType.PauseAndAttack == m_moveType)
            {
                // Roll 0 rests. Roll 1 backs off only when the target is under 3.0; otherwise it
                // falls through to the move-around used by rolls 1–4. Rolls 5–9 advance.
                int ram = UnityEngine.Random.Range(0, 10);

                if (ram == 0)
                {
                    beginRest(UnityEngine.Random.Range(0.5f, 1.0f));
                }
                else if (ram == 1 && dist_2_target < 3.0f)
                {
                    beginMoveAwayForTarget(2.0f, UnityEngine.Random.Range(3, 7), 0.15f);
                }
                else if (ram < 5)
                {
                    beginMoveToAround(3.0f, 1.5f, 2.5f);
                }
                else
                {
                    beginMoveToTargetYPrefered(3.0f, 5, 1.5f);
                }
            }

            //卡住時，會往後退
            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2.0f);
            }
        }

        //--------------------------------------
        protected override void attack()
        {
            base.attack();

            if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 0.3f && monsterAnim.isCanAtk())
            {
                doAttack = false;

                turnToTarget();

                // Rolls 0–3 (40%) play attack0 and rolls 4–9 (60%) play attack1.
                int ram = UnityEngine.Random.Range(0, 10);
                if (ram < 4)
                {
                    monsterAnim.attack0();
                }
                else
                {
                    monsterAnim.attack1();
                }

                beginRest(UnityEngine.Random.Range(0.3f, 1.0f));
            }

            // Checked after the normal attack in the same call. It uses the same range and 0.3
            // vertical limits, but it waits for monsterAnim.isAttacking() to be false instead of
            // isCanAtk().
            if (doSkill && dist_2_target < monster.AttackDis && diff_y_abs < 0.3f && !monsterAnim.isAttacking())
            {
                doSkill = false;

                turnToTarget();
                monsterAnim.skill();
            }
        }

    }
}
