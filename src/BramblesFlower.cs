/*
 * Gives the owner's attacks a seeded chance to poison the monster they hit. It subscribes to
 * CharacterAttackSub on pickup. For each attack by the owner it draws a roll from props.Sync_Seed.
 * On a hit it applies a Poisoned debuff, fires the passive trigger and moves the poison effect
 * onto the target. A 0.5 second cooldown blocks further rolls.
 */
using System;
using UnityEngine;

namespace Solvenex
{
	public class BramblesFlower : PropTreasure, Observer
	{
		/// <summary>
		/// Remaining cooldown in seconds; Update counts it down and onNotify ignores events while
		/// it is positive.
		/// </summary>
		private float canEffect_timer;

		private const float canEffect_interval = 0.5f;

		/// <summary>
		/// Compared with Random.Range(0, 100), so a value of 20 succeeds on rolls 0 to 19, which is
		/// 20 of 100.
		/// </summary>
		public float poinsoned_pro = 20f;

		public int duration = 3;

		public int damage = 5;

		protected override void PickUp()
		{
			base.PickUp();
			CharacterAttackSub.GetInstance().addObserver(this);
		}

		private void Update()
		{
			if (this.canEffect_timer > 0f)
			{
				this.canEffect_timer -= Time.deltaTime;
			}
		}

		public void onNotify(ObEvent obEvent)
		{
			if (this.canEffect_timer > 0f)
			{
				return;
			}
			switch (obEvent.type)
			{
			case ObEventType.CharacterAttack:
			{
				if (this.props.owner == null)
				{
					return;
				}
				AttackInfo attackInfo = (AttackInfo)obEvent.obj;
				this.PoinsonedCalcul(attackInfo);
				break;
			}
			}
		}

		private void OnDestroy()
		{
			this.ClearSelfFromSub();
		}

		public void ClearSelfFromSub()
		{
			CharacterAttackSub.GetInstance().removeObserver(this);
		}

		private void PoinsonedCalcul(AttackInfo attackInfo)
		{
			if (attackInfo.injurer == null)
			{
				return;
			}
			if (attackInfo.attacker == null)
			{
				return;
			}
			if (this.props.owner == null)
			{
				return;
			}
			// Only attacks whose attacker object name equals the owner's transform name are
			// considered.
			if (!((UnityEngine.Object)attackInfo.attacker).name.Equals(this.props.owner.transform.name))
			{
				return;
			}
			// Saves the global Random state and seeds from Sync_Seed, so clients with the same
			// seed draw the same roll; the saved state is restored afterwards for other Random
			// users.
			UnityEngine.Random.State state = UnityEngine.Random.state;
			UnityEngine.Random.InitState(this.props.Sync_Seed);
			int num = UnityEngine.Random.Range(0, 100);
			if (this.props.IsOwner)
			{
				// Only the owning side moves on to a new seed after the roll.
				this.props.Sync_Seed = UnityEngine.Random.Range(-2147483647, 2147483646);
			}
			UnityEngine.Random.state = state;
			if ((float)num < this.poinsoned_pro)
			{
				// The cooldown starts on any successful roll, before the Monster check, so a hit
				// on a non-Monster still blocks rolls for 0.5 seconds.
				this.canEffect_timer = canEffect_interval;
				// poisoned affect
				Monster component = attackInfo.injurer.GetComponent<Monster>();
				if (component == null || !component.IsDebuffTakeEffect(Debuff.DebuffType.Poisoned))
				{
					return;
				}
				component.GetDebuff(Debuff.DebuffType.Poisoned, this.damage, this.duration, 1f, null);
				// trigger anim
				if (this.props.owner.IsOwner)
				{
					PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
				}
				// poisoned effect
				GameObject effectByName = ddSystem.effectsMgr.getEffectByName("atkWith_PoisonElementForce");
				Vector3 position = attackInfo.injurer.transform.position;
				// The effect root sits 0.01 below the injurer, and its children sit 0.6 above the
				// root, which is 0.59 above the injurer.
				position.y -= 0.01f;
				effectByName.transform.position = position;
				Vector3 position2 = position;
				position2.y += 0.6f;
				for (int i = 0; i < effectByName.transform.childCount; i++)
				{
					effectByName.transform.GetChild(i).position = position2;
				}
			}
		}
	}
}
