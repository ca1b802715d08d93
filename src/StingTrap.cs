/*
 * Copies damage into every DamageInfo under the trap and plays "activate" each time a hero shadow
 * enters its trigger, with no one-shot guard.
 */
using UnityEngine;

namespace Solvenex
{
	public class StingTrap : MonoBehaviour
	{
		public int damage;

		Animator animator;

		void Start()
		{
			animator = GetComponent<Animator> ();
			DamageInfo[] dmg = GetComponentsInChildren<DamageInfo> ();

			foreach (DamageInfo d in dmg) {
				d.damage =damage ;
			}
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			if (other.gameObject.CompareTag ("hero_shadow")) {
				animator.CrossFade ("activate", 0.05f);
			}
		}
	}

}
