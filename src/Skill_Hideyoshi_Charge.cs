/*
 * Spawns two copies of a charge effect under the stage's temporary layer at 0.1 and 0.4 seconds.
 * The first sits just above the hero and the second just below, then destroy_timer is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// 监石带电光特效左右连砍攻击
	/// </summary>
	public class Skill_Hideyoshi_Charge : ExtraObjInNet
	{
        public GameObject effect_prefab;
		protected override void Start()
		{
			// Start calls InitExtraObj directly and never calls base.Start.
			InitExtraObj();
		}

		protected override void InitExtraObj()
		{
			base.InitExtraObj();
            StartCoroutine(CreateSword_Process());
        }

		private IEnumerator CreateSword_Process()
		{
            yield return new WaitForSeconds(0.1f);
            GameObject effect1 = Instantiate(effect_prefab);
            effect1.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect1.transform.position = OwnerHero.transform.position + new Vector3(0, 0.1f, 0);

            yield return new WaitForSeconds(0.3f);
            GameObject effect2 = Instantiate(effect_prefab);
            effect2.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect2.transform.position = OwnerHero.transform.position + new Vector3(0, -0.1f, 0);
            destroy_timer = 1.0f;
        }
	}
}
