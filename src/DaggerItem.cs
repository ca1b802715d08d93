/*
 * Throws a dagger through the owner's Extra_DamageObject. Damage is written to the owner's
 * damageObject first. The magic scabbard type then picks the dagger prefab and a bonus, and the
 * KnivesParty daily task may double the result. Last, the flight distance, target and spawn are
 * set and the prop is consumed.
 */
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// 飞刀（道具）.
	/// </summary>
	public class DaggerItem : PropActive
	{
		public GameObject dagger_prefab;

		public GameObject dagger_fire_prefab;
		public GameObject dagger_ice_prefab;
		public GameObject dagger_poison_prefab;
		public GameObject dagger_electric_prefab;

			/////// 额外伤害(除去法强修正部分)
		public int extra_damage = 20;
			// 最大飞行距离
		public float fly_dist = 6.0f;


		public override void Use()
		{
			base.Use();
			{
				//设置伤害
				DamageInfo damage_info = this.props.owner.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
				damage_info.damage = (int)(( extra_damage + this.props.owner.Attribute.Attack * 1.5f) * this.props.owner.actPropsDamageFactor);
				//instantiate extra_damage_obj
				Extra_DamageObject script = this.props.owner.GetComponent<Extra_DamageObject>();

				// Each elemental scabbard swaps in its matching prefab and adds a flat 10. None
				// keeps the plain dagger and the base damage.
				if (this.props.owner.magicScabbardType == MagicScabbardOfDagger.MagicScabbardType.None)
				{
					script.extra_damageObject = dagger_prefab;
				}
				else if (this.props.owner.magicScabbardType == MagicScabbardOfDagger.MagicScabbardType.Fire)
				{
					script.extra_damageObject = dagger_fire_prefab;

					damage_info.damage += 10;
				}
				else if (this.props.owner.magicScabbardType == MagicScabbardOfDagger.MagicScabbardType.Ice)
				{
					script.extra_damageObject = dagger_ice_prefab;

					damage_info.damage += 10;
				}
				else if (this.props.owner.magicScabbardType == MagicScabbardOfDagger.MagicScabbardType.Poison)
				{
					script.extra_damageObject = dagger_poison_prefab;

					damage_info.damage += 10;
				}
				else if (this.props.owner.magicScabbardType == MagicScabbardOfDagger.MagicScabbardType.Electric)
				{
					script.extra_damageObject = dagger_electric_prefab;

					damage_info.damage += 10;
				}

				// 如果不加这句，飞刀造成本职业玩家自己受伤
				damage_info.attacker_team_type = this.props.owner.MyTeamType;
				if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.KnivesParty))
				{
					// Doubling comes after the scabbard bonus: Attack 10, factor 1 and a fire
					// scabbard give 35 + 10 = 45, then 90.
					damage_info.damage = Mathf.FloorToInt(damage_info.damage * 2f);
				}
				script.fly_Dist = fly_dist;
				script.MsgSetupAttackTarget(this.props.owner.transform);
				script.bornExtraDamageObj(Creature.CreatureType.Player);
				this.props.DestorySelf();

			}

			
		}
	
	}
}
