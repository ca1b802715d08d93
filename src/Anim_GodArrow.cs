/*
 * Flies a god arrow with a wide-impact effect attached, and ends it after 5 seconds whatever its
 * state. While flying it moves until it reaches fly_Dist, then calls the arrowFall hook, which is
 * empty here. In the fall state it can sink to fallGround_height for a short time. SetFlyDir
 * resets the range origin and scales speed with range. Wall contacts are ignored.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_GodArrow : FlyingObj
    {
        public bool isFallGround = false;
        public float fallGround_height = 0;
        public float fallGround_time = 0.17f;

        [SerializeField]
        private GameObject effect_prefab;

        private float duration = 5;

        protected override void Start()
        {
            base.Start();

            GameObject effect = Instantiate(effect_prefab);
            effect.transform.parent = transform;
            // The effect sits 1.8 units ahead along the facing and 1.75 up. As a child it moves
            // with the arrow.
            effect.transform.position = transform.position + new Vector3(transform.GetComponent<Entity>().getDir() * 1.8f, 1.75f, 0f);
            effect.GetComponent<Entity>().changeDir(1);
            effect.GetComponent<Animator>().Play("Skill_wideImpact_EE_god", 0, 0);
            // Update(0) applies the first pose of the clip at once, so the effect doesn't show its
            // default pose for one frame.
            effect.GetComponent<Animator>().Update(0);
        }

        protected override void Update()
        {
            base.Update();
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.flying"))
            {
                if (isFollowing)
                {
                    FollowingFlying();
                }
                else
                {
                    NormalFlying();
                }

                if (MyMath.Distance(startPos, transform.localPosition) >= fly_Dist && !animator.IsInTransition(0) && !isHit)
                {
                    // arrowFall does nothing in this class, so the arrow stays in flying and keeps
                    // moving until the 5-second lifetime ends.
                    arrowFall();
                }
            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.hit"))
            {

            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.fall"))
            {
                if (isFallGround) 
                {
                    float tmp = stateInfo.normalizedTime;
                    // This converts the normalized time to seconds in the state. Sinking and
                    // moving happen only during the first fallGround_time seconds, and after that
                    // the arrow stops.
                    if(tmp*stateInfo.length < fallGround_time)
                    {
                        Vector3 noumenon_pos = noumenon.localPosition;
                        // Each frame closes the fraction dt/fallGround_time of the gap. Example: y
                        // 1.0, target 0, dt 0.017 and time 0.17 give a drop of 0.1 to 0.9.
                        noumenon_pos.y -= (noumenon_pos.y - fallGround_height) * (Time.deltaTime/fallGround_time);
                        noumenon.localPosition = noumenon_pos;

                        if (isFollowing)
                        {
                            FollowingFlying();
                        }
                        else
                        {
                            NormalFlying();
                        }
                    }
                    else{
                        
                    }
                }
                else{
                    if (isFollowing)
                    {
                        FollowingFlying();
                    }
                    else
                    {
                        NormalFlying();
                    }
                }
            }

            if (duration >= 0)
            {
                duration -= Time.deltaTime;
            }else
            {
                // The countdown runs in every state. Once duration is negative, DestorySelf is
                // called on every frame that Update still runs.
                this.GetComponent<Entity>().DestorySelf();
            }
        }

        public override void SetFlyDir(float angle)
        {
            base.SetFlyDir(angle);

            startPos = transform.localPosition;

            // This reduces to speed*fly_Dist/5: a range of 10 doubles the speed, and 5 leaves it
            // unchanged. Each call multiplies the speed again.
            speed = speed*((fly_Dist-5)/5+1);
        }

		protected override void attackCollided()
		{
			base.attackCollided();
		}

        protected override void collideWall(DIR collide_dir)
        {
        }

        protected virtual void arrowFall()
        {
        }
    }
}
