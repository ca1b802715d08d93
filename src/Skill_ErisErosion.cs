/*
 * Casts a timed series of lightning strikes around an owner. InitExtraObj sets the strike damage
 * and, for a hero owner, starts CastPrice, which takes 10% of max HP from the hero after 0.7 s,
 * capped to leave 1 HP. Update keeps the object under its owner and runs trigger_timer down. Each
 * expiry calls TriggerLightning, which aims at a random transform within 9 units in the hero layer
 * (the monster layer for monster owners), or at a random nearby point. Three small strikes are
 * followed by one big strike at 1.5× damage, which ends the sequence and schedules destruction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex{
    public class Skill_ErisErosion : ExtraObjInNet
    {
        public string small_lightning_name;
        public string big_lightning_name;

        private bool isOver;
        private int atk_damage;
        private float trigger_timer;
        private int trigger_counter;
        /// <summary>
        /// Gap between strikes; the first strike instead waits the 0.6 s set in InitExtraObj.
        /// </summary>
        private float trigger_interval = 0.5f;

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            atk_damage = 30;
            trigger_timer = 0.6f;
            if(owner_net != null)
            {
                var hero = owner_net.GetComponent<HeroBase>();
                if(hero != null)
                {
                    // Example: Attack 10 gives 40 for small strikes and (int)(40 × 1.5) = 60 for
                    // the big one.
                    atk_damage = 30 + hero.Attribute.Attack;
                    StartCoroutine(CastPrice());
                }
            }
        }

        IEnumerator CastPrice()
        {
            yield return new WaitForSeconds(0.7f);
            var hero = owner_net.GetComponent<HeroBase>();
            var damage = (int)(0.1f * hero.propertiesInspector.maxHp);
            if(damage > hero.propertiesInspector.CurrentHp) {
                damage = hero.propertiesInspector.CurrentHp - 1;
            }
            hero.BeAttackedByDebuff(damage, Debuff.DebuffType.None, null);
        }

        protected override void Update()
        {
            base.Update();

            if (!IsInitOver) return;
            if (owner_net != null) {
                Vector3 pos = owner_net.transform.position;
                pos.y -= 0.02f;
                transform.position = pos;
            }
            if (isOver)
            {
                return;
            }

            // 攻击技能
            trigger_timer -= Time.deltaTime;
            if (trigger_timer < 0)
            {
                // Trace from init: strikes at about 0.6, 1.1, 1.6 and 2.1 s. At the fourth expiry
                // the counter is 3, so the wait is doubled, but TriggerLightning then raises the
                // counter to 4, fires the big strike and sets isOver, which stops further strikes.
                if (trigger_counter == 3)
                {
                    trigger_timer = trigger_interval * 2;
                }
                else
                {
                    trigger_timer = trigger_interval;
                }
                TriggerLightning();
            }
        }

        void TriggerLightning()
        {
            // Counted before the strike, so calls 1–3 are small and the fourth is big.
            trigger_counter += 1;
            Vector3 pos = Vector3.zero;
            Transform t = null;
            if (ownerType == FlyingobjInfo.OwnerType.Monster)
            {
                t = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.monster_layer, transform, 9f);
            } 
            else
            {
                t = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 9f);
            }
            if (t == null)
            {
                // No target: the strike lands up to 4 units left or right and 1.5 up or down of
                // this object.
                pos = transform.position;
                pos.x += Random.Range(-4f, 4f);
                pos.y += Random.Range(-1.5f, 1.5f);
            }
            else
            {
                pos = t.position;
            }
            
            if (trigger_counter < 4)
            {
                var effect = ddSystem.effectsMgr.getEffectByName(small_lightning_name);
                effect.transform.position = pos;
                var damage = effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();                
                damage.damage = atk_damage;
                // Hit tag depends on owner type: monster owners use "mDamage_collider", all others
                // "eDamage_collider".
                if (ownerType == FlyingobjInfo.OwnerType.Monster)
                {
                    damage.tag = "mDamage_collider";
                }
                else
                {
                    damage.tag = "eDamage_collider";
                }
            }
            else
            {
                var effect = ddSystem.effectsMgr.getEffectByName(big_lightning_name);
                effect.transform.position = pos;
                var damage = effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                damage.damage = (int)(atk_damage * 1.5f);
                if (ownerType == FlyingobjInfo.OwnerType.Monster)
                {
                    damage.tag = "mDamage_collider";
                }
                else
                {
                    damage.tag = "eDamage_collider";
                }
                isOver = true;
                destroy_timer = 1.0f;
            }
        }

    }
}
