/*
 * On pickup, raises attack by money × atk_add_per_coin, rounded up (7 coins × 0.5 = 3.5 → 4), then
 * passes that balance to AddMoneyOnServer.
 */
using System;
using UnityEngine;

namespace Solvenex
{
	public class MoneyIsPower : PropTreasure
	{
		public float atk_add_per_coin =0.5f;

		public MoneyIsPower ()
		{
		}

		protected override void PickUp ()
		{
			base.PickUp ();
			int money = ddSystem.bagMgr.GetBagSystem(props.owner.NetId).GetMoney();
			int atk_add = Mathf.CeilToInt(money * atk_add_per_coin);
			props.owner.Attribute.Attack += atk_add;
			ddSystem.bagMgr.GetBagSystem(props.owner.NetId).AddMoneyOnServer(money, true);
		}
	}
}
