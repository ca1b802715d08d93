/*
 * Places a healing circle at the owner's position and heals creatures whose "hero_shadow"
 * colliders enter it. A Once circle heals the first entrant a single time and plays its disappear
 * animation. A Duration circle starts a coroutine that heals everyone currently inside once per
 * second. The heal amount combines the caster's attack with the target's current HP. Every client
 * shows the number, but CurrentHp changes only on the target's owning client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    ///  魔法阵
    /// </summary>
    public class Skill_Magic_Circle : ExtraObjInNet
    {
        public enum CircleType
        {
            Once = 1,//一次
            Duration = 2,//持续
        }

        public CircleType circleType = CircleType.Once;

        public float attack_factor;//增加角色攻击力系数

        public float hp_factor;//增加角色血量系数

        //使用技能的角色
        private Creature creature;
        /// <summary>
        /// Created in InitExtraObj only when owner_net is set; the triggers ignore contacts until
        /// IsInitOver.
        /// </summary>
        private List<Collider2D> colliderList;
        private bool isRunning;
        protected override void Start()
        {
            base.Start();          
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            if (null != owner_net)
            {
                creature = owner_net.GetComponent<Creature>();
                colliderList = new List<Collider2D>();
                transform.position = owner_net.transform.position;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!IsInitOver)
            {
                return;
            }
            if (other.gameObject.CompareTag("hero_shadow")
                && !colliderList.Contains(other))
            {
                colliderList.Add(other);
                // RecoverCirculate runs only when the list goes from empty to one entry, not for
                // each later entrant.
                if (1 == colliderList.Count)
                {
                    RecoverCirculate();
                }                
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (!IsInitOver)
            {
                return;
            }
            if (other.gameObject.CompareTag("hero_shadow")
                && colliderList.Contains(other))
            {
                colliderList.Remove(other);
            }
        }

        private void RecoverCirculate()
        {
            if (CircleType.Once == circleType)
            {
                //只恢复一次
                Recover(colliderList[0]);
                GetComponent<Animator>().CrossFade("recoverOrb_disappear", 0);
            }
            else
            {
                // isRunning stops a second coroutine from starting when the circle empties and
                // refills.
                if (isRunning)
                {
                    return;
                }
                isRunning = true;
                StartCoroutine(BeRecoverManyTimesDelay());
            }
        }

        /// <summary>
        /// 每秒恢复一次
        /// </summary>
        /// <returns></returns>
        private IEnumerator BeRecoverManyTimesDelay()
        {
            while (true)
            {
                // The list is read fresh on each tick, so creatures that entered or left since the
                // last second are included or skipped.
                for (int i = 0; i < colliderList.Count; ++i)
                {
                    Recover(colliderList[i]);
                }
                yield return new WaitForSeconds(1f);
            }
        }

        private void Recover(Collider2D other)
        {
            Creature creature = other.transform.GetComponentInParent<Creature>();
            if (creature != null)
            {
                GameObject effect = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
                if (effect != null)
                {
                    Transform noumenon = creature.NoumenonTransform;
                    effect.transform.parent = noumenon;
                    // Parenting to the noumenon and cancelling its local x and BodyHeight sets the
                    // effect at the creature's base.
                    effect.transform.localPosition = new Vector3(-noumenon.transform.localPosition.x,
                        -creature.BodyHeight, 0);
                    effect.GetComponent<Entity>().changeDir(getDir());
                }

                //恢复的值
                int recover_value = (int)(this.creature.propertiesInspector.attack * attack_factor +
                    creature.propertiesInspector.CurrentHp * hp_factor);
                creature.DamageValueShow(recover_value, false, Debuff.DebuffType.None);
                if (creature.IsOwner)
                {
                    creature.propertiesInspector.CurrentHp += recover_value;
                }
            }
        }
    }
}
