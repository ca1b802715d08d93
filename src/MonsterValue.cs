using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// What a monster leaves behind when it dies: where it fell, who killed it and with what, and
	/// its drop chances (percent), as EnemyKilledSub hands it to the drop systems and the items
	/// that react to kills.
	/// </summary>
	public class MonsterValue
	{
		public string name;
		public Vector3 position;
		public string attaker_name;
		public string attacker_action_name;

		public int equipDropProp;
		public int potionDropProp;
		public int coinDropNum;
		public int coinDropProp;
		public int supplyDropProp;
		public int commonPropsDropProp;
	}
}
