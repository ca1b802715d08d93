/*
 * Demon elder enemy that keeps away from heroes and summons helpers into two slots, one for an imp
 * and one for an orthrus. attack starts the summon animation when either slot is empty and records
 * the target's position as a fallback spot. summonDemon, reached from that animation, runs only on
 * the master client. It searches for a free point in front of the elder, spawns a prefab over the
 * network and stores it in the matching slot. The skill is a separate close-range action used when
 * a hero comes within 3.0.
 */
using System;
using UnityEngine;
using Photon;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Demon_Elder : MonsterAI
    {
        //--------------------------------------
        public GameObject demon_imp_prefab;
        public GameObject demon_orthrus_S_prefab;

        //--------------------------------------
        private GameObject summon_imp_obj = null;
        private GameObject summon_dog_obj = null;
        private Vector3 summon_pos;

        //--------------------------------------
        protected override void Start()
        {
            base.Start();

            attack_timer = 0.0f;
            skill_rate = 4.0f;
            skill_timer = 2.0f;
        }

        //--------------------------------------
        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)  //很遠，追搜
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 8.0f);
            }
            else
            {
                // Once a target is held, the search passes no limit argument, so the target is
                // re-picked as the nearest hero.
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform);
            }
        }

        //--------------------------------------
        protected override void move()
        {
            base.move();

            if (MonsterMoveType.PauseAndAttack == m_moveType)
            {
                // Rolls 0–1 rest. Otherwise a hero under 5.0 always makes it retreat 6–9 units. At
                // range, rolls 2–3 circle and rolls 4–9 rest again.
                int ram = UnityEngine.Random.Range(0, 10);
                if (ram < 2)
                {
                    beginRest(UnityEngine.Random.Range(0.5f, 1.5f));
                }
                else if (dist_2_target < 5.0f)
                {
                    beginMoveAwayForTarget(2.0f, UnityEngine.Random.Range(6.0f, 9.0f), 0.12f);
                }
                else if (ram < 4)         //2 ~ 3, 20%
                {
                    beginMoveAroundTargetThreeWay(4.0f, 7.0f, 9.0f);
                }
                else  //4 ~ 9,    60%
                {
                    beginRest(UnityEngine.Random.Range(0.5f, 1.0f));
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

            if (doSkill && dist_2_target < 3.0f && diff_y_abs < 0.8f && monsterAnim.isCanSkill())
            {
                doSkill = false;
                turnToTarget();
                monsterAnim.skill();
                beginRest(UnityEngine.Random.Range(0.5f, 1.0f));
            }

            //1隻以上才可以，就兩隻玩家不要太過辛苦
            if (doAttack && monsterAnim.isCanAtk())
            {
                // Unity's overloaded equality treats a destroyed GameObject as null, so a slot
                // frees up again once its summon is destroyed.
                if (null == summon_dog_obj ||
                    null == summon_imp_obj)
                {
                    doAttack = false;
                    turnToTarget();
                    monsterAnim.attack0();

                    // Saved as the fallback landing spot, used when summonDemon finds no free
                    // point.
                    summon_pos = attack_target.position;

                    beginRest(UnityEngine.Random.Range(0.5f, 1.0f));
                }
            }
        }

        //--------------------------------------
        [DoNotRename]  //---call from Anim
        private void summonDemon()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            //--------------------------------------
            BoxCollider2D[] boxColliders2D = ddSystem.stageCtrl.cur_stage.GetComponentsInChildren<BoxCollider2D>();
            System.Collections.Generic.List<BoxCollider2D> colliders2Ds = new System.Collections.Generic.List<BoxCollider2D>();
            for (int i = 0; i < boxColliders2D.Length; ++i)
            {
                if (null != boxColliders2D[i])
                {
                    if (boxColliders2D[i].gameObject.CompareTag("move_collider") || boxColliders2D[i].gameObject.CompareTag("wall"))
                    {
                        colliders2Ds.Add(boxColliders2D[i]);
                    }
                }
            }

            //--------------------------------------
            for (int i = 0; i < 10; ++i)  //選一個離攻擊者點
            {
                Vector2 newPos = Vector2.zero;




                //--------------------------------------
                newPos = transform.position;

                // Each of up to ten tries is 1–4 units ahead in the facing direction given by
                // monster.getDir(), with up to 1 of vertical jitter. The first point outside every
                // move_collider or wall box replaces summon_pos.
                newPos.x += UnityEngine.Random.Range(1f, 4f) * monster.getDir();
                newPos.y += UnityEngine.Random.Range(-1f, 1f);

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
                    summon_pos = newPos;
                    break;
                }
            }

            //--------------------------------------
            GameObject prefab = null;
            // With both slots empty, it picks an imp or an orthrus with even odds (rolls 0–4 or
            // 5–9). With only the orthrus slot empty, it picks an orthrus. Otherwise it picks an
            // imp.
            if (null == summon_dog_obj && null == summon_imp_obj)
            {
                int ram = UnityEngine.Random.Range(0, 10);
                if (ram < 5)
                {
                    prefab = demon_imp_prefab;
                }
                else
                {
                    prefab = demon_orthrus_S_prefab;
                }
            }
            else if (null == summon_dog_obj)
            {
                prefab = demon_orthrus_S_prefab;
            }
            else
            {
                prefab = demon_imp_prefab;
            }
            // PhotonNetwork.Instantiate looks the prefab up by its name. The object is created at
            // (50, 50, 0) and then moved to summon_pos.
            GameObject inst_obj = PhotonNetwork.Instantiate(prefab.name, new Vector3(50.0f, 50.0f, 0.0f), Quaternion.identity, 0);
            // Summons are flagged not to drop items, and they are turned to face the same
            // direction as the elder.
            inst_obj.GetComponent<Monster>().m_isDropThings = false;

            inst_obj.transform.position = summon_pos;

            inst_obj.GetComponent<Entity>().changeDir(monster.getDir());

            //--------------------------------------
            Vector3 pos = summon_pos;
            pos.y -= 0.1f;
            // The spawn effect is placed 0.1 below the summon point.
            monster.BornSummonEffect(pos);

            // The slot is chosen by comparing prefab references, so the two prefab fields must
            // refer to different objects.
            if (prefab == demon_imp_prefab)
            {
                summon_imp_obj = inst_obj;
            }
            else
            {
                summon_dog_obj = inst_obj;
            }
        }
    }
}
