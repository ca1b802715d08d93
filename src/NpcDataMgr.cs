/*
 * Holds the NPC prefabs assigned in the inspector, creates a copy of the first prefab whose name
 * matches exactly, and lists the prefab names in list order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex {
	public class NpcDataMgr : MonoBehaviour {
		public List<GameObject> npc_prefabs;

		public GameObject instantiateNpcByName (string name) {
			foreach (GameObject prefab in npc_prefabs) {
				if (prefab.name.Equals(name)) {
					GameObject obj = Object.Instantiate(prefab) as GameObject;
					// The "(Clone)" suffix Unity adds is removed, so the copy carries the prefab's
					// name.
					obj.name = obj.name.Replace("(Clone)", System.String.Empty);
					return obj;
				}
			}
			// Null when no prefab has that name.
			return null;
		}

		public string[] getNpcPrefabNames () {
			string[] names = new string[npc_prefabs.Count];
			for (int i = 0; i < names.Length; i++) {
				names[i] = npc_prefabs[i].name;
			}
			return names;
		}
	}
}
