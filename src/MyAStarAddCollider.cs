/*
 * Registers every BoxCollider2D on this object as blocked cells in the shared path-finding grid
 * when it starts, and clears those cells when it is destroyed.
 */
using UnityEngine;

namespace Solvenex {
	public class MyAStarAddCollider : MonoBehaviour {
		/// <summary>
		/// Bounds captured at Start; OnDestroy clears by these, so the cells cleared match the ones
		/// marked even if the object has moved since.
		/// </summary>
		private Vector2[] max;
		private Vector2[] min;
		
		void Start () {
			BoxCollider2D[] colliders = this.GetComponents<BoxCollider2D> ();
			if (colliders != null && colliders.Length > 0) {
				max = new Vector2[colliders.Length];
				min = new Vector2[colliders.Length];
				for (int i = 0; i < colliders.Length; i++) {
					max[i] = colliders[i].bounds.max;
					min[i] = colliders[i].bounds.min;
					MyAStarPathFind.getSingleton().addMoveCollide(colliders[i]);
				}
			}
		}
	
		void OnDestroy () {
			if (max != null && max.Length > 0) {
				for (int i = 0; i < max.Length; i++) {
					MyAStarPathFind.getSingleton().removeMoveCollider(min[i], max[i]);
				}
			}
		}
	}
}
