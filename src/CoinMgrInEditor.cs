/*
 * Holds the inspector-assigned list of Coin prefabs and carries no logic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class CoinMgrInEditor : MonoBehaviour
	{
		public List<Coin> coin_prefab_list;
	}
}
