/*
 * Heals heroes standing in a totem's trigger. Enter and exit keep a list of hero shadow colliders.
 * The first entry starts one coroutine that, every second, heals each listed hero by a fraction of
 * their current HP, shows the amount, and attaches a supply effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class RecoveryTotemCollider : Entity
    {
        private List<Collider2D> colliderList;
        private DamageInfo damageInfo;
        public float attack_factor;
        public float hp_factor;
        private bool isRunning;

        protected override void Start()
        {
            base.Start();
            this.damageInfo = base.transform.GetComponent<DamageInfo>();
            this.damageInfo.damage = 10;
            this.colliderList = new List<Collider2D>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow") && !this.colliderList.Contains(other))
            {
                this.colliderList.Add(other);
                // Starts healing only when the list goes from empty to one; RecoverCirculate
                // ignores repeat calls anyway.
                if (this.colliderList.Count == 1)
                {
                    this.RecoverCirculate();
                }
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow") && this.colliderList.Contains(other))
            {
                this.colliderList.Remove(other);
            }
        }

        private void RecoverCirculate()
        {
            // isRunning is never cleared here, so at most one loop ever runs, and an empty list
            // later just makes it idle.
            if (this.isRunning)
            {
                return;
            }
            this.isRunning = true;
            base.StartCoroutine(this.BeRecoverManyTimesDelay());
        }

        private IEnumerator BeRecoverManyTimesDelay()
        {
            // Heals first and then waits, so a hero is healed on the frame they enter and every
            // second after that.
            for (; ; )
            {
                int i = 0;
                while (i < this.colliderList.Count)
                {
                    this.Recover(this.colliderList[i]);
                    i++;
                }
                yield return new WaitForSeconds(1f);
            }
        }

        private void Recover(Collider2D other)
        {
            Creature componentInParent = other.transform.GetComponentInParent<Creature>();
            if (componentInParent != null)
            {
                GameObject effectByName = this.ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
                if (effectByName != null)
                {
                    Transform noumenonTransform = componentInParent.NoumenonTransform;
                    effectByName.transform.parent = noumenonTransform;
                    // Cancelling the noumenon's x offset and using -BodyHeight moves the effect
                    // back to the creature's root position.
                    effectByName.transform.localPosition = new Vector3(-noumenonTransform.transform.localPosition.x, -componentInParent.BodyHeight, 0f);
                    effectByName.GetComponent<Entity>().changeDir(this.getDir());
                }
                // Uses current HP, not maximum, and truncates. CurrentHp 150 with hp_factor 0.1
                // heals 15, and a creature at 0 HP heals 0.
                int num = (int)((float)componentInParent.propertiesInspector.CurrentHp * this.hp_factor);
                componentInParent.DamageValueShow(num, false, Debuff.DebuffType.None);
                componentInParent.propertiesInspector.CurrentHp += num;
            }
        }
    }
}
