/*
 * Controls a melee zealot that runs at distant targets, dash-attacks out of a run and otherwise
 * uses one standing attack. With no target it takes the nearest hero within 9. With a target it
 * takes a random discovered hero within 15, and reset_target_time is set to 3 on discovery.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Demon_Zealot : MonsterAI
    {
        protected override void Start()
        {
            base.Start();
            isNeedAtkAfterHardValue = true;
            monster.MaxEstimatespeed = 10f;
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            //如果没有目标
            if (null == attack_target)
            {
                //优先攻击距离最短范围内的
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 9.0f); // 9.0 m
            }
            else
            {
                Transform tempTarget = MyAI.getRandomTransformDiscovered(hero_layer.transform, this.transform, 15.0f);

                if (null != tempTarget)
                {
                    attack_target = tempTarget;
                }
            }
        }

        protected override void discoverTarget()
        {
            base.discoverTarget();
            //如果发现目标，重新设置目标的时间

            reset_target_time = 3;
        }

        protected override void move()
        {
            base.move();

            if (m_moveType == MonsterAI.MonsterMoveType.None)
            {
                // The block is checked only when a new pattern is about to be chosen. The early
                // return skips the random roll, so a blocked zealot always starts the block-escape
                // move first.
                if (monster.moveHandler.isBlock())
                {
                    beginBlockMove(2f);
                    return;
                }
                //如果状态为none，设置为一种移动状态
                int rd_action = Random.Range(0, 10);

                if (rd_action < 2)
                {
                    beginRest(Random.Range(0.5f, 1.5f));
                }
                else if (diff_x_abs > 5.5f)
                {
                    // More than 5.5 apart in X switches to running, which attack() turns into a
                    // dash attack at under 3.5.
                    beginRunToTargetYPrefered(3f, 2.5f, 5);
                }
                else if (isTargetMuzzy)
                {
                    beginMoveToTargetYPrefered(2.0f, 10, 2f);
                }
                else if (diff_x_abs < 2f && rd_action < 6)
                {
                    // Close in X (under 2), it backs away on rolls 2–5; rolls 6–9 fall through to
                    // closing in along Y.
                    beginMoveAwayTargetXAwayYNear(2f);
                }
                else
                {
                    beginMoveToTargetYPrefered(2, 5, 2f);
                }
            }
        }


        protected override void attack()
        {
            base.attack();

            // Uses isRun() rather than a state-name check. While running, reaching 3.5 triggers
            // dashAttack without consuming doAttack.
            if (true == monsterAnim.isRun())
            {
                if (dist_2_target < 3.5f && monsterAnim.isCanAtk())
                {
                    monsterAnim.dashAttack();
                    beginRest(Random.Range(0.5f, 1.5f));
                }
            }
            else
            {
                if (doAttack == true
                    && diff_y_abs < 0.2f && dist_2_target < monster.AttackDis && monsterAnim.isCanAtk())
                {
                    doAttack = false;
                    monsterAnim.attack0();
                    turnToTarget();

                    if (Random.Range(0, 10) < 5)
                    {
                        beginRest(Random.Range(0.3f, 1.0f));
                    }
                }
            }

            //冲刺前进的话应该不断更新冲刺距离
            if (monster.isDashFont == true)
            {
                // Re-aims the dash each frame: X is the facing and Y the vertical gap, and other
                // clients receive the same vector.
                Vector2 dir = Vector2.zero;
                dir.x = monster.getDir();
                dir.y = (attack_target.position.y - this.transform.position.y);
                monster.dash_dir = dir;
                photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
            }
        }
    }
}
