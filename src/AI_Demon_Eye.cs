/*
 * Floating eye enemy whose only offensive action is its skill. Start sets a 4.0 skill_rate and a
 * skill_timer of 0.5. It hovers at range, rests more often once it is vertically aligned with its
 * target, and fires when in range and aligned.
 */
using System;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Demon_Eye : MonsterAI
    {
        //--------------------------------------
        protected override void Start()
        {
            base.Start();

            skill_rate = 4.0f;
            skill_timer = 0.5f;
        }

        //--------------------------------------
        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)  //很遠，追搜
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 9.0f);
            }
            else
            {
                //跳到隨機攻擊目標上
                Transform tmp = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 6.0f);
                // A held target is swapped for a random discovered hero found with 6.0. The
                // current one is kept if none comes back.
                if (null != tmp)
                {
                    attack_target = tmp;
                }
            }
        }

        //--------------------------------------
        protected override void discoverTarget()
        {
            base.discoverTarget();

            reset_target_time = 2.0f;
        }

        //--------------------------------------
        protected override void move()
        {
            base.move();

            if (MonsterMoveType.PauseAndAttack == m_moveType)
            {
                int ram = UnityEngine.Random.Range(0, 10);
                // When diff_y_abs is under 0.2, even rolls also rest, so rolls 0, 1, 2, 4, 6 and 8
                // rest: 6 of 10 instead of 2 of 10. Of the 2–4 branch, only roll 3 remains.
                if (ram < 2 || (diff_y_abs < 0.2f && ram % 2 == 0))
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.5f));
                }
                else if (dist_2_target < 3.0f)
                {
                    beginMoveAwayTargetXAwayYNear(2.0f);
                }
                else if (ram < 5)  //2 ~ 4
                {
                    beginMoveAroundTargetThreeWay(5.0f, 6.0f, 8.0f);
                }
                else if (ram < 8)  //5 ~ 7
                {
                    beginMoveAroundForTargetOneSideAnotherWay(5.0f, 5.5f, 0.12f);
                }
                else  //8 ~ 9
                {
                    beginMoveToTargetYPrefered(UnityEngine.Random.Range(1.0f, 2.0f), 10, 2.5f);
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

            // Besides range and the 0.2 vertical limit, it needs diff_x_abs above 0.5, so a hero
            // almost directly overlapping the eye is not shot.
            if (doSkill && dist_2_target < monster.AttackDis && diff_y_abs < 0.2f && diff_x_abs > 0.5f && monsterAnim.isCanAtk())
            {
                doSkill = false;
                monsterAnim.skill();
                turnToTarget();

                beginRest(UnityEngine.Random.Range(0.3f, 1.0f));
            }
        }
    }
}
