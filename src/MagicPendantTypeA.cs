/*
 * Fires a ray from 0.3 units ahead of the owner under the temporary-objects layer, copying the
 * owner's scale and facing. Its damageObject is tagged and given scaled damage and a hard value of
 * 25, and then the prop is consumed.
 */
using UnityEngine;


namespace Solvenex
{
	/// <summary>
	/// 魔导宝石.
	/// </summary>
	public class MagicPendantTypeA : PropActive 
	{
		public GameObject magicPendantTypeA_ray_prefab;
		
		public override void Start()
		{
			base.Start();
		}

		public override void Use()
		{
			base.Use();
			//instantiate this.
			GameObject pRay = GameObject.Instantiate(magicPendantTypeA_ray_prefab) as GameObject;
			pRay.transform.parent = this.ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			pRay.transform.localScale = props.owner.transform.localScale;
			Entity entity = pRay.GetComponent<Entity>();
			entity.changeDir(props.owner.getDir());

			Vector3 posToHost = props.owner.transform.localPosition;
			posToHost.x = posToHost.x +props.owner.getDir() *0.3f;
			pRay.transform.localPosition = posToHost;
			
			Transform trans = pRay.transform.Find("noumenon/damageObject");
			trans.tag = "mDamage_collider";
			DamageInfo damage_info = trans.GetComponent<DamageInfo>();
			// Twice the inspector attack, times the prop damage factor: attack 20 with factor 1.5
			// gives 60.
			damage_info.damage = (int)(( props.owner.propertiesInspector.attack) * 2 *  props.owner.actPropsDamageFactor);
			damage_info.hard_value = 25;
			// 如果不加这句，会造成本职业玩家自己受伤
			damage_info.attacker_team_type = this.props.owner.MyTeamType;
			props.DestorySelf();
			
		}
	}
}
