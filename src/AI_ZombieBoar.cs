/*
 * Runs a zombie boar that charges at distant targets and, in soul-erosion mode, turns around and
 * keeps charging when it overshoots. discoverTarget starts attack0 through DoAttack as soon as a
 * target is found. Each finished move picks the next one. Melee attack0 is only allowed when the
 * run animation is not playing.
 */
using UnityEngine;
using System;

namespace Solvenex
{
    public class AI_ZombieBoar : MonsterAI
    {
        protected override void Start()
        {
            base.Start();

            monster.MaxEstimatespeed = 10f;
        }

        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 8f);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15f);
            }
        }

        protected override void discoverTarget()
        {
            base.discoverTarget();
            //enter anim
            monster.DoAttack("attack0", false);
        }

        protected override void move()
        {
            base.move();
            // Only when no move is running: a block takes priority. Otherwise a 0 to 9 draw gives
            // a 10% rest, then the first match wins. Under 2 units in x but over 0.5 in y backs
            // away in x and closes y; beyond 5 in x starts a charge; anything else approaches.
            if (m_moveType == MonsterMoveType.None)
            {
                if (monster.moveHandler.isBlock())
                {
                    beginBlockMove(2f);
                }
                else
                {
                    int ranMovePera = UnityEngine.Random.Range(0, 10);
                    if (ranMovePera == 0)
                    {
                        beginRest(UnityEngine.Random.Range(0.2f, 1.5f));
                    }
                    else if (diff_y_abs > 0.5f && diff_x_abs < 2f)
                    {
                        beginMoveAwayTargetXAwayYNear(UnityEngine.Random.Range(0.5f, 3f));
                    }
                    else if (diff_x_abs > 5f)
                    {
                        beginRunToTargetAndForward(6f, 4f, 2f, 1f, 0.4f, 1f);
                    }
                    else
                    {
                        beginMoveToTargetYPrefered(2f, 5, 1.5f);
                    }
                }
            }

            // 有可能错过目标
            if (m_isSoulErosion)
            {
                // An overshoot is the forward phase of a charge running while the target is behind
                // (diff_x against the facing) and more than 2.5 units away.
                if (RunToTargetAndForward_isForward &&
                    m_moveType == MonsterMoveType.RunToTargetAndForward &&
                    diff_x * monster.getDir() < 0f &&
                    diff_x_abs > 2.5f && monsterAnim.isRun()
                    )
                {
                    m_moveType = MonsterMoveType.None;
                    // 只适用于 当前， 设置成相反方向
                    monster.changeDir(-monster.getDir());
                    // 继续向前冲刺
                    beginRunToTargetAndForwardUnStopable(4f, 5f, 2f, 1f, 0.3f, 1f);
                }
            }
        }

        protected override void attack()
        {
            base.attack();
            // Melee needs AttackDis reach, a vertical gap under 0.3 and no run animation, so a
            // charging boar does not bite.
            if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 0.3f && !monsterAnim.isRun())
            {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack0();
            }
        }
    }
}
