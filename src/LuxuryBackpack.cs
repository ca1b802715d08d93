/*
 * On pickup, sets the owner's bag size to bag_size and, for characters not owned locally, updates
 * their status panel too.
 */
using UnityEngine;

namespace Solvenex
{
	public class LuxuryBackpack : PropTreasure
	{
		public int bag_size = 10;

		public LuxuryBackpack ()
		{
		}

		protected override void PickUp ()
		{
			base.PickUp ();
			ddSystem.bagMgr.GetBagSystem(props.owner.NetId).bag_size = this.bag_size;
			if (!props.owner.IsOwner) {
				UIMgr.Instance.gameUI.GetCharacterStatus(this.props.owner.name).ChangeBagSize(this.bag_size);
			}
		}
	}
}
