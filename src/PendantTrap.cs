/*
 * A hanging trap that sets its child DamageInfo to damage with hard_value 100, then plays
 * "activate" and disables its trigger box when a hero shadow enters. AttackEnd moves the trap
 * under the stage's temp object layer, enables the shadow collider, disables the damage collider
 * and breaks the trap.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class PendantTrap : MonoBehaviour
	{
		public int damage;

		private DDSystem ddSystem;
		private Animator animator = null;

		void Start()
		{
			ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
			animator = GetComponent<Animator> ();
			DamageInfo dmg = GetComponentInChildren<DamageInfo> ();
			dmg.damage = damage;
			dmg.hard_value = 100;
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			if (other.gameObject.CompareTag ("hero_shadow")) {
				animator.CrossFade ("activate", 0.05f);
				GetComponent<BoxCollider2D> ().enabled = false;
			}
		}

		[DoNotRename]
		void AttackEnd()
		{
			transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			transform.Find ("shadow").GetComponent<BoxCollider2D> ().enabled = true;
			transform.Find ("noumenon/damageObject").GetComponent<BoxCollider2D> ().enabled = false;
			GetComponent<BreakableEntity> ().Break (1, 50);
		}

	}

}
