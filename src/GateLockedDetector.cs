/*
 * Sets the hero's FocusLockedGate to the parent Gate when a hero shadow enters this trigger, and
 * clears it to null when the shadow leaves.
 */
using UnityEngine;

namespace Solvenex
{
	public class GateLockedDetector : MonoBehaviour {
        private Gate gate;

        void Start()
        {
            gate = transform.parent.GetComponent<Gate>();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                hero.FocusLockedGate = gate;
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                hero.FocusLockedGate = null;
            }
        }
    }
}
