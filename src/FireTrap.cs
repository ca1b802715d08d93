/*
 * Freezes the trap's animator whenever it is enabled and restarts it after a delay, but only once
 * the stage controller reports that every client has finished loading. With is_random_delay set,
 * the delay of 0 to 6 seconds comes from a seed built from the level, stage index, parent name and
 * object name, so every client gets the same offset for the same trap.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
	public class FireTrap : MonoBehaviour
	{
		public int damage;
		public float start_delay;
		public bool is_random_delay = false;
		Animator m_animator;

		private DDSystem ddSystem;

		void Start()
		{
			DamageInfo[] dmgs = GetComponentsInChildren<DamageInfo> ();
			foreach (DamageInfo d in dmgs) {
				d.damage = damage;
			}

			ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
		}

		private IEnumerator StartTrapDelay()
		{
			yield return new WaitForEndOfFrame ();
			
			while (true) {
				if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
					break;
				}
				yield return new WaitForSeconds (0.1f);
			}


			//确定每个台子的间隔是一致的
			if (is_random_delay) {
				int seed = ddSystem.GetSyncSeed (ddSystem.stageCtrl.level + "-" + ddSystem.stageCtrl.stageIndex + "-" + this.transform.parent.name + "-" + this.transform.name);
				// The global Random state is saved and restored around the seeded draw so that
				// other code's random sequence is left undisturbed.
				Random.State old_state = Random.state;
				Random.InitState (seed);
				float delay = Random.Range (0, 6f);
				Random.state = old_state;
				yield return new WaitForSeconds (delay);
			} else {
				yield return new WaitForSeconds (start_delay);
			}

			m_animator.speed = 1;
		}

		void OnEnable()
		{
			m_animator = GetComponent<Animator> ();
			m_animator.speed = 0;
			StartCoroutine (StartTrapDelay ());
		}


	}

}
