/*
 * Raises the owner's Attack by one point per each_atk_money coins held, capped at max_add_atk, and
 * applies only the change since the last frame. The current level is mirrored into props.curValue.
 */
using UnityEngine;

namespace Solvenex{
	public class PiggyBank : PropTreasure {
		public int max_add_atk;
		public int each_atk_money;
		int cur_add_atk = 0;

		protected override void PickUp (){
			base.PickUp ();
			cur_add_atk = 0;
			props.curValue = cur_add_atk;
		}

		protected void ResetLevel(){
			cur_add_atk = props.curValue;
		}

        void Update(){
			if(!props.isPickup)		//还没被拾取
				return;
			if(props.owner==null)
				return;
			if(!ddSystem.bagMgr.IsHadBag(props.owner.NetId))
				return;
			int money = ddSystem.bagMgr.GetBagSystem(props.owner.NetId).GetMoney();
			// Example: 250 coins at 100 per point gives 2; each_atk_money must not be zero, since
			// it is the divisor.
			int add_atk = money/each_atk_money;
			if( add_atk > max_add_atk)
				add_atk = max_add_atk;
			if(add_atk != cur_add_atk){
				int atk_plus = add_atk-cur_add_atk;
				props.owner.Attribute.Attack += atk_plus;
				props.owner.PickUpRectfyProper();
				cur_add_atk = add_atk;
				props.curValue = cur_add_atk;
			}
		}
	}
}
