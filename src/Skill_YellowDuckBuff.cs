/*
 * Timed buff for the owning hero that adds a flat critical bonus and multiplies attack damage,
 * calling hero.PickUpRectfyProper after applying the change and after undoing it. Update repeats a
 * "getYellowDuckBuff" effect every 0.8 s and calls Over when the hero dies or duration runs out.
 * Over reverts the attributes and sets destroy_timer, and DestroyObj reverts them only if Over has
 * not run.
 */
using System;
using UnityEngine;

namespace Solvenex {
    // 小黄鸭buff
    public class Skill_YellowDuckBuff : ExtraObjInNet {
        public float duration;
        /// <summary>
        /// Flat amount added to Attribute.Critical and subtracted again at the end, e.g. 10 raises
        /// critical by exactly 10 for the buff's lifetime.
        /// </summary>
        public int criticalAdd;
        /// <summary>
        /// Multiplier on attack_damage_factor that is undone by division, so it must be nonzero.
        /// </summary>
        public float damageAdd_factor;
        public GameObject inspire_effect_prefab;
        public GameObject inspire_halo_prefab;

        private HeroBase hero;
        private GameObject inspire_effect_obj;
        private GameObject inspire_halo_obj;

        private string berserker_effect_name = "getYellowDuckBuff";
        private float berserker_effect_timer;

        private float duration_timer;
        private bool isOver;

        protected override void Start() {
            base.Start();
            if (ownerNetId == 0) {
                // With no owner the buff is marked over, so Update and DestroyObj leave everything
                // alone.
                isOver = true;
            }
        }

        protected override void InitExtraObj() {
            base.InitExtraObj();

            hero = owner_net.GetComponent<HeroBase>();
            if(hero == null) {
                return;
            }

            // Stacked buffs unwind to the same values because each one subtracts and divides its
            // own amounts, e.g. a damage factor of 1 × 1.5 × 2 returns to 1.
            hero.Attribute.Critical += criticalAdd;
            hero.attack_damage_factor *= damageAdd_factor;

            hero.PickUpRectfyProper();

            inspire_effect_obj = GameObject.Instantiate(inspire_effect_prefab);
            inspire_effect_obj.transform.name = inspire_effect_prefab.transform.name;
            inspire_effect_obj.transform.parent = hero.tip;
            inspire_effect_obj.transform.localPosition = new Vector3(0, 0.3f, -0.1f);
            inspire_effect_obj.transform.localScale = inspire_effect_prefab.transform.localScale;
            inspire_effect_obj.transform.localRotation = inspire_effect_prefab.transform.localRotation;

            inspire_halo_obj = GameObject.Instantiate(inspire_halo_prefab);
            inspire_halo_obj.transform.name = inspire_halo_prefab.transform.name;
            // The halo hangs on the hero root, while the effect above hangs on hero.tip.
            inspire_halo_obj.transform.parent = hero.transform;
            inspire_halo_obj.transform.localPosition = new Vector3(0, 0.16f, 0.1f);
            inspire_halo_obj.transform.localScale = inspire_halo_prefab.transform.localScale;
            inspire_halo_obj.transform.localRotation = inspire_halo_prefab.transform.localRotation;
        }

        protected override void Update() {
            base.Update();

            if (!this.IsInitOver) {
                return;
            }
            if(isOver) {
                return;
            }
            if(hero == null) {
                return;
            }
            if (!hero.IsAlive) {
                Over();
                return;
            }

            duration_timer += Time.deltaTime;
            if(duration_timer > duration) {
                Over();
                return;
            }

            berserker_effect_timer -= Time.deltaTime;
            // Every 0.8 s a named effect is parented to the "noumenon" child, offset to cancel its
            // local x and dropped by BodyHeight.
            if(berserker_effect_timer < 0) {
                berserker_effect_timer = .8f;

                var effect = ddSystem.effectsMgr.getEffectByName(berserker_effect_name);
                Transform noumenon_t = hero.transform.Find("noumenon");
                effect.transform.parent = noumenon_t;
                effect.transform.localPosition = new Vector3(-noumenon_t.transform.localPosition.x, -hero.BodyHeight, -0.1f);
            }
        }

        private void Over() {
            // Set first, so Update stops and DestroyObj skips a second revert.
            isOver = true;
            Debug.LogWarning("Over");
            if (inspire_halo_obj != null) {
                Destroy(inspire_halo_obj);
            }
            if (inspire_effect_obj != null) {
                Destroy(inspire_effect_obj);
            }
            // If no hero was found at init, nothing was applied and destroy_timer stays unset.
            if(hero == null) {
                return;
            }
            hero.Attribute.Critical -= criticalAdd;
            hero.attack_damage_factor /= damageAdd_factor;

            hero.PickUpRectfyProper();

            destroy_timer = 1;
        }

        // 保险，当删除该弹道对象时，却没有消失时
        protected override void DestroyObj() {
            base.DestroyObj();
            // Removal before the buff ended: the same revert as Over, but without setting
            // destroy_timer.
            if (!isOver) {
                if (inspire_halo_obj != null) {
                    Destroy(inspire_halo_obj);
                }
                if (inspire_effect_obj != null) {
                    Destroy(inspire_effect_obj);
                }
                if (hero == null) {
                    return;
                }
                hero.Attribute.Critical -= criticalAdd;
                hero.attack_damage_factor /= damageAdd_factor;

                hero.PickUpRectfyProper();
            }
        }
    }
}
