/*
 * Marks the owner with isChainOfSpirit when picked up.
 */
using UnityEngine;

namespace Solvenex
{
	public class ChainOfSpirit : PropTreasure
	{
		protected override void PickUp()
		{
			base.PickUp();
			this.props.owner.isChainOfSpirit = true;
		}
	}
}
