/*
 * Sets damage on the owner's own damageObject. It then gives the owner's Extra_DamageObject the
 * boomerang prefab, the flight distance and the owner as target, spawns the object on the player
 * side and consumes the prop.
 */
using UnityEngine;

using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	/// <summary>
	/// 回旋镖.
	/// </summary>
	public class Boomerang : PropActive 
	{
		public GameObject boomerang_prefab;
		/////// 额外伤害(除去法强修正部分)
		public int extra_damage = 20;
		// 最大飞行距离
		public float fly_dist = 6.0f;


		public override void Use()
		{
			base.Use();
			//设置伤害
			DamageInfo damage_info = this.props.owner.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			// With Attack 10 and factor 1 this is 20 + 15 = 35, and the cast drops any fraction.
			damage_info.damage = (int)(( extra_damage + this.props.owner.Attribute.Attack * 1.5f) * this.props.owner.actPropsDamageFactor);
			//instantiate extra_damage_obj
			Extra_DamageObject script = this.props.owner.GetComponent<Extra_DamageObject>();
			script.extra_damageObject = boomerang_prefab;
			script.fly_Dist = fly_dist;
			script.MsgSetupAttackTarget(this.props.owner.transform);
			script.bornExtraDamageObj(Creature.CreatureType.Player);
			this.props.DestorySelf();
		}
	}
}
