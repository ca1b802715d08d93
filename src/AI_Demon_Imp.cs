/*
 * Drives a ranged monster that picks a hero, moves around it with randomly chosen patterns, and
 * plays one attack animation when it is lined up and in range. Each attack that fires flips
 * isScreenBullet, so the vertical tolerance for the next shot alternates between 1.0 and 0.3.
 */
using UnityEngine;

//这只猴子会使用随机子弹类攻击，屏幕内的子弹伤害高，远处子弹伤害低，隔一个打一个。
//其他就是跟着目标玩
namespace Solvenex
{
    public class AI_Demon_Imp : MonsterAI
    {
        /// <summary>
        /// Starts true, so the first shot uses the looser 1.0 Y tolerance. It flips after every
        /// attack that actually fires.
        /// </summary>
        private bool isScreenBullet = true;

        protected override void Start()
        {
            base.Start();
            attack_rate = 2.5f;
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
                //优先攻击距离它Y坐标最近的（用于Y轴的闪避）
                attack_target = MyAI.getY_NearestTransform(hero_layer.transform, this.transform);
            }
        }

        protected override void move()
        {
            base.move();

            // A new pattern is picked only after the previous one has finished. Rolls 0–1 rest
            // (20%). Otherwise a target closer than 3 makes it back off. Failing that, rolls 2–5
            // circle three-way (40%) and rolls 6–9 circle on one side (40%).
            if (MonsterAI.MonsterMoveType.None == m_moveType)
            {
                //如果状态为none，设置为一种移动状态
                int rd_action = Random.Range(0, 10);

                if (rd_action < 2)
                {
                    beginRest(Random.Range(0.5f, 1.5f));
                }
                else if (dist_2_target < 3)
                {
                    beginMoveAwayForTarget(2, Random.Range(4f, 6f), Random.Range(0, 0.2f));
                }
                else if (rd_action < 6)
                {
                    beginMoveAroundTargetThreeWay(5.0f, Random.Range(4f, 6f), 7.0f);
                }
                else
                {
                    beginMoveAroundForTargetOneSideAnotherWay(3, 5, 0.15f);
                }
            }

            // Checked every frame whatever the pattern, so a blocked move is always replaced by
            // the block-escape move.
            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2.0f);
            }
        }

        protected override void attack()
        {
            base.attack();

            bool diffY_able = false;

            if (isScreenBullet && diff_y_abs < 1.0f)
            {
                diffY_able = true;
            }
            else if (diff_y_abs < 0.3f)
            {
                diffY_able = true;
            }

            if (doAttack && diffY_able && dist_2_target < monster.AttackDis && monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack0();

                isScreenBullet = !isScreenBullet;

                if (Random.Range(0, 10) < 5)
                {
                    beginRest(Random.Range(0.3f, 1.0f));
                }
            }
        }
    }
}
