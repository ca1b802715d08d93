/*
 * Beetle enemy that charges across long horizontal gaps and brakes when it reaches its target. The
 * public changeTargetQuickly flag switches it to random target picks and a 0.5 reset_target_time,
 * instead of nearest picks and 3.0. The charge starts in move. attack stops it by zeroing
 * monster.dashFront_speed and sending the same value to the other clients by RPC.
 */
using System;
using UnityEngine;
using Photon;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Demon_Beetle : MonsterAI
    {
        public bool changeTargetQuickly = false;

        //--------------------------------------
        protected override void Start()
        {
            base.Start();

            isNeedAtkAfterHardValue = true;

            monster.MaxEstimatespeed = 10.0f;
        }

        //--------------------------------------
        protected override void resetTarget()
        {
            base.resetTarget();

            //--------------------------------------
            if (null == attack_target)  //很遠，追搜
            {
                // With no target held, it picks the nearest hero with 9.0 normally, or a random
                // discovered hero with 12.0 when changeTargetQuickly is set. With one held and no
                // charge running, a random discovered hero with 12.0 replaces it when one is
                // returned. During a charge the target is kept.
                if (!changeTargetQuickly)
                {
                    attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 9.0f);
                }
                else
                {
                    attack_target = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 12.0f);
                }
            }
            else if (MonsterMoveType.RunToTargetAndForward != m_moveType)
            {
                //跳到隨機攻擊目標上
                Transform tmp = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 12.0f);
                if (null != tmp)
                {
                    attack_target = tmp;
                }
            }

            //--------------------------------------
            if (null == attack_target && monsterAnim.isRun())
            {
                // Stops the run animation when the search leaves no target.
                monsterAnim.idle();
            }
        }

        //--------------------------------------
        protected override void discoverTarget()
        {
            base.discoverTarget();
            
            if (!changeTargetQuickly)
            {
                reset_target_time = 3.0f;
            }
            else
            {
                reset_target_time = 0.5f;
            }
        }

        //--------------------------------------
        protected override void move()
        {
            base.move();
            if (MonsterMoveType.PauseAndAttack == m_moveType)
            {
                //卡住時，會往後退
                if (monster.moveHandler.isBlock())  //優先權最高
                {
                    // The block check sits inside the PauseAndAttack branch and takes priority
                    // over the roll, so a blocked beetle does not start a new pattern in that
                    // call.
                    beginBlockMove(2.0f);
                }
                else
                {
                    // Rolls 0–1 rest, and rolls 2–3 with the target under 3.5 back off 6–8 units.
                    // Otherwise, under 2.0 it steps away, beyond 5.5 horizontally it charges, and
                    // in all other cases it advances.
                    int ram = UnityEngine.Random.Range(0, 10);

                    if (ram < 2)
                    {
                        beginRest(UnityEngine.Random.Range(0.5f, 1.5f));
                    }
                    else if (ram < 4 && dist_2_target < 3.5f)
                    {
                        beginMoveAwayForTarget(3.0f, UnityEngine.Random.Range(6.0f, 8.0f), UnityEngine.Random.Range(0f, 0.15f));
                    }
                    else if (dist_2_target < 2.0f)
                    {
                        beginMoveAwayTargetXAwayYNear(3.0f);
                    }
                    else if (diff_x_abs > 5.5f)  //跟著直走一段距離
                    {
                        beginRunToTargetAndForward(5.0f, 3.5f, 2.0f, 1.0f, 0.3f, 3.0f);
                        monster.DoAttack("run", false);
                    }
                    else
                    {
                        beginMoveToTargetYPrefered(2.0f, 5, 1.8f);
                    }
                }
            }
        }

        //--------------------------------------
        protected override void attack()
        {
            base.attack();

            // Bites are refused while running, so no attack0 starts mid-charge. There is no
            // isCanAtk check here.
            if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 0.3f && !monsterAnim.isRun())
            {
                doAttack = false;

                turnToTarget();
                monsterAnim.attack0();

                if (UnityEngine.Random.Range(0, 10) < 5)
                {
                    beginRest(UnityEngine.Random.Range(0.4f, 1.0f));
                }
            }

            //碰到人停止前衝
            if (monster.isDashFont)
            {
                // Once it is within 1.6 during a dash, the speed is set to 0 locally and the same
                // value is sent to the other clients.
                if (dist_2_target < 1.6f)  //dashto目標，則停止
                {
                    monster.dashFront_speed = 0.0f;
                    photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, monster.dashFront_speed);
                }
            }
        }
    }
}
