/*
 * Holds three inspector-assigned Potion prefab lists: a general, a positive and a negative one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class PotionMgrInEditor : MonoBehaviour
	{
		public List<Potion> potion_prefab_list;

		public List<Potion> positive_prefab_list;

		public List<Potion> negative_prefab_list;
	}
}
