/*
 * Holds inspector references to character, monster and teammate prefab variants, one public field
 * per variant, with no logic.
 */
using UnityEngine;

namespace Solvenex
{
	public class PrefabInNetworkEditor : MonoBehaviour
	{
		public GameObject character_prefab;

		public GameObject character_cocoon_prefab;

		public GameObject character_dog_prefab;

		public GameObject character_frog_prefab;

		public GameObject character_werewolf_prefab;

		public GameObject character_demon_prefab;

		public GameObject character_yoyo_prefab;

		public GameObject monster_dog_prefab;

		public GameObject monster_frog_prefab;

		public GameObject teammate_dog_prefab;

		public GameObject teammate_frog_prefab;

		public GameObject teammate_werewolf_prefab;
	}
}
