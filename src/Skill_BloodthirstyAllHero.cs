/*
 * Team-wide version of the berserk buff. At init it finds every living hero on the owner's team,
 * applies the same speed and damage changes to each and attaches an effect above it. Update
 * reverts heroes that die, and ends the whole buff when none remain or duration has passed.
 * DestroyObj runs the same end, which is guarded so that it runs only once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex {
    public class Skill_BloodthirstyAllHero : ExtraObjInNet {
        public float duration;
        public float speedAdd_factor;
        public float damageAdd_factor;
        public GameObject inspire_effect_prefab;

        private float duration_timer;
        private bool isOver;

        private HeroBase ownerHero;

        /// <summary>
        /// buffHeros and inspireEffects stay index-aligned: entry i of each belongs to the same
        /// hero, and Over(int) removes both together.
        /// </summary>
        List<HeroBase> buffHeros = new List<HeroBase>();
        List<GameObject> inspireEffects = new List<GameObject>();

        protected override void InitExtraObj() {
            base.InitExtraObj();
            if (owner_net != null) {
                ownerHero = owner_net.GetComponent<HeroBase>();
            }
            if (ownerHero == null) {
                // Without an owner hero the buff ends at once with empty lists and only sets
                // destroy_timer.
                Over();
                return;
            }
            // Heroes are picked once, here; one that appears or revives later gets nothing. The
            // owner is included if alive.
            HeroBase[] heros = GameObject.FindObjectsOfType<HeroBase>();
            for (int i = 0; i < heros.Length; ++i) {
                var h = heros[i];
                if (!h.IsAlive || h.MyTeamType != ownerHero.MyTeamType) {
                    continue;
                }
                buffHeros.Add(h);
                if (h.IsOwner) {
                    h.multiplyAnimSpeedFactor(speedAdd_factor);
                }
                h.moveSpeed_factor += speedAdd_factor - 1;
                h.attack_damage_factor *= damageAdd_factor;

                var inspire_effect_obj = GameObject.Instantiate(inspire_effect_prefab);
                inspire_effect_obj.transform.name = inspire_effect_prefab.transform.name;
                inspire_effect_obj.transform.parent = h.tip;
                inspire_effect_obj.transform.localPosition = new Vector3(0, 0.3f, -0.1f);
                inspire_effect_obj.transform.localScale = inspire_effect_prefab.transform.localScale;
                inspire_effect_obj.transform.localRotation = inspire_effect_prefab.transform.localRotation;

                inspireEffects.Add(inspire_effect_obj);
            }
        }

        protected override void Update() {
            base.Update();

            if (!this.IsInitOver || isOver) {
                return;
            }

            // The loop runs backward so that RemoveAt inside Over(i) does not skip the next entry.
            for (int i = buffHeros.Count-1; i >= 0; --i) {
                if (!buffHeros[i].IsAlive) {
                    Over(i);
                }
            }

            if (buffHeros.Count == 0) {
                Over();
                return;
            }

            duration_timer += Time.deltaTime;
            if (duration_timer > duration) {
                Over();
            }
        }

        /// <summary>
        /// Undoes one hero's buff with the inverse operations (divide, subtract, divide) and drops
        /// index i from both lists; a destroyed hero is simply removed.
        /// </summary>
        private void Over(int i) {
            HeroBase hero = buffHeros[i];
            GameObject inspire_effect_obj = inspireEffects[i];
            if (inspire_effect_obj != null) {
                Destroy(inspire_effect_obj);
            }
            if (hero != null) {
                if (hero.IsOwner) {
                    hero.multiplyAnimSpeedFactor(1 / speedAdd_factor);
                }
                hero.moveSpeed_factor -= speedAdd_factor - 1;
                hero.attack_damage_factor /= damageAdd_factor;
            }
            buffHeros.RemoveAt(i);
            inspireEffects.RemoveAt(i);
        }

        private void Over() {
            // The guard makes the full end run once, so DestroyObj after a normal end reverts
            // nothing twice.
            if (isOver) {
                return;
            }
            isOver = true;
            Debug.LogWarning("Skill_BloodthirstyAllHero Over");
            for (int i = buffHeros.Count - 1; i >= 0; --i) {
                Over(i);
            }

            destroy_timer = 1;
        }

        protected override void DestroyObj() {
            // Reverting before the base cleanup covers removal before the duration ran out.
            Over();
            base.DestroyObj();
        }
    }
}
