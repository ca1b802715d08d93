/*
 * Plays "activate" every m_interval_time seconds, with damage set on the child DamageInfo and
 * hard_value set to 0.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
	public class SpearTrap : MonoBehaviour
	{
		Animator animator;
		public int damage = 30;

		public float m_interval_time = 3f;
		// Use this for initialization
		void Start ()
		{
			animator = GetComponent<Animator> ();
			DamageInfo dmg = GetComponentInChildren<DamageInfo> ();
			dmg.damage = damage;
			dmg.hard_value = 0;

			// Only the master client starts this loop, so other clients never run the attack timer
			// here.
			if (PhotonNetwork.isMasterClient) {
				StartCoroutine (DoAttack ());
			}
		}

		private IEnumerator DoAttack ()
		{
			while (true) {
				yield return new WaitForSeconds(m_interval_time);
				animator.CrossFade ("activate", 0.03f);
			}
		}
	}

}
