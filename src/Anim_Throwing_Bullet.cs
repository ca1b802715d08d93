/*
 * A lobbed bomb. Start lifts noumenon to init_height with upward speed y_speed_factor × |speed|.
 * In born or flying, gravity pulls it down while the root moves along move_dir, or along flyDir
 * when move_dir is zero. Reaching fallDown_height outside a transition, or being hit, switches to
 * hit. EvtExplode forwards to onExplode.
 */
using System;
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
	public class Anim_Throwing_Bullet : FlyingObj
	{
		// 初始炸弹位置的y轴高度
		public float init_height = 1.0f;
		//炸弹开始下落时初始的Y轴方向的速度
		public float y_speed_factor = 0.5f;
		//炸弹下落的重力加速度
		public float gravity_a = 10.0f;
		//触地高度
		public float fallDown_height = 0.3f;
		
		/// <summary>
		/// Set by the spawning code before Start, for example by Anim_SlimeBall_Character's small
		/// bullets.
		/// </summary>
		[NonSerialized]
		public Vector2 move_dir = Vector2.zero;
		public bool isNeedBorn;
		public Action onExplode;
		
		//炸弹Y轴速度
		private float y_speed;
		//炸弹是否触底
		private bool isHitGround;


		// Use this for initialization
		protected override void Start()
		{
			base.Start ();

			y_speed = y_speed_factor * Mathf.Abs(speed);

			Vector3 pos = noumenon.localPosition;
			pos.y = init_height;
			noumenon.localPosition = pos;

			if (this.isNeedBorn)
			{
				this.animator.Play("born");
			}
		}
		
		// Update is called once per frame
		protected override void Update()
		{
			base.Update ();
			
			// After landing, nothing moves.
			if(isHitGround)
				return;


			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo (0);
			if (info.fullPathHash == Animator.StringToHash ("Base Layer.flying") 
			    || info.fullPathHash == Animator.StringToHash("Base Layer.born")) 
			{
				// 竖直方向移动
				y_speed -= gravity_a * Time.deltaTime;
				Vector3 pos = noumenon.localPosition;
				pos.y += y_speed * Time.deltaTime;
				noumenon.localPosition = pos;
				
				if(pos.y <= fallDown_height 
				   && !animator.IsInTransition(0))
				{
					isHitGround = true;
					animator.CrossFade("hit", 0.1f);
				}


				pos = transform.position;
				if( move_dir != Vector2.zero )
				{
					pos.x += move_dir.x * speed * Time.deltaTime;
					pos.y += move_dir.y * speed * Time.deltaTime;
				}
				else
				{
					pos.x += flyDir.x * speed * Time.deltaTime;
					pos.y += flyDir.y * speed * Time.deltaTime;
				}

				transform.position = pos;
			}


		}

		protected override void attackCollided()
		{
			base.attackCollided ();

			// Fetches the animator if it is not yet assigned, for hits that come before Start.
			if( null == animator)
				animator = GetComponent<Animator>();

			animator.CrossFade("hit", 0.1f);
		}
		
		protected override void collideWall(DIR collide_dir)
		{
			base.collideWall (collide_dir);
		}

		void EvtExplode()
		{
			// A null callback makes the event do nothing.
			if( null != onExplode )
			{
				onExplode();
			}
		}

	}
}
