using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// An arrow: it flies straight (or after its target when told to follow) until it hits
	/// something, which ends it with the hit state, or until it has flown fly_Dist, when it falls.
	/// </summary>
	public class Anim_NormalArrow : FlyingObj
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
				if (isFollowing)
				{
					FollowingFlying();
				}
				else
				{
					NormalFlying();
				}
				if (Vector2.Distance(startPos, transform.localPosition) >= fly_Dist)
				{
					arrowFall();
				}
			}
		}

		/// <summary>
		/// Out of range: the arrow drops.
		/// </summary>
		protected virtual void arrowFall()
		{
			animator.CrossFade("fall", 0.1f);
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
