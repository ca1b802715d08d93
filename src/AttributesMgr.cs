/*
 * Holds attribute pools for three rarity tiers and one enchant pool, all filled in the inspector,
 * and picks random entries from them with Unity's global Random. The rarity getters return the
 * attribute directly. The enchant pool is used in two steps: a caller first draws an index,
 * optionally excluding attribute types it already has, then resolves that index with
 * GetAttrEnchantByIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using static Solvenex.Equipment;

namespace Solvenex
{
	public class AttributesMgr : MonoBehaviour 
	{
		public EquipAttribute[] attribute_rare1;

		public EquipAttribute[] attribute_rare2;

		public EquipAttribute[] attribute_rare3;

		public EquipAttribute[] attribute_enchant;

		void Start () 
		{
		}

		public EquipAttribute getRandomAttrRare1()
		{
			// The integer overload of Random.Range excludes its upper bound, so the index always
			// falls in 0..Length-1.
			int rand_index = Random.Range (0, attribute_rare1.Length);
			EquipAttribute attr = attribute_rare1 [rand_index];
			return attr;
		}
		public EquipAttribute getRandomAttrRare2()
		{
			int rand_index = Random.Range (0, attribute_rare2.Length);
			EquipAttribute attr = attribute_rare2 [rand_index];
			return attr;
		}
		public EquipAttribute getRandomAttrRare3()
		{
			int rand_index = Random.Range (0, attribute_rare3.Length);
			EquipAttribute attr = attribute_rare3 [rand_index];
			return attr;
		}

		/// <summary>
		/// Keeps redrawing an index until the attribute's type matches none of the types in
		/// except_attr_list. An empty list accepts the first draw.
		/// </summary>
		public int getRandomAttrEnchantIndexExcept(List<EquipAttribute> except_attr_list) {
			EquipAttribute attr;
			int rand_index = 0;
			bool res = false;
			while (!res) {
				rand_index = Random.Range (0, attribute_enchant.Length);
				attr = attribute_enchant [rand_index];
				res = true;
				for (int i = 0; i < except_attr_list.Count; i++) {
					if (attr.type == except_attr_list [i].type) {
						res = false;
						break;
					}
				}
			}
			return rand_index;
		}

		public int getRandomAttrEnchantIndex()
		{
			int rand_index = Random.Range (0, attribute_enchant.Length);
			return rand_index;
		}

		public EquipAttribute GetAttrEnchantByIndex(int index)
		{
			EquipAttribute attr = attribute_enchant [index];
			return attr;
		}


	}
}
