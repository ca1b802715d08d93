/*
 * A projectile with two modes chosen by isFall. Falling, its noumenon drops under gravity 10 until
 * it is below 0.4, then explodes. Rolling, it moves along its facing while the roll state plays,
 * and stops quietly after 4.8 seconds. A rolling ball also explodes on a hit or on a side wall.
 * Each explosion spawns the explosion_name effect and gives it this object's damage tag and 80% of
 * its damage. isOver makes Update stop moving it.
 */
using System;
using UnityEngine;

using Attribute = OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class Anim_RollingSoul : FlyingObj
	{
		public string explosion_name;
		public bool isFall;

		private bool isOver;
		/// <summary>
		/// Starts at zero, so the fall begins from rest.
		/// </summary>
		private float y_speed;

		protected override void Update()
		{
			base.Update ();

			if(isOver)
				return;

			if(isFall)
			{
				Transform noumenon = transform.Find("noumenon");
				Vector3 pos = noumenon.localPosition;
				// Speed grows by 10 per second, e.g. about -3 after 0.3 s.
				y_speed -= 10f * Time.deltaTime;
				pos.y += y_speed * Time.deltaTime;
				noumenon.localPosition = pos;

				if(pos.y < 0.4f)
				{
					isOver = true;
					animator.Play("explode");

					// 产生爆炸效果
					GameObject effect = ddSystem.effectsMgr.getEffectByName(explosion_name);
					Vector3 e_pos = transform.position;
					// Pushes the explosion 0.5 ahead in the facing direction.
					e_pos.x += m_ent.getDir() * 0.5f;
					effect.transform.position = e_pos;
					effect.GetComponent<Entity>().changeDir(m_ent.getDir());

					// 产生伤害
					DamageInfo sourceDamageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
					DamageInfo damage = effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
					damage.tag = sourceDamageInfo.tag;
					// The cast truncates, e.g. 7 × 0.8 = 5.6 becomes 5.
					damage.damage = (int)(sourceDamageInfo.damage * 0.8f);
				}
			}
			else
			{
				AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo (0);
				if (info.fullPathHash == Animator.StringToHash ("Base Layer.roll")) 
				{
					// Seconds in the roll state; past 4.8 the roll ends without an explosion.
					if (info.normalizedTime * info.length > 4.8f) 
					{
						isOver = true;
						return;
					}

					// 往前移动
					Vector3 pos = transform.position;
					pos.x += m_ent.getDir() * speed * Time.deltaTime;
					transform.position = pos;
				}
			}
		
		}

		protected override void attackCollided()
		{
			base.attackCollided ();

			// A falling ball ignores hits here and explodes only on landing.
			if(isFall)
				return;

			isOver = true;
			animator.Play("explode");

			// 产生爆炸效果
			GameObject effect = ddSystem.effectsMgr.getEffectByName(explosion_name);
			Vector3 pos = transform.position;
			pos.x += m_ent.getDir() * 0.5f;
			effect.transform.position = pos;
			effect.GetComponent<Entity>().changeDir(m_ent.getDir());

			// 产生伤害
			DamageInfo sourceDamageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			DamageInfo damage = effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			damage.tag = sourceDamageInfo.tag;
			damage.damage = (int)(sourceDamageInfo.damage * 0.8f);
		}

		protected override void collideWall(DIR collide_dir)
		{
			base.collideWall (collide_dir);

			if(isFall)
				return;

			if (null != animator) 
			{
				if(collide_dir == DIR.LEFT || collide_dir == DIR.RIGHT )
				{
					isOver = true;
					animator.Play("explode");

					// 产生爆炸效果
					GameObject effect = ddSystem.effectsMgr.getEffectByName(explosion_name);
					// A wall explosion uses the ball's own position, with no forward offset.
					effect.transform.position = transform.position;
					effect.GetComponent<Entity>().changeDir(m_ent.getDir());

					// 产生伤害
					DamageInfo sourceDamageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
					DamageInfo damage = effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
					damage.tag = sourceDamageInfo.tag;
					damage.damage = (int)(sourceDamageInfo.damage * 0.8f);
				}
			}
		}

	}
}
