/*
 * Drives a straight-flying fire bullet that carries a debuff scaled by its damage. It flies
 * through its born, flying and fall animator states and switches to fall once it has covered
 * fly_Dist. A target hit or a head-on wall contact moves it to the hit state. The flight particles
 * start in Start; the explosion particles are only activated and cleared there, ready for the
 * animation to use.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_FireBullet : FlyingObj
    {
        public Debuff.DebuffType debuffType;
        public ParticleSystem fly_particleSystem;
        public ParticleSystem explode_partivleSystem;

        private float expload_damage_width_add = 0.3f;
        protected override void Start()
        {
            base.Start();
            if (null != fly_particleSystem)
            {
                fly_particleSystem.gameObject.SetActive(true);
                fly_particleSystem.Clear();
                fly_particleSystem.Play();
            }

            if (null != explode_partivleSystem)
            {
                explode_partivleSystem.gameObject.SetActive(true);
                explode_partivleSystem.Clear();
            }

            DamageInfo dmg_info = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // The debuff strength uses integer division: damage 12 gives 12/5 + 1 = 3, and damage
            // 4 gives 1.
            Debuff.DebuffInfo debuffInfo = Debuff.DebuffInfo.GetDebuffInfoByType(debuffType, dmg_info.damage / 5 + 1);
            // The debuff is attached only when the type yields info, so the damage object may
            // carry no debuff.
            if (debuffInfo != null)
            {
                dmg_info.debuff_obj = debuffInfo;
            }
        }

        protected override void Update()
        {
            base.Update();

            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.flying") ||
                stateInfo.fullPathHash == Animator.StringToHash("Base Layer.born") ||
                stateInfo.fullPathHash == Animator.StringToHash("Base Layer.fall"))
            {
                if (isFollowing)
                {
                    FollowingFlying();
                }
                else
                {
                    NormalFlying();
                }

                // The state check stops fall from restarting every frame. The transition check
                // avoids cutting off a running crossfade. isHit keeps a projectile that has
                // already hit from also falling.
                if (MyMath.Distance(startPos, transform.localPosition) >= fly_Dist && !animator.IsInTransition(0) &&
                    stateInfo.fullPathHash != Animator.StringToHash("Base Layer.fall") && !isHit)
                {
					animator.Play("fall", 0, 0);
                }
            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.hit"))
            {
            	
            }
        }

		protected override void attackCollided()
		{
			base.attackCollided();
            if (null != animator)
            {
                animator.CrossFade("hit", 0.1f);

                DamageInfo dmg_info = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                // The wider damage area suits the explosion. Each call adds another 0.3, with no
                // reset here.
                dmg_info.damage_width += expload_damage_width_add;
            }
		}

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);

            if (null != animator && (collide_dir == DIR.LEFT || collide_dir == DIR.RIGHT ||
                (collide_dir == DIR.UP && speed_vec.y > 0) || (collide_dir == DIR.DOWN && speed_vec.y < 0)))
            {
                AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.fullPathHash != Animator.StringToHash("Base Layer.hit") &&
                    stateInfo.fullPathHash != Animator.StringToHash("Base Layer.fall"))
                {
                    animator.CrossFade("hit", 0.1f);
                }
            }
            else
            {
                // Contacts that are not head-on, such as a floor touched while rising, clear
                // isHit. That lets the range check in Update trigger fall again.
                isHit = false;
            }
        }
    }
}
