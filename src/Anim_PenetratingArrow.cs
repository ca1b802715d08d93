using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// An arrow that goes through whom it hits: only a wall stops it, with the hit state; after
	/// fly_Dist it falls.
	/// </summary>
	public class Anim_PenetratingArrow : FlyingObj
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

		protected virtual void arrowFall()
		{
			isHit = true;
			animator.CrossFade("fall", 0.1f);
		}

		/// <summary>
		/// A hit creature does not stop the arrow.
		/// </summary>
		protected override void attackCollided()
		{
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
