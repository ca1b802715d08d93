/*
 * Holds seven inspector-assigned Equipment lists, named as separate weapon and armor pools, with
 * no logic of their own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class EquipmentMgrInEditor : MonoBehaviour
	{
		public List<Equipment> weapons;

		public List<Equipment> armors;

		public List<Equipment> cthulhu_weapons;

		public List<Equipment> outcrop_armors;

		public List<Equipment> mysteriousSmithInShop_weapons;

		public List<Equipment> dailyTaskRewardWeaponList;

		public List<Equipment> dailyTaskRewardArmorList;
	}
}
