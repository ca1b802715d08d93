/*
 * A falling axe trap that springs when a hero's shadow enters it after all clients have loaded. It
 * plays "activate", disables its trigger box and, unless its name contains "quick", broadcasts
 * RpcTriggerHugeTrap with its position. isFall makes it one-shot. AttackEnd swaps the damage
 * collider for the shadow collider and breaks the BreakableEntity. Re-enabling a fallen axe jumps
 * its animation near the end and sends ResetStartHeight after a short wait.
 */
using UnityEngine;
using System.Collections;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class HugeAxeTrap : MonoBehaviour
	{
		
		public int damage;

		private Animator animator;
		private bool isFall = false;

		DDSystem ddSystem;

		void Start()
		{
			animator = transform.GetComponent<Animator> ();

			DamageInfo dmg = transform.GetComponentInChildren<DamageInfo> ();
			dmg.damage =damage ;

			ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			if (ddSystem == null) {return;}
			// Triggers are ignored until every client has loaded the scene, but a missing
			// stageCtrl does not block them.
			if (ddSystem.stageCtrl != null && !ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
				return;
			}
			if (!isFall && other.gameObject.CompareTag ("hero_shadow")) {
				triggerTrap ();
			}
		}

		public void triggerTrap()
		{
			if (!isFall) {
				
				if (ddSystem == null) {
					ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
				}
				isFall = true;
				if (animator == null) {
					animator = transform.GetComponent<Animator> ();
				}
				animator.CrossFade ("activate", 0.05f);
				GetComponent<BoxCollider2D> ().enabled = false;
				if (!(transform.name).Contains ("quick") && ddSystem != null) {
					ddSystem.photonView.RPC ("RpcTriggerHugeTrap", PhotonTargets.All, transform.position);
				}
			}
		}

		[DoNotRename]
		void AttackEnd()
		{
			transform.Find ("shadow").GetComponent<BoxCollider2D> ().enabled = true;
			transform.Find ("noumenon/damageObject").GetComponent<BoxCollider2D> ().enabled = false;

			BreakableEntity breakable = GetComponent<BreakableEntity>();
			if (null != breakable) {
				breakable.Break(1, 50);
			}
		}

		void OnEnable()
		{
			if (isFall) {
				animator.Play ("activate", 0, 0.9f);
				transform.Find ("shadow").GetComponent<BoxCollider2D> ().enabled = true;
				transform.Find ("noumenon/damageObject").GetComponent<BoxCollider2D> ().enabled = false;
				StartCoroutine (ResetHeightDelay ());
			}
		}

		IEnumerator ResetHeightDelay()
		{
			// 要等些时间，boss的电梯才确认所处的位置，才确认站在电梯上，才能设定新的startHeight
			yield return new WaitForSeconds(0.4f);
			transform.BroadcastMessage ("ResetStartHeight", SendMessageOptions.DontRequireReceiver);
		}
	}



}
