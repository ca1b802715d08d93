/*
 * ChangeSpriteSortingLayer hands this object, the UI sorting layer name and the assigned material
 * to GameObjectProcessor.
 */
using UnityEngine;

namespace Solvenex
{
	public class TestObject : MonoBehaviour {
		public Material material;
		// Use this for initialization
		void Start () {
		}

		public void ChangeSpriteSortingLayer() {
			GameObjectProcessor.ChangeObjectSortingLayer (gameObject, "UI", material);
		}


	}
}
