/*
 * Melee assassin enemy that chases its target, strikes with attack0, and uses its skill to blink
 * either behind the target or to a point beside it. attack decides which kind of blink to use and
 * stores it in isBlink2Near. EvtTeleport, reached from the skill animation, reads that flag on the
 * master client to pick the landing spot. atk_target_ent caches the target's Entity between calls.
 * discoverTarget sets isBeginFlag, after which resetTarget falls back to the nearest hero with no
 * limit argument.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;
using Photon;

namespace Solvenex
{
    public class AI_Dark_Assassin : MonsterAI
    {
        //--------------------------------------
        private bool isBeginFlag = false;
        private Entity atk_target_ent = null;
        private bool isBlink2Near = false;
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
            else  //跳到隨機攻擊目標上
            {
                // A held target may be replaced by a random discovered hero found with 5.0. When
                // none is returned, the current one stays.
                Transform tmp = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 5.0f);
                if (null != tmp)
                {
                    attack_target = tmp;
                }
            }

            //始終找到一個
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
                int ram = UnityEngine.Random.Range(0, 10);

                // ram 0–1 (20%) rests. Otherwise, within 1.5 of the target it backs off with a
                // random duration, distance and third argument. Anywhere else it closes in.
                if (ram < 2)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.5f));
                }
                else if (dist_2_target < 1.5f)
                {
                    beginMoveAwayForTarget(UnityEngine.Random.Range(0.5f, 2.0f), UnityEngine.Random.Range(3.0f, 5.0f), UnityEngine.Random.Range(0f, 0.2f));
                }
                else
                {
                    beginMoveToTargetYPrefered(2.0f, 5, 2.0f);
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

            // diff_x_abs above 1.0 is required, so a target within 1.0 horizontally is not struck
            // even when range and the 0.2 vertical limit are met.
            if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 0.2f && diff_x_abs > 1.0f && monsterAnim.isCanAtk())
            {
                doAttack = false;
                monsterAnim.attack0();

                turnToTarget();

                if (UnityEngine.Random.Range(0, 10) < 4)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.0f));
                }
            }
            if (doSkill && monsterAnim.isCanSkill())  //瞬移
            {
                //瞬移處不同角色
                if (null == atk_target_ent || atk_target_ent.transform != attack_target)
                {
                    atk_target_ent = attack_target.GetComponent<Entity>();
                }
                if (null != atk_target_ent)
                {
                    doSkill = false;
                    monsterAnim.skill();

                    // isBlink2Near is true only when the target is farther than 4.0. A distant
                    // target therefore gets the behind-the-back landing, and a close one gets the
                    // wider 4–8 search in EvtTeleport.
                    if (dist_2_target > 4.0f)
                    {
                        isBlink2Near = true;  //直接到背後
                    }
                    else
                    {
                        isBlink2Near = false;
                    }
                }
            }
        }

        //--------------------------------------
        [DoNotRename]  //---call from Anim
        private void EvtTeleport()
        {
            if (!PhotonNetwork.isMasterClient) return;

            if (null == attack_target)
            {
                return;
            }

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

            Vector3 tpDesignatedPos = attack_target.position;
            bool canPutHere = true;

            //--------------------------------------
            if (isBlink2Near)  //短距瞬移至身後
            {
                // Lands 2.2 opposite to the direction the target's getDir reports, and 0.05 lower.
                // With getDir returning 1, the point is 2.2 to the target's left.
                tpDesignatedPos.x += -attack_target.GetComponent<Entity>().getDir() * 2.2f;
                tpDesignatedPos.y -= 0.05f;

                //-----
                for (int i = 0; i < colliders2Ds.Count; ++i)
                {
                    if (colliders2Ds[i].OverlapPoint(tpDesignatedPos))
                    {
                        canPutHere = false;
                        break;
                    }
                }
                // A free point here returns at once. That also skips setting doAttack and
                // attack_timer at the end of the method.
                if (canPutHere)
                {
                    transform.position = tpDesignatedPos;
                    turnToTarget();
                    return;
                }
            }

            // Resets the fallback to the target's own position, because the behind offset was
            // written into the same variable.
            tpDesignatedPos = attack_target.position;
            //--------------------------------------
            for (int i = 0; i < 10; ++i)  //選一個離攻擊者點
            {
                Vector2 newPos = attack_target.position;

                // Near mode tries 2.0–2.5 to either side with up to 0.3 of vertical jitter. Far
                // mode tries 4–8 with up to 1.0. Either way there are at most ten tries.
                if (isBlink2Near)
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        newPos.x += UnityEngine.Random.Range(-2.5f, -2.0f);
                    }
                    else
                    {
                        newPos.x += UnityEngine.Random.Range(2.0f, 2.5f);
                    }

                    newPos.y += UnityEngine.Random.Range(-0.3f, 0.3f);
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        newPos.x += UnityEngine.Random.Range(-8.0f, -4.0f);
                    }
                    else
                    {
                        newPos.x += UnityEngine.Random.Range(4.0f, 8.0f);
                    }

                    newPos.y += UnityEngine.Random.Range(-1.0f, 1.0f);
                }

                //-----不要太近，會卡在白色陰影
                if (MyMath.DistanceYHalf(newPos, transform.position) < 3.0f)
                {
                    continue;
                }

                //-----
                canPutHere = true;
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

            turnToTarget();

            // After a searched landing, doAttack is set and attack_timer is reset to attack_rate,
            // so attack can fire on its next call if range and alignment allow.
            doAttack = true;
            attack_timer = attack_rate;
        }
    }
}
