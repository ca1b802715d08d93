/*
 * Picking up this treasure sets the owner's isTumbler flag.
 */
using UnityEngine;
using Photon;

namespace Solvenex
{
	public class Tumbler : PropTreasure
	{
		public Tumbler()
		{
		}
		
		protected override void PickUp()
		{
			base.PickUp();
			props.owner.isTumbler = true;
		}
	}
}
