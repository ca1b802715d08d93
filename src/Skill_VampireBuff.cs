/*
 * Timed lifesteal buff for the owning hero. InitExtraObj registers this object as an observer with
 * the CharacterAttackSub singleton and attaches an effect. onNotify then heals the owner whenever
 * an attack by the owner lands on a living monster. Update shows a recurring effect every 0.8 s
 * and calls Over when the hero dies or duration passes. Over, or DestroyObj if Over never ran,
 * unregisters the observer.
 */
using System;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    // 吸血buff
    public class Skill_VampireBuff : ExtraObjInNet ,Observer {
        /// <summary>
        /// Fraction of the owner's attack value that is healed on each qualifying hit.
        /// </summary>
        public float recovery_percent;
        public ParticleSystem hit_ps;

        public float duration;
        public GameObject inspire_effect_prefab;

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
                // With no owner, isOver makes onNotify, Update and DestroyObj skip all work.
                isOver = true;
            }
        }

        protected override void InitExtraObj() {
            base.InitExtraObj();
            hero = owner_net.GetComponent<HeroBase>();
            if (hero == null) {
                return;
            }

            // Registration happens only when the owner has a HeroBase; Over and DestroyObj remove
            // it again through ClearSelfFromSub.
            CharacterAttackSub.GetInstance().addObserver(this);

            inspire_effect_obj = GameObject.Instantiate(inspire_effect_prefab);
            inspire_effect_obj.transform.name = inspire_effect_prefab.transform.name;
            inspire_effect_obj.transform.parent = hero.tip;
            inspire_effect_obj.transform.localPosition = new Vector3(0, 0.3f, -0.1f);
            inspire_effect_obj.transform.localScale = inspire_effect_prefab.transform.localScale;
            inspire_effect_obj.transform.localRotation = inspire_effect_prefab.transform.localRotation;
        }

        public void onNotify(ObEvent obEvent) {
            // Over sets isOver first, so any event arriving after the end is ignored.
            if (isOver) {
                return;
            }
            if (owner_net == null) {
                return;
            }
            if (duration_timer < 0) {
                return;
            }
            ObEventType nType = obEvent.type;  //获取事件类型
            switch (nType) {
                case ObEventType.CharacterAttack: {
                    AttackInfo aInfo = (AttackInfo)obEvent.obj;
                        // The attacker is matched to the owner by object name, not by reference,
                        // so any object with the same name counts as the owner.
                        if (aInfo.attacker.name.Equals(owner_net.transform.name)) {
                            var monster = aInfo.injurer.GetComponent<Monster>();
                            if (monster != null && monster.IsAlive) {
                                Hero h = owner_net.GetComponent<Hero>();
                                // The heal is the Hero's attack times recovery_percent, truncated
                                // toward zero, e.g. attack 37 at 0.2 gives 7.4 and heals 7.
                                int addHp = (int)(h.propertiesInspector.attack * recovery_percent);
                                h.propertiesInspector.CurrentHp += addHp;
                                h.DamageValueShow(addHp);

                                // Visual and sound feedback for the heal; the effect is attached
                                // to the hero at local z -0.2.
                                var effect = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
                                effect.transform.parent = h.transform;
                                effect.transform.localPosition = new Vector3(0, 0, -.2f);

                                ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_supply.ToString());
                            }
                        }
                    }
                    break;
            }
        }

        public void ClearSelfFromSub() {
            CharacterAttackSub.GetInstance().removeObserver(this);
        }

        protected override void Update() {
            base.Update();

            if (!this.IsInitOver) {
                return;
            }
            if (isOver) {
                return;
            }
            if (hero == null) {
                return;
            }
            if (!hero.IsAlive) {
                Over();
                return;
            }

            duration_timer += Time.deltaTime;
            if (duration_timer > duration) {
                Over();
                return;
            }
            
            berserker_effect_timer -= Time.deltaTime;
            if (berserker_effect_timer < 0) {
                // The same recurring 0.8 s effect as the other buffs, placed under the "noumenon"
                // child to cancel its local x and lowered by BodyHeight.
                berserker_effect_timer = .8f;

                var effect = ddSystem.effectsMgr.getEffectByName(berserker_effect_name);
                Transform noumenon_t = hero.transform.Find("noumenon");
                effect.transform.parent = noumenon_t;
                effect.transform.localPosition = new Vector3(-noumenon_t.transform.localPosition.x, -hero.BodyHeight, -0.1f);
            }
        }

        private void Over() {
            isOver = true;
            Debug.LogWarning("Over");
            if (inspire_halo_obj != null) {
                Destroy(inspire_halo_obj);
            }
            if (inspire_effect_obj != null) {
                Destroy(inspire_effect_obj);
            }
            // Without a hero nothing was registered, so there is nothing to remove and
            // destroy_timer is left unset.
            if (hero == null) {
                return;
            }
            ClearSelfFromSub();

            destroy_timer = 1;
        }

        // 保险，当删除该弹道对象时，却没有消失时
        protected override void DestroyObj() {
            base.DestroyObj();
            // Reached only if Over never ran: removes the effect and the observer registration.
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
                ClearSelfFromSub();
            }
        }
    }
}
