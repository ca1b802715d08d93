/*
 * Moves a projectile toward its attack target by up to speed × deltaTime each frame. When it comes
 * within 0.1, it stops updating, attaches to the target's "noumenon" child and plays activate.
 * Disappear plays the fade-out.
 */
using UnityEngine;

namespace Solvenex
{
	public class ChapterFinal_energyBall : FlyingObj
	{
		bool isUsUpdate = true;
		protected override void Update()
		{
			if( isUsUpdate == false )
				return;
			base.Update();
			if( attack_target == null )
				return;
			Vector3 targetPos = attack_target.transform.position;
			Vector2 diff = ( targetPos - transform.localPosition );
			
			// Clamping to the remaining distance prevents overshoot: a step of 0.5 with 0.2 left
			// moves exactly 0.2.
			diff = Vector3.ClampMagnitude(diff.normalized * speed * Time.deltaTime, diff.magnitude);
			transform.localPosition = transform.localPosition + (Vector3) diff ;

			float distance = MyMath.Distance( targetPos , transform.localPosition );
			if( distance < 0.1f )
			{
				Explode();
			}
		}

		public override void MsgSetupAttackTarget(int netId)
		{
			
			base.MsgSetupAttackTarget(netId);
		}

		void Explode()
		{
			// Clearing the flag stops all further movement, so the ball stays attached to the
			// target.
			isUsUpdate = false;
			animator.CrossFade( "activate" , 0.1f );
			transform.parent = attack_target.transform.Find( "noumenon" );
			Vector3 tg_pos = attack_target.transform.position;
			tg_pos.y += 0.1f;
			tg_pos.z += 0.2f;
			transform.position = tg_pos;
		}

		public void Disappear()
		{
			animator.CrossFade( "disappear" , 0.1f );
		}
	}
}
