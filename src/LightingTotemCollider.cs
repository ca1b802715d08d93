/*
 * Spawns damaging lightning effects at intervals around a totem. The trigger callbacks keep a list
 * of creatures whose shadow colliders are inside the trigger. Update counts down a randomised
 * timer, and each time it expires it picks a spot near a random listed creature, or a random spot
 * around the totem if the list is empty. The effect is taken from the effects manager and given
 * atk_damage. A stage-change notification stops all further casts. The totem registers with the
 * stage-change subject in Start and unregisters when destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class LightingTotemCollider : Entity, Observer
    {
        private List<Creature> creatureList;
        private DamageInfo damageInfo;
        public GameObject lightling_prefab;
        public float cast_interval;
        /// <summary>
        /// Starts at 0, so the first Update with a positive deltaTime casts at once.
        /// </summary>
        private float cast_timer;
        private bool isOver;
        public int atk_damage;

        protected override void Start()
        {
            base.Start();
            this.damageInfo = base.transform.GetComponent<DamageInfo>();
            this.damageInfo.damage = 10;
            this.creatureList = new List<Creature>();
            this.creatureList.Clear();
            BeforeStageChangeSub.getInstance().addObserver(this);
        }

        protected override void Update()
        {
            base.Update();
            if (this.isOver)
            {
                return;
            }
            this.cast_timer -= Time.deltaTime;
            if (this.cast_timer < 0f)
            {
                Debug.LogWarning("Totem L Num :" + this.creatureList.Count);
                // With cast_interval 2, the next cast comes after 1.6 to 2.4 seconds.
                this.cast_timer = UnityEngine.Random.Range(0.8f, 1.2f) * this.cast_interval;
                // The integer Range excludes its maximum, so the x offset is a whole number from
                // -8 to 7 and the y offset from -2 to 1.
                Vector3 cast_pos = base.transform.position + new Vector3((float)UnityEngine.Random.Range(-8, 8), (float)UnityEngine.Random.Range(-2, 2), 0f);
                if (this.creatureList.Count > 0)
                {
                    int index = UnityEngine.Random.Range(0, this.creatureList.Count);
                    // The integer x range gives only -1 or 0, while y is a float from -0.5 to 0.5.
                    cast_pos = this.creatureList[index].transform.position + new Vector3((float)UnityEngine.Random.Range(-1, 1), UnityEngine.Random.Range(-0.5f, 0.5f), 0f);
                }
                this.RpcCastCrystal(cast_pos);
            }
        }

        /// <summary>
        /// Stay fires on every physics step while a collider is inside, so the Contains check keeps
        /// each creature listed only once.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {
            if (other.gameObject.tag == "monster_shadow" || other.gameObject.tag == "shadow")
            {
                Creature component = other.transform.parent.GetComponent<Creature>();
                if (!this.creatureList.Contains(component))
                {
                    this.creatureList.Add(component);
                }
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.tag == "monster_shadow" || other.gameObject.tag == "shadow")
            {
                Creature component = other.transform.parent.GetComponent<Creature>();
                if (this.creatureList.Contains(component))
                {
                    this.creatureList.Remove(component);
                }
            }
        }

        /// <summary>
        /// The spawned effect faces the totem's direction, and its damage collider gets atk_damage
        /// rather than the totem's own damage of 10.
        /// </summary>
        private void RpcCastCrystal(Vector3 cast_pos)
        {
            GameObject effectByName = this.ddSystem.effectsMgr.getEffectByName(this.lightling_prefab.name);
            effectByName.transform.position = cast_pos;
            effectByName.GetComponent<Entity>().changeDir(this.getDir());
            DamageInfo component = effectByName.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Setting tag on a component changes the tag of its whole GameObject.
            component.tag = "damage_collider";
            component.damage = this.atk_damage;
        }

        public void onNotify(ObEvent obEvent)
        {
            ObEventType type = obEvent.type;
            // Other event types are ignored. Once set, isOver is never cleared here, so casting
            // stays stopped.
            if (type == ObEventType.BeforeStageChange)
            {
                this.isOver = true;
            }
        }

        public void ClearSelfFromSub()
        {
            BeforeStageChangeSub.getInstance().removeObserver(this);
        }

        /// <summary>
        /// Unregistering keeps the subject from notifying a destroyed totem.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.ClearSelfFromSub();
        }
    }
}
