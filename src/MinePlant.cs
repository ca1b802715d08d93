/*
 * A mine entity that copies damage into its damage object at Start. It plays "explode" when a hero
 * shadow enters or stays in its trigger while that hero is not jumping, so jumping over it does
 * not set it off, but landing inside the trigger does.
 */
using UnityEngine;

namespace Solvenex
{
	public class MinePlant : Entity
	{
		Animator animator;

		public int damage = 20;


		protected override void Start ()
		{
			base.Start ();
			animator = GetComponent<Animator> ();
			DamageInfo dmg = transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
			dmg.damage = damage;
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			if (other.gameObject.CompareTag ("hero_shadow")) {
				// (连跳是会停顿，如果另作动画，就无法做出伤害判定了)
				Hero hero = other.attachedRigidbody.GetComponent<Hero> ()as Hero;
				if (!hero.IsJumping) {
					OnEventExpload ();
				}
			}
		}

		void OnTriggerStay2D(Collider2D other)
		{
			if (other.gameObject.CompareTag ("hero_shadow")) {
				// (连跳是会停顿，如果另作动画，就无法做出伤害判定了)
				Hero hero = other.attachedRigidbody.GetComponent<Hero> ()as Hero;
				if (!hero.IsJumping) {
					OnEventExpload ();
				}
			}
		}

		void OnEventExpload()
		{
			animator.Play ("explode");
		}
	}

}
