/*
 * Implements a two-mode skill object tied to a hero. With IsBuff set, it raises the hero's attack,
 * lowers defence and speeds movement for duration seconds, with an attached effect; otherwise it
 * fires two waves of explosions around the owner. Start scales this object's damageObject by the
 * owner's attack, and InitExtraObj picks the mode. In buff mode, Update counts the time and
 * BuffOver undoes the stat changes. In explosion mode, two chained coroutines copy 80% of this
 * object's damage into pooled effects and then call DestroyObj, which also runs BuffOver.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace Solvenex
{
    public class Skill_AngerOfMadking : ExtraObjInNet
    {
        /// <summary>
        /// Read in InitExtraObj: true applies the stat buff, false fires the explosion waves
        /// instead.
        /// </summary>
        public bool IsBuff = false;
        public float duration = 8f;
        public GameObject buffEffect_prefab;
        public float damage_factor;

        public string explosion_effect_name;

        private GameObject buffEffectObj;

        private float duration_timer;
        private HeroBase hero;
        /// <summary>
        /// Set only after the buff is applied. BuffOver checks and clears it, so the +10 attack,
        /// -10 defence and +0.2 speed changes are undone at most once, even though both Update and
        /// DestroyObj call BuffOver.
        /// </summary>
        bool isTriggerBuff = false;
        protected override void Start()
        {
            base.Start();
            if (OwnerHero != null)
            {
                DamageInfo dmgInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

                // The int cast truncates, so attack 25 with damage_factor 1.5 gives 37.5, stored
                // as 37. With no OwnerHero this is skipped and the damageObject keeps its prefab
                // value.
                dmgInfo.damage = (int)(OwnerHero.propertiesInspector.attack * this.damage_factor);
            }
        }
        protected override void Update()
        {
            base.Update();
            if (isTriggerBuff)
            {
                duration_timer += Time.deltaTime;
                if (duration_timer > duration)
                {
                    BuffOver();
                }
            }
        }

        protected override void DestroyObj()
        {
            base.DestroyObj();
            BuffOver();
        }
        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            hero = owner_net.GetComponent<HeroBase>();
            // Without a HeroBase on the owner neither mode runs, and no stats are touched.
            if (hero == null)
                return;
            if (IsBuff)
            {
                isTriggerBuff = true;
                hero.propertiesInspector.attack += 10;
                hero.propertiesInspector.defence -= 10;
                hero.moveSpeed_factor += 0.2f;

                buffEffectObj = Instantiate(buffEffect_prefab) as GameObject;
                // Parenting to NoumenonTransform makes the effect move with the hero; the fixed
                // local offset places it relative to that transform.
                buffEffectObj.transform.parent = hero.NoumenonTransform;
                buffEffectObj.transform.localScale = Vector3.one;
                buffEffectObj.transform.localPosition = new Vector3(-0.4f, -0.32f, 0f);
                // In buff mode the skill's own damageObject stays active for only half a second.
                StartCoroutine(DelayDisableDamageObject());
            }
            else
            {
                StartCoroutine(CastExplosionOuter_Process());
            }
        }

        IEnumerator DelayDisableDamageObject()
        {
            yield return new WaitForSeconds(0.5f);
            transform.Find("noumenon/damageObject").gameObject.SetActive(false);
        }

        void BuffOver()
        {

            if (isTriggerBuff&&hero!=null)
            {
                isTriggerBuff = false;
                hero.propertiesInspector.attack -= 10;
                hero.propertiesInspector.defence += 10;
                hero.moveSpeed_factor -= 0.2f;

                if (buffEffectObj != null)
                {
                    Destroy(buffEffectObj);
                }
                destroy_timer = 1f;
            }
            destroy_timer = 1f;
        }

        IEnumerator CastExplosionOuter_Process()
        {
            yield return new WaitForEndOfFrame();
            // Outer ring of six points: two on each side at x ±2, y ±0.5, plus one above and one
            // below at y ±1.
            List<Vector2> explosion_pos = new List<Vector2>();
            // Each wave reads the owner's position when it fires, so the inner wave, 0.5 s later,
            // is centred on wherever the owner is by then.
            explosion_pos.Add(owner_net.transform.position + new Vector3(2f, 0.5f));
            explosion_pos.Add(owner_net.transform.position + new Vector3(2f, -0.5f));
            explosion_pos.Add(owner_net.transform.position + new Vector3(0f, 1f));
            explosion_pos.Add(owner_net.transform.position + new Vector3(-2f, 0.5f));
            explosion_pos.Add(owner_net.transform.position + new Vector3(-2f, -0.5f));
            explosion_pos.Add(owner_net.transform.position + new Vector3(0f, -1f));
            for (int i = 0; i < explosion_pos.Count; i++)
            {
                GameObject explostion_obj = ddSystem.effectsMgr.getEffectByName(explosion_effect_name);
                explostion_obj.transform.position = explosion_pos[i];

                DamageInfo explostion_dmgInfo = explostion_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                DamageInfo dmgInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                // Each explosion gets 80% of this object's damage, truncated: 37 becomes 29 (from
                // 29.6). It also carries this object's tag and team_type.
                explostion_dmgInfo.damage = (int)(dmgInfo.damage * 0.8f);
                explostion_dmgInfo.tag = dmgInfo.tag;
                explostion_dmgInfo.attacker_team_type = this.team_type;
            }

            yield return new WaitForSeconds(0.5f);

            // Yielding the inner coroutine runs it inside this one, so the inner wave starts 0.5 s
            // after the outer wave.
            yield return CastExplosionInner_Process();
        }

        IEnumerator CastExplosionInner_Process()
        {
            List<Vector2> explosion_pos = new List<Vector2>();
            // Inner ring of four points, one unit from the owner along each axis.
            explosion_pos.Add(owner_net.transform.position + new Vector3(1f, 0f));
            explosion_pos.Add(owner_net.transform.position + new Vector3(0f, 1f));
            explosion_pos.Add(owner_net.transform.position + new Vector3(0f, -1f));
            explosion_pos.Add(owner_net.transform.position + new Vector3(-1f, 0f));
            for (int i = 0; i < explosion_pos.Count; i++)
            {
                GameObject explostion_obj = ddSystem.effectsMgr.getEffectByName(explosion_effect_name);
                explostion_obj.transform.position = explosion_pos[i];

                DamageInfo explostion_dmgInfo = explostion_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                DamageInfo dmgInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                explostion_dmgInfo.damage = (int)(dmgInfo.damage * 0.8f);
                explostion_dmgInfo.tag = dmgInfo.tag;
                explostion_dmgInfo.attacker_team_type = this.team_type;
            }
            yield return new WaitForEndOfFrame();
            // DestroyObj also calls BuffOver, but in this mode isTriggerBuff is false, so no stats
            // change.
            DestroyObj();
        }
    }
}
