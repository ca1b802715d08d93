/*
 * Spawns six beam effects 0.11 seconds apart, alternating 0.75 above and below the hero's position
 * read at each spawn, so the beams follow a moving hero. Each plays ImpactLight_takeEffect, is
 * tagged mDamage_collider on its root and its damageObject child, and gets the inspector damage.
 * The six blocks differ only in their vertical sign, so a change to one must be repeated in all
 * six. destroy_timer is set after a final 0.11-second wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class Skill_RuinKing_Charge : ExtraObjInNet
	{
        /// <summary>
        /// The prefab needs an Animator on its root and a noumenon/damageObject child with a
        /// DamageInfo, or each spawn throws.
        /// </summary>
        public GameObject effect_prefab;//光束特效预制体
        /// <summary>
        /// A flat value copied into every beam; it is not scaled by attack.
        /// </summary>
        public int damage;
        protected override void Start()
		{
            base.Start();
        }

		protected override void InitExtraObj()
		{
			base.InitExtraObj();
            StartCoroutine(CreateSword_Process());
        }

		private IEnumerator CreateSword_Process()
		{
            //首发特效
            GameObject effect1 = Instantiate(effect_prefab);
            // Parented to the stage's temp layer instead of this object, so destroying this object
            // does not take the beams with it.
            effect1.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            // The first beam is 0.75 above the hero, and the sign flips for each later beam.
            effect1.transform.position = OwnerHero.transform.position + new Vector3(0, 0.75f, 0);
            // Playing by name requires the effect's controller to have an ImpactLight_takeEffect
            // state.
            effect1.GetComponent<Animator>().Play("ImpactLight_takeEffect");
            effect1.transform.tag = "mDamage_collider";
            effect1.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            effect1.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>().damage = damage;
            // The gaps put the spawns at about 0, 0.11, 0.22, 0.33, 0.44 and 0.55 seconds, with
            // teardown scheduled near 0.66.
            yield return new WaitForSeconds(0.11f);
            GameObject effect2 = Instantiate(effect_prefab);
            effect2.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect2.transform.position = OwnerHero.transform.position + new Vector3(0, -0.75f, 0);
            effect2.GetComponent<Animator>().Play("ImpactLight_takeEffect");
            effect2.transform.tag = "mDamage_collider";
            effect2.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            effect2.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>().damage = damage;
            yield return new WaitForSeconds(0.11f);
            GameObject effect3 = Instantiate(effect_prefab);
            effect3.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect3.transform.position = OwnerHero.transform.position + new Vector3(0, 0.75f, 0);
            effect3.GetComponent<Animator>().Play("ImpactLight_takeEffect");
            effect3.transform.tag = "mDamage_collider";
            effect3.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            effect3.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>().damage = damage;
            yield return new WaitForSeconds(0.11f);
            GameObject effect4 = Instantiate(effect_prefab);
            effect4.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect4.transform.position = OwnerHero.transform.position + new Vector3(0, -0.75f, 0);
            effect4.GetComponent<Animator>().Play("ImpactLight_takeEffect");
            effect4.transform.tag = "mDamage_collider";
            effect4.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            effect4.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>().damage = damage;
            yield return new WaitForSeconds(0.11f);
            GameObject effect5 = Instantiate(effect_prefab);
            effect5.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect5.transform.position = OwnerHero.transform.position + new Vector3(0, 0.75f, 0);
            effect5.GetComponent<Animator>().Play("ImpactLight_takeEffect");
            effect5.transform.tag = "mDamage_collider";
            effect5.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            effect5.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>().damage = damage;
            yield return new WaitForSeconds(0.11f);
            GameObject effect6 = Instantiate(effect_prefab);
            effect6.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect6.transform.position = OwnerHero.transform.position + new Vector3(0, -0.75f, 0);
            effect6.GetComponent<Animator>().Play("ImpactLight_takeEffect");
            effect6.transform.tag = "mDamage_collider";
            effect6.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            effect6.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>().damage = damage;
            yield return new WaitForSeconds(0.11f);
            // Teardown starts only after the last beam, through the base class timer.
            destroy_timer = 1.0f;
        }
    }
}
