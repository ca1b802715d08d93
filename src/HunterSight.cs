/*
 * On pickup, sends MsgSetupIsFollowing with true to the owner and its children.
 */
using UnityEngine;

namespace Solvenex
{
	public class HunterSight : PropTreasure
	{
		public HunterSight ()
		{
		}
		
		protected override void PickUp ()
		{
			base.PickUp ();
			props.owner.BroadcastMessage("MsgSetupIsFollowing",true);
		}
	}
}
