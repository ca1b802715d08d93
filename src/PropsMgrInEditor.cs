/*
 * Holds inspector-assigned Props lists: five active-level lists, one general active list, three
 * passive lists, plus an int weight list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class PropsMgrInEditor : MonoBehaviour
	{
		public List<Props> active_level_1_list;

		public List<Props> active_level_2_list;

		public List<Props> active_level_3_list;

		public List<Props> active_level_4_list;

		public List<Props> active_level_5_list;

		public List<int> active_weight_list;

		public List<Props> active_props_list;

		public List<Props> passive_elf_list;

		public List<Props> passive_common_list;

		public List<Props> passive_treasure_list;
	}
}
