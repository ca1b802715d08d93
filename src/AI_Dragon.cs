/*
 * Controls a fire dragon that switches between two movement modes by horizontal distance and ties
 * its attack to the active mode. Within 6 in X it walks at normal speed and uses a plain attack0.
 * Farther out it raises movement and animation speed to 1.5 and circles the target. During that
 * circling, attack1 writes a burn debuff onto the damageObject. attack0 clears the debuff, so it
 * stays attached from an attack1 until the next attack0.
 */
using static Solvenex.Debuff;
using UnityEngine;

namespace Solvenex
{
    //火龙AI逻辑
    public class AI_Dragon : MonsterAI
    {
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

            if (MonsterAI.MonsterMoveType.None == m_moveType)
            {
                //如果状态为none，设置为一种移动状态
                int rd_action = Random.Range(0, 10);

                // Only roll 0 rests (10%); all other rolls pick a mode by horizontal distance.
                if (rd_action == 0)
                {
                    beginRest(Random.Range(0.5f, 2.0f));
                }
                else if (diff_x_abs < 6)
                {
                    //速度低就是脆皮
                    monster.changeAnimSpeedFactor(1f);
                    // The speed factors are set back to 1 here because the far-range branch raises
                    // them to 1.5.
                    monster.moveSpeed_factor = 1.0f;
                    beginMoveToTargetYPrefered(3, 5, 1.8f);
                }
                else
                {
                    monster.changeAnimSpeedFactor(1.5f);
                    monster.moveSpeed_factor = 1.5f;
                    beginMoveAroundForTargetOneSideAnotherWay(3, Random.Range(4f, 7f), Random.Range(0, 0.2f)
                        );
                }
            }

            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2.0f);
            }
        }

        protected override void attack()
        {
            base.attack();
            if (m_moveType == MonsterAI.MonsterMoveType.MoveAroundForTargetOneSideAnotherWay)
            {
                // Fires during the circling pattern whenever within 7 and 0.4 in Y, without
                // doAttack. Only the animation speed is reset to 1; moveSpeed_factor stays at 1.5.
                if (dist_2_target < 7f
                    && diff_y_abs < 0.4f && monsterAnim.isCanAtk())
                {
                    turnToTarget();
                    monsterAnim.attack1();
                    monster.changeAnimSpeedFactor(1.0f);

                    //设置龙的点地火焰烧伤害为攻击力的20%左右
                    DebuffInfo fireDebuffInfo =
                        DebuffInfo.GetDebuffInfoByType(DebuffType.Burned, (monster.propertiesInspector.attack / 5 + 1));
                    // Burn strength is attack / 5 + 1, so an attack of 50 gives 11. It is written
                    // into the same damageObject that attack0 uses.
                    DamageInfo damageInfo =
                        transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                    if (damageInfo != null)
                    {
                        damageInfo.debuff_obj = fireDebuffInfo;
                    }

                    if (Random.Range(0, 10) < 5)
                    {
                        beginRest(Random.Range(0.5f, 1.5f));
                    }
                    else
                    {
                        // Ending the pattern makes move() choose a fresh one next frame instead of
                        // circling on.
                        m_moveType = MonsterAI.MonsterMoveType.None;
                    }
                }
            }
            else
            {
                //判断attack。
                if (doAttack == true
                    && dist_2_target < monster.AttackDis && diff_y_abs < 0.3f
                    && monsterAnim.isCanAtk())
                {
                    doAttack = false;

                    turnToTarget();
                    monsterAnim.attack0();

                    //将毒伤害去掉
                    DamageInfo damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                    if (damageInfo != null)
                    {
                        // Clears any burn left by attack1, so attack0 deals plain damage.
                        damageInfo.debuff_obj = null;
                    }

                    beginRest(Random.Range(0.5f, 1.5f));
                }
            }
        }
    }
}
