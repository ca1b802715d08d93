/*
 * Controls a dashing melee monster that runs at far targets, backs off when too close and
 * otherwise closes in along Y. Its attacks depend on the animator state. A run that comes within 3
 * in X turns into attack1, standing attacks pick attack0 or attack1 by X distance, and the skill
 * fires from 3.5 to 6 away. While a dash is active during attack1 or skill, the dash direction is
 * re-aimed each frame and sent to the other clients by RPC.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Demon_Orthrus : MonsterAI
    {
        protected override void Start()
        {
            base.Start();
            isNeedAtkAfterHardValue = true;
            skill_rate = 6f;
            skill_timer = 6f;

            monster.MaxEstimatespeed = 10f;
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            //如果没有目标
            if (null == attack_target)
            {
                //优先攻击距离最短的
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 9.0f); // 9.0 m
            }
            else
            {
                //优先攻击距离最短的
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform);
            }
        }

        protected override void move()
        {
            base.move();

            if (m_moveType == MonsterAI.MonsterMoveType.None)
            {
                //如果状态为none，设置为一种移动状态
                int rd_action = Random.Range(0, 10);
                if (rd_action < 2)
                {
                    beginRest(Random.Range(0.5f, 1.5f));
                }
                else if (diff_x_abs > 6f)
                {
                    // A target more than 6 away horizontally makes it run instead of walk. That
                    // keeps the animator in 'run', which attack() uses to trigger attack1.
                    beginRunToTargetYPrefered(3f, 2.5f, 5);
                }
                else if (dist_2_target < 2.0f)
                {
                    beginMoveAwayTargetXAwayYNear(2f);
                }
                else
                {
                    beginMoveToTargetYPrefered(2, 5, 2.2f);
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

            //神之右手
            if (monsterAnim.isNotInState("run") == false && diff_x_abs < 3f)
            {
                monsterAnim.attack1();
                beginRest(Random.Range(0.5f, 1.0f));
            }


            //判断攻击的情景
            if (doAttack &&
                monsterAnim.isCanAtk() && diff_y_abs < 0.3f &&
                monsterAnim.isNotInState("run") && diff_x_abs < 5)
            {
                doAttack = false;

                turnToTarget();
                // Farther than 3 in X (up to the limit of 5) uses attack0; 3 or nearer uses
                // attack1.
                if (diff_x_abs > 3)
                {
                    monsterAnim.attack0();
                }
                else
                {
                    monsterAnim.attack1();
                }

                beginRest(Random.Range(0.5f, 1.0f));
            }

            if (doSkill == true
                && dist_2_target > 3.5f && dist_2_target < 6f
                && diff_y_abs < 1f
                && monsterAnim.isCanSkill())
            {
                doSkill = false;
                turnToTarget();

                monsterAnim.skill();
            }

            //冲刺前进的话应该不断更新冲刺距离
            if (monster.isDashFont == true && monsterAnim.isNotInState("attack1") == false)
            {
                // Re-aims the dash: X keeps the current facing and Y is the raw vertical gap, so a
                // target 0.4 above gives (facing, 0.4).
                Vector2 dir = Vector2.zero;
                dir.x = monster.getDir();
                dir.y = (attack_target.position.y - this.transform.position.y);
                monster.dash_dir = dir;
                photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);

                // Within 1.7 the attack1 dash speed drops to 0, so the dash stops at the target.
                // The skill dash below has no such stop.
                if (dist_2_target < 1.7f)
                {
                    monster.dashFront_speed = 0.0f;
                    photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, monster.dashFront_speed);
                }
            }

            if (monster.isDashFont == true && monsterAnim.isNotInState("skill") == false)
            {
                Vector2 dir = Vector2.zero;
                dir.x = monster.getDir();
                dir.y = (attack_target.position.y - this.transform.position.y);
                monster.dash_dir = dir;
                photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
            }
        }
    }
}
