using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// A monster's table data, set on its prefab: strength, speed and reach (in hundredths of a
	/// unit), drop chances (percent), names for the statistics and the monster manual, and the
	/// damage data of each of its attacks.
	/// </summary>
	public class MonsterData : MonoBehaviour
	{
		/// <summary>
		/// Damage data of one attack, looked up by the attack's action name.
		/// </summary>
		[Serializable]
		public class ActionData
		{
			public string action = string.Empty;
			public float damage_factor = 1f;
			public int hardValue = 1;
			public float back_dis = 0.2f;
			public float fell_down_dis = 0.8f;
			public float fell_down_height = 0.8f;
			public float damage_width;
			public bool isEffectMoreThanOnce;
			public string attack_effect = string.Empty;
		}

		public string Name;
		public string Manual_Name;

		public int hp;
		public int attack;
		public int defence;
		public int Speed;
		public int Attack_Dis;

		public int Equip_Drop;
		public int potionDropProp;
		public int coinDropNum;
		public int coinDropProp;
		public int supplyDropProp;
		public int commonPropsDropProp;

		public List<ActionData> Attack_Data = new List<ActionData>();
	}
}
