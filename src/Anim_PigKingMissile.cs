/*
 * A missile whose movement each frame depends on its Animator state on layer 0. In the flying and
 * fall states it advances with FollowingFlying or NormalFlying from FlyingObj, picked by
 * isFollowing. During fall with isFallGround set, it also eases the noumenon child down toward
 * fallGround_height for the first fallGround_time seconds. collideWall cross-fades into hit and
 * places the effect named by the damage object's attack_effect beside the wall.
 */
using UnityEngine;

namespace Solvenex
{
	public class Anim_PigKingMissile : FlyingObj
	{ 
		public bool isFallGround;
		/// <summary>
		/// Local height that noumenon is pulled toward during the fall state when isFallGround is
		/// set.
		/// </summary>
		public float fallGround_height;
		/// <summary>
		/// Length in seconds of the pull toward the ground, and also its divisor, so it must be
		/// above zero.
		/// </summary>
		public float fallGround_time = 0.17f;

		// Use this for initialization
		protected override void Start()
		{
			base.Start(); 
		}

		// Update is called once per frame
		protected override void Update()
		{
			base.Update ();

			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo (0);

			// flying state
			if (info.fullPathHash == Animator.StringToHash ("Base Layer.flying"))
			{
				if(isFollowing)
				{
					FollowingFlying();
				}
				else
				{
					NormalFlying();
				}

				// distance collision
				if (MyMath.Distance (startPos, this.transform.localPosition) >= fly_Dist && !animator.IsInTransition(0) && !isHit)
				{
				}
			}
			// hit state
			else if (info.fullPathHash == Animator.StringToHash ("Base Layer.hit"))
			{

			}
			else if (info.fullPathHash == Animator.StringToHash ("Base Layer.fall"))
			{
				if( isFallGround )
				{
					float normalTime = info.normalizedTime;
					// normalizedTime times the state length gives seconds spent in fall, e.g. 0.25
					// × 0.4 s = 0.1 s, which is still under 0.17.
					if( normalTime * info.length < fallGround_time )
					{
						Vector3 pos = noumenon.localPosition;
						// Each frame covers the fraction deltaTime/fallGround_time of the gap that
						// remains. For example, y 1.0, target 0.2, deltaTime 0.017 and time 0.17
						// moves it by 0.08 to 0.92, so it closes in on the target without landing
						// exactly on it.
						pos.y = pos.y - (pos.y - fallGround_height) * (Time.deltaTime/fallGround_time);
						noumenon.localPosition = pos;

						if(isFollowing)
						{
							FollowingFlying();
						}
						else
						{
							NormalFlying();
						}
					}
					else
					{
						
					}
				}
				else
				{
					if(isFollowing)
					{
						FollowingFlying();
					}
					else
					{
						NormalFlying();
					}
				}
			}
		}


		public override void SetFlyDir(float angle)
		{
			base.SetFlyDir(angle);
			// Records the start point at the moment of aiming, so startPos is measured from the
			// new heading.
			startPos = this.transform.localPosition;
		}

		protected override void attackCollided()
		{
			base.attackCollided ();

			if (null != animator) {
			}
		}

		protected override void collideWall(DIR collide_dir)
		{
			// Fetches animator and ddSystem if they are not yet assigned, because both are used
			// below.
			if( null == animator )
			{
				animator = GetComponent<Animator>();
			}

			if( null == ddSystem )
			{
				ddSystem = GameObject.Find ("system").GetComponent<DDSystem>();
			}

			base.collideWall (collide_dir);

			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo (0);
			// Once more than half of the fall state has played, wall contacts get no hit reaction.
			if (info.fullPathHash == Animator.StringToHash ("Base Layer.fall") && info.normalizedTime > 0.5f) 
			{
				return;
			}

			// Side walls always count, but top and bottom walls count only when the vertical speed
			// points into them. Sliding away from a floor or ceiling therefore triggers nothing.
			if (null != animator
				&& (collide_dir == DIR.LEFT 
				|| collide_dir == DIR.RIGHT 
				|| (collide_dir == DIR.UP && speed_vec.y > 0 ) 
				|| (collide_dir == DIR.DOWN && speed_vec.y < 0)))
			{
				animator.CrossFade("hit", 0.1f);

				Transform noumenon = transform.Find ("noumenon");
				DamageInfo damage = transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
				GameObject hitEffect = ddSystem.effectsMgr.getEffectByName (damage.attack_effect);

				if( null != hitEffect )
				{
					// The effect sits 0.5 out from the missile on the side of the wall it struck,
					// at the missile's root height.
					Vector3 pos = Vector3.zero;
					pos.x = transform.position.x;

					if( collide_dir == DIR.LEFT )
					{
						pos.x -= 0.5f;
					}
					else if( collide_dir == DIR.RIGHT )
					{
						pos.x += 0.5f;
					}

					pos.y = transform.position.y;

					hitEffect.transform.position = pos;
					hitEffect.GetComponent<Entity>().changeDir(m_ent.getDir());

					// The effect's children are raised to noumenon's world y so the spark lines up
					// with the visible body and not the ground shadow.
					Vector3 noumenon_pos = pos;
					noumenon_pos.y = noumenon.position.y ;

					for(int i = 0; i < hitEffect.transform.childCount; i ++)
					{
						Transform child = hitEffect.transform.GetChild(i);
						child.position = noumenon_pos;
					}
				}
			}
			else 
			{
				// Any other contact clears isHit.
				isHit = false;			
			}

		}

		protected virtual void arrowFall()
		{
			// Restarts fall from its first frame, even if fall is already playing.
			animator.Play ("fall", 0, 0);
		}

	}
}
