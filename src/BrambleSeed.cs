/*
 * Hands the seed prefab to the owner's Extra_DamageObject as its networked object, spawns it on
 * the player side and consumes the prop.
 */
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// 金属胸针（洛丽塔）-道具-荆棘种子.
	/// </summary>
	public class BrambleSeed : PropActive
	{
		public GameObject seed_prefab;


		public override void Use()
		{
			base.Use();
			Debug.LogWarning(name+"  use  "+props.NetId);
			//instantiate_this
			Extra_DamageObject script = this.props.owner.GetComponent<Extra_DamageObject>();
			script.Extra_damageObject_inNet = seed_prefab;
			script.bornExtraDamageObj_inNet(Creature.CreatureType.Player);
			this.props.DestorySelf();
		}
	}
}
