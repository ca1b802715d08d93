/*
 * Ranged caster enemy that keeps its distance, fires attack0 shots and uses its skill animation to
 * relocate beside the target. resetTarget, move and attack extend MonsterAI hooks and read the
 * shared target fields. discoverTarget sets isBeginFlag; after that, resetTarget falls back to the
 * nearest hero with no limit argument whenever the other searches return nothing. attack only
 * starts the skill animation. EvtTeleport, reached from that animation, does the actual move, and
 * only on the master client.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using Photon;

namespace Solvenex
{
    public class AI_DarkMage : MonsterAI
    {
        //--------------------------------------
        private bool isBeginFlag = false;   //必找到一個攻擊目標
        private bool isScreenBullet = false;    //SE則用方形子彈
        //--------------------------------------
        protected override void Start()
        {
            base.Start();
        }

        //--------------------------------------
        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 10.0f);
            }
            else
            {
                //跳到隨機攻擊目標上
                Transform tmp = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 5.0f);
                if (null != tmp)
                {
                    attack_target = tmp;
                }
            }

            if (isBeginFlag && null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform);
            }
        }

        //--------------------------------------
        protected override void discoverTarget()
        {
            base.discoverTarget();

            isBeginFlag = true;    //必找到一個攻擊目標
        }

        //--------------------------------------
        protected override void move()
        {
            base.move();

            if (MonsterMoveType.PauseAndAttack == m_moveType)
            {
                // ram is 0–9. Rolls 0–1 rest. After that, a target under 3.0 overrides the rest of
                // the roll and the mage backs away. Otherwise rolls 2–4, 5–7 and 8–9 pick the
                // three remaining patterns.
                int ram = UnityEngine.Random.Range(0, 10);
                if (ram < 2)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.5f));
                }
                else if (dist_2_target < 3.0f)
                {
                    beginMoveAwayTargetXAwayYNear(2.0f);
                }
                else if (ram < 5)  //2 ~ 4, 30%
                {
                    beginMoveAroundTargetThreeWay(5.0f, 6.0f, 8.0f);
                }
                else if (ram < 8)  //5 ~ 7, 30%
                {
                    beginMoveAroundForTargetOneSideAnotherWay(5.0f, 5.5f, 0.12f);
                }
                else  //8 ~ 9,    20%
                {
                    beginMoveToTargetYPrefered(UnityEngine.Random.Range(1.0f, 3.0f), 10, 2.5f);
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
            // isScreenBullet starts false, so shots alternate between needing diff_y_abs below 0.2
            // and below 0.8.
            if (isScreenBullet && diff_y_abs < 0.8f)  //SE則用方形子彈
            {
                canShoot = true;
            }
            else if (diff_y_abs < 0.2f)
            {
                canShoot = true;
            }

            if (doAttack && dist_2_target < monster.AttackDis && canShoot && monsterAnim.isCanAtk())
            {
                doAttack = false;
                monsterAnim.attack0();

                turnToTarget();

                isScreenBullet = !isScreenBullet;

                if (UnityEngine.Random.Range(0, 10) < 5)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.0f));
                }
            }
            // This is not an else branch, so the skill check runs in the same call even when
            // attack0 has just fired. It only triggers when the target is closer than 3.5 or
            // farther than 10.0. At middle range, from 3.5 to 10.0, doSkill stays set and the
            // check repeats.
            if (doSkill && monsterAnim.isCanSkill())
            {
                if (dist_2_target < 3.5f || dist_2_target > 10.0f)
                {
                    doSkill = false;

                    monsterAnim.skill();  //瞬移
                }
            }
        }

        //--------------------------------------
        [DoNotRename]  //---call from Anim
        private void EvtTeleport()
        {
            // Only the master client relocates the mage; on other clients this event returns at
            // once.
            if (!PhotonNetwork.isMasterClient) return;

            if (null == attack_target)
            {
                return;
            }

            // This is the fallback landing spot: if all ten tries below fail, the mage lands on
            // the target's own position.
            Vector3 tpDesignatedPos = attack_target.position;

            //--------------------------------------
            BoxCollider2D[] boxColliders2D = ddSystem.stageCtrl.cur_stage.GetComponentsInChildren<BoxCollider2D>();
            List<BoxCollider2D> colliders2Ds = new List<BoxCollider2D>();
            for (int i = 0; i < boxColliders2D.Length; ++i)
            {
                if (null != boxColliders2D[i])
                {
                    if (boxColliders2D[i].tag.Equals("move_collider") || boxColliders2D[i].tag.Equals("wall"))
                    {
                        colliders2Ds.Add(boxColliders2D[i]);
                    }
                }
            }

            //--------------------------------------
            for (int i = 0; i < 10; ++i)
            {
                // Each try offsets 3–5 to the left or right of the target, chosen with even odds,
                // and up to 1 vertically. For a target at x 10, the candidate x lies in 5–7 or
                // 13–15.
                Vector2 newPos = attack_target.position;

                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    newPos.x += UnityEngine.Random.Range(-5.0f, -3.0f);
                }
                else
                {
                    newPos.x += UnityEngine.Random.Range(3.0f, 5.0f);
                }

                newPos.y += UnityEngine.Random.Range(-1.0f, 1.0f);

                //-----不要太近，會卡在白色陰影
                if (MyMath.DistanceYHalf(newPos, transform.position) < 3.0f)
                {
                    continue;
                }

                //-----
                bool canPutHere = true;
                for (int nn = 0; nn < colliders2Ds.Count; ++nn)
                {
                    if (colliders2Ds[nn].OverlapPoint(newPos))
                    {
                        canPutHere = false;
                        break;
                    }
                }
                if (canPutHere)
                {
                    tpDesignatedPos = newPos;
                    break;
                }
            }

            //--------------------------------------
            transform.localPosition = tpDesignatedPos;
            // The mage turns to face the target after landing, whichever spot was chosen.
            turnToTarget();
        }
    }
}
