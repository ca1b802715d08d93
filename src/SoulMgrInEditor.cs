/*
 * Holds three inspector-assigned Soul prefab references: a base, a mid and a big one.
 */
using UnityEngine;

namespace Solvenex
{
	public class SoulMgrInEditor : MonoBehaviour
	{
		public Soul soul_prefab;

		public Soul soul_mid_prefab;

		public Soul soul_big_prefab;
	}
}
