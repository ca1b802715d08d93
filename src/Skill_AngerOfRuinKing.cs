/*
 * Plays a buff animation for a hero owner, then places six lightning prefabs 0.2 seconds apart.
 * Each lands on the nearest monster within 6 units of the owner, or at a random spot near this
 * object when none is found. Each strike takes 80% of this object's own damage, which Start sets
 * from the owner's attack times damage_factor. Teardown is scheduled after the last strike.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 帝国之怒技能组件
/// </summary>
namespace Solvenex
{
    public class Skill_AngerOfRuinKing : ExtraObjInNet
    {
        public GameObject lighting_prefab;
        public float damage_factor;

        private HeroBase hero;

        protected override void Start()
        {
            base.Start();
            if (OwnerHero != null)
            {
                DamageInfo tmpDamageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                tmpDamageInfo.damage = (int)(OwnerHero.propertiesInspector.attack*damage_factor);
            }
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void DestroyObj()
        {
            base.DestroyObj();
        }
        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            // If the owner has no HeroBase, nothing is cast and no strikes are spawned.
            hero = owner_net.GetComponent<HeroBase>();
            if (hero == null)
                return;
            animator.Play("ruin_skill_net_madKingAnger_Buff_action");
            // Update(0f) applies the Play at once, so the buff state is current in this same
            // frame.
            animator.Update(0f);
            StartCoroutine(CastExplosionOuter_Process());
        }

        private IEnumerator DelayDisableDamageObject()
        {
            yield return new WaitForSeconds(0.5f);
            transform.Find("noumenon/damageObject").gameObject.SetActive(false);
        }

        private IEnumerator CastExplosionOuter_Process()
        {
            int num = 6;
            for (int i = 0; i < num; i++)
            {
                Transform selected = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.monster_layer, owner_net.transform, 6f);
                GameObject explosion_obj = Instantiate(lighting_prefab);
                if (selected == null)
                {
                    // The int overload of Random.Range excludes its upper bound, so x varies from
                    // -2 to 1 and y from -1 to 0.
                    explosion_obj.transform.position = transform.position + new Vector3(Random.Range(-2, 2), Random.Range(-1,1), 0f);
                }
                else
                {
                    explosion_obj.transform.position = selected.position;
                }
                explosion_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                DamageInfo d_info = explosion_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                DamageInfo m_d_info = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                // Damage is re-read from this object's DamageInfo on every strike and truncated.
                // For example, 100 becomes 80 and 7 becomes 5.
                d_info.damage = (int)(m_d_info.damage * 0.8f);
                d_info.hard_value = 5;
                d_info.tag = m_d_info.tag;
                d_info.attacker_team_type = team_type;
                yield return new WaitForSeconds(0.2f);
            }
            // Teardown goes through the base class timer once all six strikes are placed.
            destroy_timer = 1.0f;

        }


    }
}
