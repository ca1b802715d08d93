/*
 * Runs a buff aura: each hero whose shadow collider touches this trigger is added once to
 * creatureList and buffed, and leaving the trigger schedules the buff's removal two seconds later.
 * Buffing scales animation speed and attack damage by the configured factors, raises
 * moveSpeed_factor additively, and attaches a named effect from the effects manager plus
 * instantiated inspire and halo objects tracked by NetId. Removal reverses each change with the
 * inverse operation and destroys the tracked visuals. Destroying the totem reverses the buff at
 * once for every creature still listed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class BerserkerTotemCollider : Entity
    {
        // Use this for initialization

        string berserker_effect_name = "getBerserkerBuff";
        List<Creature> creatureList;
        DamageInfo damageInfo;
        protected override void Start()
        {
            base.Start();
            damageInfo = transform.GetComponent<DamageInfo>();
            // Damage is fixed at 10 here, overriding whatever value the DamageInfo component was
            // set up with.
            damageInfo.damage = 10;
            inspire_effect_obj = new Dictionary<int, GameObject>();
            inspire_halo_obj = new Dictionary<int, GameObject>();
            inspired_hero_id = new List<int>();
            delayOver_enumerator = null;
            creatureList = new List<Creature>();
            creatureList.Clear();
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
        }

        void OnTriggerStay2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Creature other_creature = other.transform.parent.GetComponent<Creature>();
                // Stay fires on every physics step while overlapping; the list check makes the
                // buff apply only once per creature until it leaves the list.
                if (!creatureList.Contains(other_creature))
                {
                    creatureList.Add(other_creature);
                    BeBerserker(other_creature);
                }

            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Creature other_creature = other.transform.parent.GetComponent<Creature>();
                // Only creatures buffed by this totem get a removal scheduled, and the creature
                // stays listed until that delay ends.
                if (creatureList.Contains(other_creature))
                {
                    BerserkerOver(other);
                }
            }
        }

        void BeBerserkerCirculate()
        {
            // The flag keeps a second call from starting a parallel reapplication loop; nothing
            // shown here clears it.
            if (isRunning)
            {
                return;
            }
            isRunning = true;
            StartCoroutine(BeRecoverManyTimesDelay());
        }

        IEnumerator BeRecoverManyTimesDelay()
        {
            while (true)
            {
                // Each pass calls BeBerserker on every listed creature every 0.5 s, and the loop
                // ends only when Unity stops this object's coroutines.
                for (var i = 0; i < creatureList.Count; i++)
                {
                    BeBerserker(creatureList[i]);
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        void BeBerserker(Creature other)
        {
            Creature creature = other;
            if (creature != null)
            {
                GameObject temp_obj = ddSystem.effectsMgr.getEffectByName(berserker_effect_name);
                if (temp_obj != null)
                {
                    Transform temp_trans = creature.NoumenonTransform;
                    temp_obj.transform.parent = temp_trans;
                    // The x offset cancels the noumenon's own local x and the y offset subtracts
                    // BodyHeight, so the effect lines up horizontally with the creature's root and
                    // sits BodyHeight below the noumenon.
                    temp_obj.transform.localPosition = new Vector3(-temp_trans.transform.localPosition.x, -creature.BodyHeight, 0f);
                }
                creature.multiplyAnimSpeedFactor(speedAdd_factor);
                // moveSpeed_factor is shifted additively so removal can subtract the same amount:
                // a factor of 1.5 moves 1.0 to 1.5 and back to 1.0. Animation speed and damage are
                // multiplied here and later divided by the same factors.
                creature.moveSpeed_factor += (speedAdd_factor - 1);
                creature.attack_damage_factor *= damageAdd_factor;
                GameObject temp_effObj = UnityEngine.Object.Instantiate(inspire_effect_prefab);
                // Only the first object per NetId is stored in the dictionary, so removal destroys
                // that one.
                if (!inspire_effect_obj.ContainsKey(other.NetId))
                {
                    inspire_effect_obj.Add(other.NetId, temp_effObj);
                    temp_effObj.transform.name = inspire_effect_prefab.transform.name;
                    temp_effObj.transform.parent = creature.tip;
                    temp_effObj.transform.localPosition = new Vector3(0, 0.3f, -0.1f);
                    temp_effObj.transform.localScale = inspire_effect_prefab.transform.localScale;
                    temp_effObj.transform.localRotation = inspire_effect_prefab.transform.localRotation;
                }

                GameObject temp_HaloObj = UnityEngine.Object.Instantiate(inspire_halo_prefab);
                if (!inspire_halo_obj.ContainsKey(other.NetId))
                {
                    inspire_halo_obj.Add(other.NetId, temp_HaloObj);
                    temp_HaloObj.transform.name = this.inspire_halo_prefab.transform.name;
                    temp_HaloObj.transform.parent = creature.transform;
                    temp_HaloObj.transform.localPosition = new Vector3(0, 0.16f, 0.1f);
                    temp_HaloObj.transform.localScale = inspire_halo_prefab.transform.localScale;
                    temp_HaloObj.transform.localRotation = inspire_halo_prefab.transform.localRotation;
                }
            }
        }

        void BerserkerOver(Collider2D other)
        {
            // Each exit gets its own delayed removal, so exits close together are all handled.
            delayOver_enumerator = DelayOver(other);
            // StartCoroutine cannot run on an inactive object, so an exit while inactive schedules
            // nothing and the creature stays buffed and listed.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(delayOver_enumerator);
            }
        }

        IEnumerator DelayOver(Collider2D other)
        {
            // The creature is looked up before waiting, searching from the collider's own object
            // upward.
            Creature other_creature = other.transform.GetComponentInParent<Creature>();
            yield return new WaitForSeconds(2);
            // The list check lets the reversal run only for a creature still counted as buffed.
            if (other_creature != null && creatureList.Contains(other_creature))
            {
                if (inspire_halo_obj.ContainsKey(other_creature.NetId) &&
                    inspire_halo_obj[other_creature.NetId] != null)
                {
                    // Destroyed Unity objects compare equal to null, so this guard skips visuals
                    // already removed elsewhere; Remove below is harmless for absent keys.
                    Destroy(inspire_halo_obj[other_creature.NetId]);
                }
                if (inspire_effect_obj.ContainsKey(other_creature.NetId) &&
                    inspire_effect_obj[other_creature.NetId] != null)
                {
                    Destroy(inspire_effect_obj[other_creature.NetId]);
                }
                inspire_halo_obj.Remove(other_creature.NetId);
                inspire_effect_obj.Remove(other_creature.NetId);
                other_creature.multiplyAnimSpeedFactor(1.0f / speedAdd_factor);
                other_creature.moveSpeed_factor -= (speedAdd_factor - 1);
                other_creature.attack_damage_factor /= damageAdd_factor;

            }
            if (creatureList.Contains(other_creature))
            {
                creatureList.Remove(other_creature);
            }
            // Clearing the field only drops the reference to the last scheduled removal; other
            // pending removals keep running.
            delayOver_enumerator = null;
        }

        void BerserkerOverImmediately(Creature other)
        {
            Creature creature = other;
            if (creature != null)
            {
                if (inspire_halo_obj.ContainsKey(creature.NetId) &&
                    inspire_halo_obj[creature.NetId] != null)
                {
                    Destroy(inspire_halo_obj[creature.NetId]);
                }
                if (inspire_effect_obj.ContainsKey(creature.NetId) &&
                    inspire_effect_obj[creature.NetId] != null)
                {
                    Destroy(inspire_effect_obj[creature.NetId]);
                }
                inspire_halo_obj.Remove(creature.NetId);
                inspire_effect_obj.Remove(creature.NetId);
                creature.multiplyAnimSpeedFactor(1.0f / speedAdd_factor);
                creature.moveSpeed_factor -= (speedAdd_factor - 1);
                creature.attack_damage_factor /= damageAdd_factor;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Every listed creature is reversed without delay, because the delayed coroutines stop
            // with this object and could not run.
            for (var i = 0; i <= creatureList.Count - 1; i++)
            {
                BerserkerOverImmediately(creatureList[i]);
            }

            creatureList.Clear();
            inspire_effect_obj.Clear();
            inspire_halo_obj.Clear();
        }

        public GameObject inspire_effect_prefab;
        public GameObject inspire_halo_prefab;
        Dictionary<int, GameObject> inspire_effect_obj;
        Dictionary<int, GameObject> inspire_halo_obj;
        List<int> inspired_hero_id;
        IEnumerator delayOver_enumerator;
        public float speedAdd_factor;
        public float damageAdd_factor;
        bool isRunning;
    }
}
