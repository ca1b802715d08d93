/*
 * Runs a wolf that always chases and has no m_moveType state. Each move call either stops and
 * faces the target once close and nearly level, or steps toward it. attack starts attack0 when the
 * target is in reach. Between 30% and 60% of the attack animation, it pushes the wolf along its
 * facing. Targets come from getLeastYDiffTransform with a 12 or 14 radius.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Wolf : MonsterAI
    {
        protected override void Start()
        {
            base.Start();

            attack_rate = 1.5f;
        }
        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target)
            {
                attack_target = MyAI.getLeastYDiffTransform(hero_layer.transform, transform, 12f);
            }
            else
            {
                //在找到的玩家，有更近的，就去找更近的
                attack_target = MyAI.getLeastYDiffTransform(hero_layer.transform, transform, 14f);
            }
        }
        protected override void move()
        {
            base.move();
            // The stop distance is 60% of AttackDis (1.2 when AttackDis is 2), with a vertical gap
            // under 0.4; otherwise the wolf moves only when monsterAnim.move() allows it, writing
            // the step straight into the move handler's offsets.
            if (dist_2_target < monster.AttackDis * 0.6f && diff_y_abs < 0.4f)
            {
                if ((diff_x * monster.getDir() < 0f))
                {
                    monster.moveHandler.needTurn = true;
                }
                monsterAnim.idle();
            }
            else
            {
                bool canMove = monsterAnim.move();
                if (canMove)
                {
                    Vector3 move_dir = MyAI.moveToTargetYPreferred(attack_target, transform, monster.MoveSpeed, 10);
                    monster.moveHandler.offset_x = move_dir.x;
                    monster.moveHandler.offset_y = move_dir.y;
                    if ((move_dir.x * monster.getDir() < 0f))
                    {
                        monster.moveHandler.needTurn = true;
                    }
                }
            }
        }

        protected override void attack()
        {
            base.attack();
            if ((dist_2_target < monster.AttackDis) && doAttack)
            {
                doAttack = false;
                monsterAnim.attack0();
            }
            if (monsterAnim.isAttacking())
            {
                AnimatorStateInfo stateInfo = monsterAnim.animator.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.normalizedTime > 0.3f && stateInfo.normalizedTime < 0.6f)
                {
                    //控制怪物移动
                    float localNormalizedTime = (stateInfo.normalizedTime - 0.3f) / 0.3f;
                    int dir = monster.getDir();
                    Vector3 move_dir = MyAI.dashX_cos_0_0x5pi(dir, 15f, localNormalizedTime);
                    monster.moveHandler.offset_x = move_dir.x;
                    if ((move_dir.x * monster.getDir() < 0f))
                    {
                        monster.moveHandler.needTurn = true;
                    }
                }
            }
        }
    }
}
