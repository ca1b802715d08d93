/*
 * Adds one point of defence on pickup and subscribes to CharacterBeAttackedSub. When the owner is
 * hit by an attacker whose name starts with "sting" or "mine_plant", it sets real_damage to zero
 * and fires the passive trigger for the local owner.
 */
using System;
using UnityEngine;

namespace Solvenex
{
	public class CalfShoes : PropTreasure, Observer
	{
		public int damage_reduce_percent = 100;

		protected override void PickUp()
		{
			base.PickUp();
			CharacterBeAttackedSub.GetInstance().addObserver(this);
			// Reads props.owner right away, so base.PickUp must already have set the owner.
			this.props.owner.propertiesInspector.defence++;
			this.props.owner.Attribute.Defence++;
		}

		public void onNotify(ObEvent obEvent)
		{
			switch (obEvent.type)
			{
			case ObEventType.CharacterBeAttacked:
			{
				// check target or not
				if (obEvent.obj == null)
				{
					return;
				}
				if (this.props.owner == null)
				{
					return;
				}
				AttackInfo attackInfo = (AttackInfo)obEvent.obj;
				// Only events in which the owner is the one being hit go on.
				if (!((UnityEngine.Object)attackInfo.injurer).name.Equals(this.props.owner.transform.name))
				{
					return;
				}
				// do some predetermined reductions based on your attacker's name/tag.
				if (attackInfo.attacker != null && ((UnityEngine.Object)attackInfo.attacker).name.StartsWith("sting"))
				{
					attackInfo.real_damage = 0;
					if (this.props.owner.IsOwner)
					{
						PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
					}
				}
				// No name can start with both prefixes, so at most one of the two blocks runs for
				// each hit.
				if (attackInfo.attacker != null && ((UnityEngine.Object)attackInfo.attacker).name.StartsWith("mine_plant"))
				{
					attackInfo.real_damage = 0;
					if (this.props.owner.IsOwner)
					{
						PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
					}
				}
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
			CharacterBeAttackedSub.GetInstance().removeObserver(this);
		}
	}
}
