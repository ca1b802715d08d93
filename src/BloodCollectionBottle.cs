/*
 * Grows the owner's HP by one for each enemy kill credited to the owner, up to add_hp_max. Picking
 * it up subscribes it to EnemyKilledSub and zeroes both counters. onNotify then adds one point
 * each to Attribute.HP, maxHp and CurrentHp and copies the running total into props.curValue.
 * ResetLevel re-applies that stored total in one step, waiting up to five seconds for an owner if
 * none is set yet. Destroying the object unsubscribes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class BloodCollectionBottle : PropTreasure, Observer
	{
		public int add_hp_max;

		/// <summary>
		/// Bonus HP granted so far; onNotify compares it with add_hp_max.
		/// </summary>
		private int add_hp_current;

		protected override void Start()
		{
			base.Start();
		}

		protected override void PickUp()
		{
			base.PickUp();
			EnemyKilledSub.getSingleton().addObserver(this);
			this.props.curValue = 0;
			this.add_hp_current = 0;
		}

		private void ResetLevel()
		{
			if (this.props.owner != null)
			{
				// Adds the whole stored bonus at once, for example curValue 7 adds 7 to each of
				// the three HP values, then sets add_hp_current to 7 so the cap check resumes from
				// there.
				this.props.owner.Attribute.HP += this.props.curValue;
				this.props.owner.propertiesInspector.maxHp += this.props.curValue;
				this.props.owner.propertiesInspector.CurrentHp += this.props.curValue;
				this.add_hp_current = this.props.curValue;
			}
			else
			{
				base.StartCoroutine(this.CheckResetLevel());
			}
		}

		private IEnumerator CheckResetLevel()
		{
			float timer = 0f;
			// Checks once per frame until 5 seconds of deltaTime have passed; if no owner appears
			// by then, the bonus is never applied.
			while (timer < 5f)
			{
				timer += Time.deltaTime;
				if (this.props.owner != null)
				{
					this.props.owner.Attribute.HP += this.props.curValue;
					this.props.owner.propertiesInspector.maxHp += this.props.curValue;
					this.props.owner.propertiesInspector.CurrentHp += this.props.curValue;
					this.add_hp_current = this.props.curValue;
					break;
				}
				yield return new WaitForEndOfFrame();
			}
			yield break;
		}

		private void OnDestroy()
		{
			this.ClearSelfFromSub();
		}

		public void onNotify(ObEvent obEvent)
		{
			// Once the cap is reached every event is ignored, so with add_hp_max 10 growth stops
			// after the tenth counted kill.
			if (this.add_hp_current >= this.add_hp_max)
			{
				return;
			}
			switch (obEvent.type)
			{
			case ObEventType.Upgate:
			{
				// check if props.owner's name == obEvent.obj.attaker_name
				if (obEvent.obj == null)
				{
					return;
				}
				if (this.props.owner == null)
				{
					return;
				}
				MonsterValue monsterValue = (MonsterValue)obEvent.obj;
				if (monsterValue.attaker_name != this.props.owner.name)
				{
					return;
				}
				// increase hp and record the added amount.
				if (this.props.owner.IsAlive)
				{
					this.props.owner.Attribute.HP++;
					this.props.owner.propertiesInspector.maxHp++;
					this.props.owner.propertiesInspector.CurrentHp++;
					this.add_hp_current++;
					// Keeps curValue in step with the counter so that ResetLevel has the current
					// total to re-apply.
					this.props.curValue = this.add_hp_current;
					if (this.props.owner.IsOwner)
					{
						PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
					}
				}
				break;
			}
			}
		}

		public void ClearSelfFromSub()
		{
			EnemyKilledSub.getSingleton().removeObserver(this);
		}
	}
}
