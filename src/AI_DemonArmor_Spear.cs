/*
 * Spear-armour enemy that starts in an unactivated animation, wakes when a target is discovered,
 * and alternates pokes with a long charge. discoverTarget plays born and sets reset_target_time to
 * 2.0. resetTarget returns it to idle when no hero is found. attack uses the skill as a straight
 * run toward the target, paired with the "run" attack.
 */
using System;
using UnityEngine;
using Photon;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_DemonArmor_Spear : MonsterAI
    {
        //--------------------------------------
        protected override void Start()
        {
            base.Start();

            monsterAnim.unactivated();

            monster.MaxEstimatespeed = 10.0f;
            skill_rate = 10.0f;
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

            //有以前對攻擊過的目標才會IDLE，直到unactivated才能攻擊人
            if (null == attack_target && monsterAnim.isNotInState("unactivated"))
            {
                monsterAnim.idle();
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
                int ram = UnityEngine.Random.Range(0, 10);
                if (ram == 0)
                {
                    beginRest(UnityEngine.Random.Range(0.5f, 1.0f));
                }
                else if (ram < 3 && dist_2_target < 4.0f && doSkill)
                {
                    beginMoveAwayForTarget(3.0f, UnityEngine.Random.Range(4, 8), 0.15f);
                }
                else
                {
                    beginMoveToTargetYPrefered(3.0f, 5, 1.5f);
                }
            }
            // The blocked check is skipped while charging, so beginBlockMove does not replace a
            // charge.
            if (MonsterMoveType.RunToTargetAndForward != m_moveType)
            {
                //卡住時，會往後退
                if (monster.moveHandler.isBlock())
                {
                    beginBlockMove(2.0f);
                }
            }
        }

        //--------------------------------------
        protected override void attack()
        {
            base.attack();

            // Pokes are refused while the run animation plays, which keeps attack0 out of the
            // charge.
            if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 0.3f && monsterAnim.isCanAtk() && monsterAnim.isNotInState("run"))
            {
                doAttack = false;

                turnToTarget();
                monsterAnim.attack0();

                beginRest(UnityEngine.Random.Range(0.3f, 1.0f));
            }

            // The charge needs only the skill to be ready and more than 5.5 of horizontal
            // distance. No vertical, range or animation check is applied.
            if (doSkill && diff_x_abs > 5.5f)
            {
                doSkill = false;

                turnToTarget();
                beginRunToTargetAndForward(5.0f, 3.0f, 2.0f, 1.0f, 0.2f, 3.0f);
                monster.DoAttack("run", false);
            }
        }
    }
}
