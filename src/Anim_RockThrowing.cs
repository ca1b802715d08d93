/*
 * A thrown rock that moves in a straight line across the ground toward attack_pos while its
 * noumenon child arcs under a fixed gravity of 30. It switches to hit on landing. Start scales
 * both speeds by distance, so farther targets get a faster, higher throw.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class Anim_RockThrowing : FlyingObj
	{
		// 速度
		private float y_speed;
		private Vector3 move_speed;
		private bool isFellDown;

		private float start_height = 1.8f;

		protected override void Start()
		{
			base.Start();

			float dist = MyMath.Distance(attack_pos, transform.localPosition) * 1.0f;
			move_speed = new Vector2(attack_pos.x - transform.localPosition.x, attack_pos.y - transform.localPosition.y).normalized;
			// Worked example: a distance of 2 gives a ground speed of 3.5 + 1.6 = 5.1 and an
			// upward speed of 3.2.
			move_speed *= 3.5f + dist * 0.8f;
			y_speed = dist * 1.6f;

			Vector3 pos = noumenon.localPosition;
			pos.y = start_height;
			noumenon.localPosition = pos;
		}

		// Update is called once per frame
		protected override void Update()
		{
			base.Update ();

			if( !isFellDown)
			{
				Vector3 pos = transform.localPosition;
				pos += move_speed * Time.deltaTime;
				transform.localPosition = pos;

				y_speed += -30f * Time.deltaTime;
				Vector3 falling_pos = noumenon.localPosition;
				falling_pos.y +=y_speed * Time.deltaTime;
				// Landing at 0.15 sets isFellDown, and that freezes all further motion.
				if(falling_pos.y <= 0.15f)
				{
					animator.CrossFade("hit", 0.1f);
					isFellDown = true;
				}
				noumenon.localPosition = falling_pos;
			}

		}

		[DoNotRenameAttribute]
		void makeHeroBeAtked()
		{
			// Deals 1 damage to every living hero within 3 world units of the rock.
			foreach(Hero hero in ddSystem.heros)
			{
				if(hero.IsAlive && MyMath.Distance(hero.transform.position, transform.position) < 3)
					hero.GetComponent<HeroAnim>().beAttacked(1);
			}
		}

	}
}
