/*
 * On pickup, copies the configured scabbard type (None, Fire, Ice, Poison or Electric) onto the
 * owner.
 */
using UnityEngine;

namespace Solvenex
{
	public class MagicScabbardOfDagger : PropTreasure
	{
		public MagicScabbardType scabbardType = MagicScabbardType.None;
		public MagicScabbardOfDagger()
		{
		}
		
		protected override void PickUp()
		{
			base.PickUp();
			props.owner.magicScabbardType = scabbardType;
		}
		
		public enum MagicScabbardType
		{
			None,
			Fire,
			Ice,
			Poison,
			Electric,
		}
	}
}
