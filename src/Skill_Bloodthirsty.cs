/*
 * Timed self-buff for the owning hero. InitExtraObj raises animation speed (on the owner's side
 * only), move speed and attack damage, and attaches two effect objects. Update repeats a small
 * effect every 0.8 s and ends the buff when the hero dies or duration passes. Over then undoes
 * each change and sets destroy_timer. DestroyObj repeats the undo if the object is removed before
 * Over ran, and isOver keeps both from applying.
 */
using UnityEngine;

namespace Solvenex {
    // 嗜血狂暴
    public class Skill_Bloodthirsty : ExtraObjInNet {
        public float duration;
        /// <summary>
        /// Multiplier, e.g. 1.5: animation speed is multiplied by it and moveSpeed_factor gains
        /// 0.5; Over divides by it, so it must be nonzero.
        /// </summary>
        public float speedAdd_factor;
        /// <summary>
        /// Multiplies attack_damage_factor and is divided out again at the end.
        /// </summary>
        public float damageAdd_factor;
        public GameObject inspire_effect_prefab;
        public GameObject inspire_halo_prefab;

        private HeroBase hero;
        private GameObject inspire_effect_obj;
        private GameObject inspire_halo_obj;

        private string berserker_effect_name = "getBerserkerBuff";
        private float berserker_effect_timer;

        private float duration_timer;
        private bool isOver;

        protected override void Start() {
            base.Start();
            if (ownerNetId == 0) {
                // With no owner the buff is marked over, so Update and DestroyObj do nothing
                // further.
                isOver = true;
                return;
            }
        }

        protected override void InitExtraObj() {
            base.InitExtraObj();

            hero = owner_net.GetComponent<HeroBase>();
            if(hero == null) {
                return;
            }
            // Animation speed changes only where hero.IsOwner holds, while the move and damage
            // factors change on every side.
            if (hero.IsOwner) {
                hero.multiplyAnimSpeedFactor(speedAdd_factor);
            }
            // Additive on moveSpeed_factor, so stacked buffs add: two 1.5 buffs raise it by 1.0 in
            // total, and each Over subtracts its own 0.5.
            hero.moveSpeed_factor += speedAdd_factor-1;
            hero.attack_damage_factor *= damageAdd_factor;

            inspire_effect_obj = GameObject.Instantiate(inspire_effect_prefab);
            inspire_effect_obj.transform.name = inspire_effect_prefab.transform.name;
            // The effect hangs on hero.tip and the halo on the hero itself, each copying the
            // prefab's name, scale and rotation.
            inspire_effect_obj.transform.parent = hero.tip;
            inspire_effect_obj.transform.localPosition = new Vector3(0, 0.3f, -0.1f);
            inspire_effect_obj.transform.localScale = inspire_effect_prefab.transform.localScale;
            inspire_effect_obj.transform.localRotation = inspire_effect_prefab.transform.localRotation;

            inspire_halo_obj = GameObject.Instantiate(inspire_halo_prefab);
            inspire_halo_obj.transform.name = inspire_halo_prefab.transform.name;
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
                // isOver is set before Over so that DestroyObj does not undo the buff a second
                // time.
                isOver = true;
                Over();
                return;
            }

            duration_timer += Time.deltaTime;
            if(duration_timer > duration) {
                isOver = true;
                Over();
                return;
            }

            berserker_effect_timer -= Time.deltaTime;
            if(berserker_effect_timer < 0) {
                // Every 0.8 s an effect fetched by name from effectsMgr is parented to the hero's
                // "noumenon" child, placed to cancel that child's local x and lowered by
                // BodyHeight.
                berserker_effect_timer = .8f;

                var effect = ddSystem.effectsMgr.getEffectByName(berserker_effect_name);
                Transform noumenon_t = hero.transform.Find("noumenon");
                effect.transform.parent = noumenon_t;
                effect.transform.localPosition = new Vector3(-noumenon_t.transform.localPosition.x, -hero.BodyHeight, -0.1f);
            }
        }

        

        private void Over() {
            Debug.LogWarning("Over");
            if (inspire_halo_obj != null) {
                Destroy(inspire_halo_obj);
            }
            if (inspire_effect_obj != null) {
                Destroy(inspire_effect_obj);
            }
            if(hero == null) {
                return;
            }
            if (hero.IsOwner) {
                // Exact inverse of InitExtraObj: for 1.5, animation speed is multiplied by 1/1.5,
                // 0.5 is subtracted and damage is divided by 1.5.
                hero.multiplyAnimSpeedFactor(1 / speedAdd_factor);
            }
            hero.moveSpeed_factor -= speedAdd_factor-1;
            hero.attack_damage_factor /= damageAdd_factor;

            destroy_timer = 1;
        }

        // 保险，当删除该弹道对象时，却没有消失时
        protected override void DestroyObj() {
            base.DestroyObj();
            // Reached only when Over never ran; it repeats Over's cleanup but does not set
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
                if (hero.IsOwner) {
                    hero.multiplyAnimSpeedFactor(1 / speedAdd_factor);
                }
                hero.moveSpeed_factor -= speedAdd_factor - 1;
                hero.attack_damage_factor /= damageAdd_factor;
            }
        }
    }
}
