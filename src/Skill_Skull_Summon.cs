/*
 * Networked skill object that summons skull_num monsters and then schedules its own removal.
 * InitExtraObj triggers the spawn once, on the master client only. It does this through a
 * coroutine that waits 0.1 seconds, spawns, and sets destroy_timer to 1. Each skull spawns either
 * in place or at a random nearby point outside stage colliders tagged move_collider or wall, with
 * successive skulls alternating above and below. Skulls are created with
 * PhotonNetwork.Instantiate, carrying the owner's view id.
 */
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Skull_Summon : ExtraObjInNet
    {
        public GameObject skull_prefab;
        public int skull_num;
        public bool isNeedBorn;
        public bool isInplace;
        /// <summary>
        /// This guards InitExtraObj so that a repeat call neither re-runs the base init nor spawns
        /// twice.
        /// </summary>
        private bool isHasSpawn;

        public Skill_Skull_Summon()
        {

        }
        protected override void Start()
        {
            base.Start();
        }
        protected override void InitExtraObj()
        {
            if (!isHasSpawn)
            {
                isHasSpawn = true;
                base.InitExtraObj();
                if (PhotonNetwork.isMasterClient)
                {
                    StartCoroutine(BornSkullAndDestroySelfDelay());
                }
            }
        }
        protected override void Update()
        {
            base.Update();
        }

        private IEnumerator BornSkullAndDestroySelfDelay()
        {
            yield return new WaitForSeconds(0.1f);
            BornSkull();
			destroy_timer = 1f;
        }

        private void BornSkull()
        {
            // This sets the vertical side for the first skull, randomly +1 or -1; it is flipped
            // after each skull that is not placed in place.
            int temp = 1;
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                temp = -1;
            }


            // The blocking colliders are collected once, before the spawn loop, so every candidate
            // point is tested against the same set.
            BoxCollider2D[] bcs = ddSystem.stageCtrl.cur_stage.GetComponentsInChildren<BoxCollider2D>();
            List<BoxCollider2D> checkBcs = new List<BoxCollider2D>();
            for (int i = 0; i < bcs.Length; i++)
            {
                if (bcs[i] != null)
                {
                    if (bcs[i].gameObject.CompareTag("move_collider") || bcs[i].gameObject.CompareTag("wall"))
                    {
                        checkBcs.Add(bcs[i]);
                    }
                }
            }

            for (int i = 0; i < skull_num; i++)
            {
                Vector3 pos = transform.position;

                if (!isInplace)
                {
                    // There are up to 10 tries; if every candidate lands inside a blocker, the
                    // skull spawns at the skill's own position.
                    for (int ii = 0; ii < 10; ii++)
                    {
                        Vector2 testPos = pos;


                        // The x offset is 1 to 3 units to the left or right, never within 1 of the
                        // centre. The y offset is 0.2 to 1 toward the current side, so temp = -1
                        // gives 0.2 to 1 below.
                        if (UnityEngine.Random.Range(0, 2) == 0)
                        {
                            testPos.x += UnityEngine.Random.Range(-3f, -1f);
                        }
                        else
                        {
                            testPos.x += UnityEngine.Random.Range(1f, 3f);
                        }

                        testPos.y += UnityEngine.Random.Range(0.2f, 1f) * temp;


                        //既不过高 也不碰墙的话，通过
                        bool isPass = true;
                        for (int iii=0;iii<checkBcs.Count;iii++)
                        {
                            if (checkBcs[iii].OverlapPoint(testPos))
                            {
                                isPass = false;
                                break;
                            }
                        }
                        if (isPass)
                        {
                            pos = testPos;
                            break;
                        }
                    }

                    // The side flips even when all tries failed, so the next skull tries the
                    // opposite side.
                    temp *= -1;
                }

                
                EntityToken et=new EntityToken();
                // The owner's PhotonView id is passed to the spawned object through the
                // instantiation data.
                et.sync_view_id=owner_net.GetComponent<PhotonView>().viewID;
                GameObject obj = PhotonNetwork.Instantiate(skull_prefab.name,pos,Quaternion.identity,0,et.data);
                obj.transform.position = pos;
				AI_CharacterSummon_Monster monster = obj.GetComponent<AI_CharacterSummon_Monster>();
				if (monster != null) {
					monster.isNeedBorn = true;
				}
                // Each skull faces the same direction as this skill object.
                obj.GetComponent<Entity>().changeDir(getDir());
            }
        }
    }
}
