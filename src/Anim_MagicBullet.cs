using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// A magic bullet: it steers after the target it was given (straight on without one) until it
	/// hits, or until it has flown fly_Dist and fades.
	/// </summary>
	public class Anim_MagicBullet : FlyingObj
	{
		protected override void Update()
		{
			base.Update();
			if (animator == null || isHit)
			{
				return;
			}
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.flying") ||
				stateInfo.fullPathHash == Animator.StringToHash("Base Layer.born"))
			{
				FollowingFlying();
				if (Vector2.Distance(startPos, transform.localPosition) >= fly_Dist)
				{
					isHit = true;
					animator.CrossFade("fall", 0.1f);
				}
			}
		}

		protected override void attackCollided()
		{
			base.attackCollided();
			if (animator != null)
			{
				animator.CrossFade("hit", 0.1f);
			}
		}

		protected override void collideWall(DIR collide_dir)
		{
			base.collideWall(collide_dir);
			if (isHit && animator != null)
			{
				animator.CrossFade("hit", 0.1f);
			}
		}
	}
}
