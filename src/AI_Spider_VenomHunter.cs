/*
 * Controls a spider with three attacks, each gated by its own readiness flag. The ranged venom
 * shot is re-armed by a countdown. The soul-erosion skill has a second countdown that only ticks
 * while m_isSoulErosion is set. The melee bite is gated by the base doAttack flag. Each attack
 * call ticks the countdowns, then tests the skill, the venom shot and the bite in that order
 * against distance and vertical-offset bands. Movement approaches the target while health is above
 * a third of the maximum and circles it once health falls to or below that.
 */
using UnityEngine;
using System;

namespace Solvenex
{
    public class AI_Spider_VenomHunter : AI_Spider
    {
        private bool venom_shoot = false;
        /// <summary>
        /// Starts at 5, so the first venom shot cannot fire until 5 seconds of attack calls have
        /// passed.
        /// </summary>
        private float venom_shoot_timer = 5;

        private bool soulErosionAtk = false;
        private float soulErosionAtkTimer = 2;

        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 9);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 20);
            }
        }

        protected override void move()
        {
            base.move();
            // One pick in ten rests; otherwise, with maxHp 300 for example, the spider approaches
            // while CurrentHp is above 100 and circles around the target from there down.
            if (m_moveType == MonsterMoveType.None)
            {
                if (UnityEngine.Random.Range(0, 10) == 0)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.5f));
                }
                else if (monster.propertiesInspector.CurrentHp > monster.propertiesInspector.maxHp / 3)
                {
                    beginMoveToTargetYPrefered(3f, 5, 1.3f);
                }
                else
                {
                    beginMoveAroundForTargetOneSideAnotherWay(3f, UnityEngine.Random.Range(4f, 6f), 0.1f);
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

            //重新计数器时间
            if (venom_shoot_timer > 0)
            {
                venom_shoot_timer -= Time.deltaTime;
                if (venom_shoot_timer <= 0)
                {
                    venom_shoot = true;
                }
            }

            if (m_isSoulErosion)
            {
                if (soulErosionAtkTimer > 0)
                {
                    soulErosionAtkTimer -= Time.deltaTime;
                    if (soulErosionAtkTimer <= 0)
                    {
                        soulErosionAtk = true;
                    }
                }
                // The skill fires only in a band 1.5 to 3.5 units away with a vertical gap under
                // 0.2, then re-arms after 1.5 to 3.5 seconds; a sign mismatch between diff_x and
                // the facing flags a turn.
                if (soulErosionAtk && dist_2_target > 1.5f && dist_2_target < 3.5f && diff_y_abs < 0.2f && monsterAnim.isCanSkill())
                {
                    soulErosionAtk = false;
                    soulErosionAtkTimer = UnityEngine.Random.Range(1.5f, 3.5f);
                    monsterAnim.skill();
                    if ((diff_x * monster.getDir() < 0f))
                    {
                        monster.moveHandler.needTurn = true;
                    }
                }
            }

            if (venom_shoot && dist_2_target < 6f && diff_y_abs < 0.2f && monsterAnim.isCanAtk())
            {
                venom_shoot = false;
                // 这里的随机数，会影响 响应 Cd
                venom_shoot_timer = UnityEngine.Random.Range(3, 8);
                // 播放动画
                monsterAnim.attack1();
                // 调整当前面部方向
                if (diff_x * monster.getDir() < 0f)
                {
                    monster.moveHandler.needTurn = true;
                }
            }
            // 播放动画
            if (doAttack && dist_2_target < 1.5f && diff_y_abs < 0.2f && monsterAnim.isCanAtk())
            {
                doAttack = false;
                monsterAnim.attack0();
                // 调整当前面部方向
                if (diff_x * monster.getDir() < 0f)
                {
                    monster.moveHandler.needTurn = true;
                }
                if (UnityEngine.Random.Range(0, 10) < 5)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1f));
                }
                else
                {
                    beginMoveAwayForTarget(2f, UnityEngine.Random.Range(2f, 4f), 0.1f);
                }
            }
        }
    };
}
