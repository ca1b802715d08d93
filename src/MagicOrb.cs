/*
 * Spawns the magic crystal prefab on the player side through the owner's networked
 * Extra_DamageObject path, with a flight distance of 0. The prop is then consumed.
 */
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// 魔力宝珠.
	/// </summary>
	public class MagicOrb : PropActive 
	{
		public GameObject magicCrystal_prefab;
		public int damage;

		public override void Use()
		{
			base.Use();
			//instantiate_this
			Extra_DamageObject script = this.props.owner.GetComponent<Extra_DamageObject>();
			script.Extra_damageObject_inNet = magicCrystal_prefab;
			script.fly_Dist = 0;
			script.bornExtraDamageObj_inNet(Creature.CreatureType.Player);
			props.DestorySelf();
		}
	}
}
