/*
 * Holds inspector-assigned monster and boss prefab lists and finds a prefab by exact,
 * case-sensitive GameObject name. Each lookup returns the first match, or null when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class MonsterMgrInEditor : MonoBehaviour
	{
		public List<GameObject> monster_list;

		public List<GameObject> boss_list;

		public GameObject GetMonsterObj(string preafab_name)
		{
			foreach (GameObject monster in monster_list)
			{
				if (monster.name.Equals(preafab_name))
				{
					return monster;
				}
			}
			return null;
		}

		public GameObject GetBossObj(string preafab_name)
		{
			foreach (GameObject boss in boss_list)
			{
				if (boss.name.Equals(preafab_name))
				{
					return boss;
				}
			}
			return null;
		}
	}
}
