/*
 * A treasure that, once picked up, reacts when its owner is attacked. On a seeded dice roll below
 * refelect_rate it spawns revenge_prefab at the owner, carrying refelect_damage_percent of the
 * damage taken for the owner's team. After each trigger canActive is false until a 10-second
 * countdown in Update has run out.
 */
using UnityEngine;

namespace Solvenex
{
	public class HeartOfRevenge : PropTreasure, Observer
	{
		public int refelect_rate = 30;
		public int refelect_damage_percent = 300;
		public GameObject revenge_prefab;
		/// <summary>
		/// Starts false with the timer at 0, so the first Update after pickup enables it.
		/// </summary>
		bool canActive = false;
		float active_interval_timer = 0f;
		void Update()
		{
			if (!props.isPickup)
			{
				return;
			}
			if (!canActive)
			{
				active_interval_timer -= Time.deltaTime;
				if (active_interval_timer < 0f)
				{
					canActive = true;
					// Reloaded here, so after a trigger the next one needs about 10 seconds of
					// countdown.
					active_interval_timer = 10f;
				}
			}
		}

		protected override void PickUp()
		{
			base.PickUp();
			CharacterBeAttackedSub.GetInstance().addObserver(this);
		}

		public void onNotify(ObEvent obEvent)
		{
			if (!canActive)
			{
				return;
			}
			switch (obEvent.type)
			{
				case ObEventType.CharacterBeAttacked:
					{
						AttackInfo attackInfo = (AttackInfo)obEvent.obj;
						Refelect(attackInfo);
					}
					break;
				default:
					break;
			}
		}
		private void OnDestroy()
		{
			ClearSelfFromSub();
		}
		public void ClearSelfFromSub()
		{
			CharacterBeAttackedSub.GetInstance().removeObserver(this);
		}
		void Refelect(AttackInfo attackInfo)
		{
			if (attackInfo.attacker == null)
			{
				return;
			}
			if (props.owner == null)
			{
				return;
			}
			// The injured character is matched to the owner by name.
			if (attackInfo.injurer.name != props.owner.transform.name)
			{
				return;
			}
			// Same seeded roll as other treasures: the global state is restored, and only the
			// owning client draws the next seed.
			Random.State backup = Random.state;
			UnityEngine.Random.InitState(props.Sync_Seed);
			int dice = UnityEngine.Random.Range(0, 100);
			if (props.IsOwner)
			{
				props.Sync_Seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
			}
			UnityEngine.Random.state = backup;
			if (dice < refelect_rate)
			{
				GameObject go = GameObject.Instantiate(revenge_prefab);
				go.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
				Vector3 pos = props.owner.transform.position;
				pos.y -= 0.02f;
				go.transform.position = pos;
				DamageInfo dam = go.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
				// Example: real_damage 17 × 300 / 100 = 51, in integer math.
				dam.damage = attackInfo.real_damage * refelect_damage_percent / 100;
				dam.tag = "mDamage_collider";
				dam.attacker_team_type = props.owner.MyTeamType;

				// Disables further triggers until Update's countdown re-enables them.
				canActive = false;
				if (props.owner.IsOwner)
				{
					PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
				}
			}
		}
	}
}
