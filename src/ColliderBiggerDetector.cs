/*
 * Enlarges its box collider by 0.2 in width and height when a collider tagged eBody_collider or
 * mBody_collider enters. It restores the size recorded at Start when such a collider leaves.
 */
using UnityEngine;

namespace Solvenex
{
	public class ColliderBiggerDetector : MonoBehaviour {


        private Vector2 oldSize;

        private BoxCollider2D boxCollider;

		// Use this for initialization
		void Start () {
            boxCollider = GetComponent<BoxCollider2D>();
            oldSize = boxCollider.size;
		}

        void OnTriggerEnter2D(Collider2D other)
        {
            
            if (other.gameObject.CompareTag("eBody_collider")||
                other.gameObject.CompareTag("mBody_collider"))
            {
                // The size grows from the stored value, not the current one, so repeated entries
                // do not keep enlarging it.
                boxCollider.size = oldSize + new Vector2(0.2f, 0.2f);
            }

        }

        void OnTriggerExit2D(Collider2D other)
        {

            if (other.gameObject.CompareTag("eBody_collider")||
                other.gameObject.CompareTag("mBody_collider"))
            {
                boxCollider.size = oldSize;
            }

        }
    }

}
