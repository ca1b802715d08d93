/*
 * A treasure that, once picked up, listens for character attacks. When its owner hits a monster
 * and more than duration seconds have passed since the last heal, it rolls a seeded 0–99 dice;
 * below trigger_percent it heals the owner by a share of their attack, shows the number and plays
 * an effect.
 */
using UnityEngine;

namespace Solvenex
{
	public class HairOfLilith : PropTreasure, Observer
	{
		public int trigger_percent = 15;
		public float recovery_hp_percent = 0.3F;
		public int duration = 10;
		/// <summary>
		/// Measured in realtimeSinceStartup, so the first heal also needs more than duration
		/// seconds since startup.
		/// </summary>
		private float last_time = 0f;
		protected override void PickUp()
		{
			base.PickUp();
			CharacterAttackSub.GetInstance().addObserver(this);
		}

		public void onNotify(ObEvent obEvent)
		{
			switch (obEvent.type)
			{
				case ObEventType.CharacterAttack:
					{
						if (props.owner == null)
						{
							return;
						}
						if (Time.realtimeSinceStartup - last_time > duration)
						{
							AttackInfo attackInfo = (AttackInfo)obEvent.obj;
							// The attacker is matched to the owner by GameObject name, not by
							// reference.
							if (attackInfo != null && attackInfo.attacker != null
							&& attackInfo.attacker.name == props.owner.name)
							{
								Trigger(attackInfo);
							}
						}
					}
					break;
				default:
					break;
			}
		}
		public void ClearSelfFromSub()
		{
			CharacterAttackSub.GetInstance().removeObserver(this);
		}
		private void OnDestroy()
		{
			ClearSelfFromSub();
		}
		void Trigger(AttackInfo attackInfo)
		{
			if (attackInfo.injurer != null)
			{
				Monster monster = attackInfo.injurer.GetComponent<Monster>();
				if (monster != null)
				{
					// The global random state is saved and restored, so seeding with Sync_Seed
					// does not disturb other random use. Only the owning client draws a new seed
					// afterwards.
					Random.State backup = Random.state;
					UnityEngine.Random.InitState(props.Sync_Seed);
					int dice = Random.Range(0, 100);
					if (props.IsOwner)
					{
						props.Sync_Seed = Random.Range(int.MinValue + 1, int.MaxValue - 1);
					}
					Random.state = backup;
					if (dice < trigger_percent)
					{
						last_time = Time.realtimeSinceStartup;
						// Example: attack 47 × 0.3 = 14.1, healed as 14.
						int change_hp = (int)(props.owner.propertiesInspector.attack * recovery_hp_percent);
						props.owner.propertiesInspector.CurrentHp += change_hp;
						props.owner.DamageValueShow(change_hp);
						if (props.owner.IsOwner)
						{
							PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
						}
						ShowEffect();
					}
				}
			}
		}

		void ShowEffect()
		{
			GameObject effect = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
			Vector3 pos = Vector3.zero;
			pos.x = props.owner.transform.position.x;
			pos.y = props.owner.transform.position.y;
			// The effect is placed 0.1 below the owner's position, with z set to 0.
			pos.y -= 0.1f;
			effect.transform.position = pos;
		}
	}
}
