/*
 * Cyclops enemy behaviour layered on AI_Cyclops_Basic. Each override calls its base version first,
 * then picks a target, a movement pattern from a 0–9 random roll, and either a ranged attack0 or a
 * close-range attack1 skill. The private isScreenBullet flag is the only state added here. It
 * flips after every attack0 and sets how loosely vertical alignment is checked for the next shot.
 */
using System;
using UnityEngine;
using Photon;

namespace Solvenex
{
    public class AI_Cyclops_boomerang : AI_Cyclops_Basic
    {
        //--------------------------------------
        private bool isScreenBullet;
        //--------------------------------------
        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                // With no current target the search passes 9.0. Once a target is held, the search
                // below passes 15.0 instead, so a held target is re-picked over the larger value.
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 9.0f);
            }

            //取到的目標都是最近的那位
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15.0f);
            }
        }

        //--------------------------------------
        protected override void move()
        {
            base.move();

            if (MonsterMoveType.PauseAndAttack == m_moveType)
            {
                // Random.Range with int bounds excludes the upper bound, so ram is 0–9. A roll of
                // 0 (10%) rests first. Otherwise, being within 3.0 of the target overrides the
                // roll and backs away, so the 1–5 and 6–9 branches only run at a distance of 3.0
                // or more.
                int ram = UnityEngine.Random.Range(0, 10);
                if (0 == ram)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.5f));
                }
                else if (dist_2_target < 3.0f)
                {
                    beginMoveAwayTargetXAwayYNear(2.0f);
                }
                else if (ram < 6)  //1 ~ 5
                {
                    if (doSkill)  //準備要用skill的話
                    {
                        // The skill needs dist_2_target under 1.5, so while doSkill is set the 1–5
                        // rolls approach instead of circling.
                        beginMoveToTargetYPrefered(3.0f, 5, 1.2f);
                    }
                    else
                    {
                        beginMoveAroundTargetThreeWay(5.0f, 6.0f, 8.0f);
                    }
                }
                else  //6 ~ 9,    40%
                {
                    beginMoveAroundForTargetOneSideAnotherWay(5.0f, 5.5f, 0.12f);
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

            bool canShoot = false;
            // The flag starts false, so the first shot needs diff_y_abs below 0.2. After it fires
            // the flag is true and the next shot accepts up to 1.0, then the limit goes back to
            // 0.2, and so on.
            if (isScreenBullet && diff_y_abs < 1.0f)
            {
                canShoot = true;
            }
            else if (diff_y_abs < 0.2f)
            {
                canShoot = true;
            }

            // diff_x_abs above 1.5 is required, so a target within 1.5 horizontally is not shot
            // even when it is in range.
            if (doAttack && dist_2_target < monster.AttackDis && canShoot && diff_x_abs > 1.5f && monsterAnim.isCanAtk())  //isCanAtk()是判斷N秒攻撃，好讓玩家可以mov到其他地方
            {
                doAttack = false;

                turnToTarget();

                isScreenBullet = !isScreenBullet;
                monsterAnim.attack0();

                // Range(0, 10) below 4 is a 40% chance of a short rest after each shot.
                if (UnityEngine.Random.Range(0, 10) < 4)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.2f));
                }
            }
            else if (doSkill && dist_2_target < 1.5f && diff_y_abs < 0.2f && monsterAnim.isCanAtk())
            {
                doSkill = false; //本次用掉

                turnToTarget();
                monsterAnim.attack1();

                beginRest(UnityEngine.Random.Range(0.2f, 1.0f));
            }
        }
    }
}
