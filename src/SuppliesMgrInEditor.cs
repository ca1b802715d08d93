/*
 * Holds supply prefabs and three integer drop values that default to 50, 30 and 20, summing to
 * 100.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class SuppliesMgrInEditor : MonoBehaviour
	{
		public List<Supply> supplies;

		public int apple_drop_prop = 50;

		public int banana_drop_prop = 30;

		public int chicken_drop_prop = 20;
	}
}
