/*
 * A treasure prop that from time to time roots a nearby monster. Update counts _buffCD down, and
 * at zero OnTriggerEffect seeds Unity's random generator with props.Sync_Seed. It then picks a
 * qualifying monster through getRandomMonster and starts a coroutine that places a cirrus on it
 * and stops its movement for three seconds. After a success the next attempt waits 15 seconds;
 * with no monster or no monster layer it waits 5. Clients holding the same seed choose the same
 * monster.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class WoodScripture : PropTreasure
    {
        public GameObject _cirrus;
        public GameObject _effect;

        private bool _isBuff = true;
        /// <summary>
        /// Seconds until the next attempt; the first attempt comes 15 seconds after spawn.
        /// </summary>
        private float _buffCD = 15;
        private bool isTriggerEffect;

        void Update()
        {
            // isTriggerEffect is cleared again on the next frame, so the countdown goes on. With
            // no owner, OnTriggerEffect returns at once while _buffCD stays at or below zero, so
            // it is retried every frame.
            if (!isTriggerEffect)
            {
                _buffCD -= Time.deltaTime;
                if (_buffCD <= 0)
                {
                    OnTriggerEffect(true);
                }
            }
            else
            {
                isTriggerEffect = false;
            }
        }

        protected override void PickUp()
        {
            base.PickUp();
            // Picking up clears the trigger flag but keeps the current countdown.
            isTriggerEffect = false;
        }

        void OnTriggerEffect(bool trigger)
        {
            if (null == props.owner)
            {
                return;
            }
            if (_buffCD == 0 && isTriggerEffect)
            {
                return;
            }
            else
            {
                // Acts only when the requested state differs from the current one; every branch
                // below ends with isTriggerEffect set to false again.
                if (isTriggerEffect != trigger)
                {
                    isTriggerEffect = trigger;
                    //怪物层
                    Transform monsterLayer = ddSystem.stageCtrl.cur_stage.monster_layer;
                    if (monsterLayer == null)
                    {
                        _buffCD = 5;
                        isTriggerEffect = false;
                        return;
                    }
                    // The state is replaced by one seeded from Sync_Seed, so getRandomMonster
                    // draws the same index on each client. The owner then draws the next seed from
                    // that same sequence and stores it, and the original state is restored.
                    var state = UnityEngine.Random.state;
                    UnityEngine.Random.InitState(props.Sync_Seed);
                    var rdMofnster = getRandomMonster();
                    if (props.IsOwner)
                    {
                        props.Sync_Seed = UnityEngine.Random.Range(-2147483647, 2147483646);
                    }
                    UnityEngine.Random.state = state;
                    if (rdMofnster == null)
                    {
                        _buffCD = 5;
                        isTriggerEffect = false;
                    }
                    else
                    {
                        Monster monster = rdMofnster.GetComponent<Monster>();
                        StartCoroutine(SummonCirrusBuff_Process(monster));
                        isTriggerEffect = false;
                        _buffCD = 15;
                    }
                }
            }
        }

        Transform getRandomMonster()
        {
            Transform monsterLayer = ddSystem.stageCtrl.cur_stage.monster_layer;
            if (monsterLayer.childCount <= 0)
            {
                return null;
            }

            List<Transform> list = new List<Transform>(); ;
            // A child qualifies only if it has MonsterAI and MonsterAnim and is active. It must
            // also sit below y 100, be under 9 units from the owner, be in none of the born,
            // unactivated or die states, and be none of the four excluded AI types.
            for (int i = 0; i < monsterLayer.childCount; i++)
            {
                var item = monsterLayer.GetChild(i);
                MonsterAI monster = item.GetComponent<MonsterAI>();
                if (monster != null && monster.gameObject.activeSelf)
                {
                    if (monster.transform.position.y >= 100)
                    {
                        continue;
                    }
                    if (MyMath.Distance(props.owner.transform.position, item.position) >= 9)
                    {
                        continue;
                    }
                    MonsterAnim anim = monster.GetComponent<MonsterAnim>();
                    if (anim != null)
                    {
                        //出生、未激活、死亡状态
                        if (!anim.isNotInState("born")
                            || !anim.isNotInState("unactivated")
                            || !anim.isNotInState("die")
                            || monster is AI_Worm
                            || monster is AI_MoleShark
                            || monster is AI_Spider_Egg
                            || monster is AI_Spider_Egg_InScene)
                            continue;
                        list.Add(item);
                    }
                }
            }
            if (list.Count <= 0)
            {
                return null;
            }
            // A uniform pick over the qualifying list, drawn from the seeded state the caller set
            // up.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        IEnumerator SummonCirrusBuff_Process(Monster monster)
        {
            // The cirrus is parented to the monster and moved 0.1 down in world space, and the
            // effect is parented to the owner. Movement is blocked for 3 seconds and then
            // restored.
            GameObject cirrus = Instantiate(_cirrus, monster.transform);
            GameObject effect = Instantiate(_effect, props.owner.transform);
            cirrus.transform.position += new Vector3(0f, -0.1f, 0f);
            monster.CanNotMove();
            yield return new WaitForSeconds(3);
            monster.CanMove();
        }
    }
}
