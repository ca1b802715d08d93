/*
 * Holds the inspector-assigned list of scene item prefabs as GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class SceneItemMgrInEditor : MonoBehaviour
	{
		public List<GameObject> sceneItem_prefab_list;
	}
}
