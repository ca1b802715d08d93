/*
 * Heals the owner by hpAddPercnet percent of max HP, rounded up: 10 percent of 95 is 9.5, which
 * gives 10.
 */
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// 生命源质坩埚（道具）.
	/// </summary>
	internal class SourceOfLife : PropActive
	{
		public int hpAddPercnet = 10;

		public override void Start()
		{
			base.Start();
		}

		public override void Use()
		{
			base.Use();
			int addHp = Mathf.CeilToInt(props.owner.propertiesInspector.maxHp * hpAddPercnet / 100f);
			props.owner.propertiesInspector.CurrentHp += addHp;
			props.DestorySelf();
		}
	}
}
