/*
 * Sometimes grants the owner a second copy of picked-up money. After pickup it observes
 * PickUpMoney, and Copying rolls a seeded chance for pickups made by the owner.
 */
using System;
using UnityEngine;

namespace Solvenex
{
	public class MoneyDuplicator : PropTreasure, Observer
	{
		public int copy_rate = 50;

		protected override void PickUp ()
		{
			base.PickUp ();
			PickUpMoneySub.GetInstance().addObserver(this);
		}

		public void onNotify (ObEvent obEvent)
		{
			switch (obEvent.type) {
			case ObEventType.PickUpMoney:
				if(props.owner==null)
				{
					return;
				}
				
					Copying((MoneyPickInfo)obEvent.obj);
					
					break;
			}
		}

		void OnDestroy()
		{
			ClearSelfFromSub();
		}

		public void ClearSelfFromSub()
		{
			PickUpMoneySub.GetInstance().removeObserver(this);
		}		

		void Copying(MoneyPickInfo info)
		{
			if(!info.picker.name.Equals(props.owner.transform.name))
			{
				return;
			}
			UnityEngine.Random.State originalState = UnityEngine.Random.state;
			UnityEngine.Random.InitState(props.Sync_Seed);
			int rand_value = UnityEngine.Random.Range(0,100);
			if(props.IsOwner){
				props.Sync_Seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
			}
			UnityEngine.Random.state = originalState;
			
			// The roll is 0 to 99, so copy_rate 50 passes on 0 to 49; the picked amount is then
			// added to the owner's bag again.
			if (rand_value < copy_rate) {
				BagSystem bag = ddSystem.bagMgr.GetBagSystem(props.owner.NetId);
				bag.AddMoneyOnServer(info.num, true);
			}
		}
	}
}
