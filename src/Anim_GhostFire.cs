/*
 * Shoots a ghost fire that drops from a fixed spawn height to its resting height while it flies.
 * Start aims it at attack_target, within max_angle of horizontal, if the target is ahead. Update
 * spends fly_Dist as a remaining-distance budget and switches to fall once it is used up. The
 * fireball keeps drifting at 75% speed during fall. Hits and head-on wall contacts go to the hit
 * state in the same way as the fire bullet.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_GhostFire : FlyingObj
    {
        public float max_angle;
        public ParticleSystem fly_particleSystem;
        public ParticleSystem explode_partivleSystem;

        private float fire_init_height = 1.7f;

        /// <summary>
        /// This is the resting height taken from the prefab's noumenon y in Start. The drop
        /// animation in Update ends there.
        /// </summary>
        private float fire_to_height;
        private float fire_fall_timer = 0;
        private float fire_fall_time = 0.4f;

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

            //火球出生的坐标是脚底坐标，所以高度为预制体坐标的y值
            Vector3 tmp_pos = noumenon.transform.localPosition;
            // The prefab's y is read before it is overwritten with fire_init_height; reversing the
            // order would lose the landing height.
            fire_to_height = tmp_pos.y;
            tmp_pos.y = fire_init_height;
            noumenon.transform.localPosition = tmp_pos;

            if (attack_target != null)
            {
                // A target behind the facing direction is ignored, and the fire goes straight
                // ahead.
                if (m_ent.getDir() * (attack_target.localPosition.x - transform.localPosition.x) > 0)//如果目标方向与速度方向相同
                {
                    tmp_pos = attack_target.localPosition - transform.localPosition;
                    float retval = Mathf.Atan2(tmp_pos.y, tmp_pos.x);
                    retval *= Mathf.Rad2Deg;
                    // This mirrors backward angles across the vertical axis so only elevation is
                    // compared: 150 becomes 30, and -120 becomes -60.
                    if (retval > 90)
                        retval = 180 - retval;
                    else if (retval < -90)
                        retval = -180 - retval;

                    if (Mathf.Abs(retval) < max_angle)
                    {
                        speed_vec = tmp_pos.normalized;
                    }
                    else
                    {
                        // Beyond max_angle, the direction is clamped to exactly max_angle. The
                        // signs of the offset choose the quadrant, so a target steeply below and
                        // ahead gives a downward diagonal.
                        speed_vec.x = 1 * Mathf.Cos(max_angle * Mathf.Deg2Rad);
                        speed_vec.y = 1 * Mathf.Sin(max_angle * Mathf.Deg2Rad);
                        if (tmp_pos.x < 0)
                        {
                            speed_vec.x *= -1;
                        }
                        if (tmp_pos.y < 0)
                        {
                            speed_vec.y *= -1;
                        }
                    }
                }
                else
                {
                    speed_vec = new Vector3(m_ent.getDir(), 0);
                }
            }
            else
            {
                speed_vec = new Vector3(m_ent.getDir(), 0);
            }

            // speed_vec is a unit vector up to here, so this sets the flight speed without
            // changing the direction.
            speed_vec *= speed;
        }

        protected override void Update()
        {
            base.Update();

            if (fire_fall_timer < fire_fall_time)
            {
                fire_fall_timer += Time.deltaTime;
                float factor = fire_fall_timer / fire_fall_time;
                Vector3 tmp_pos = noumenon.transform.localPosition;
                // This is a linear blend from 1.7 down to fire_to_height over 0.4 s. With
                // fire_to_height 0.5, the height at 0.2 s is 1.2*0.5 + 0.5 = 1.1.
                tmp_pos.y = (fire_init_height - fire_to_height) * (1 - factor) + fire_to_height;
                noumenon.transform.localPosition = tmp_pos;
            }

            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.flying") ||
                 stateInfo.fullPathHash == Animator.StringToHash("Base Layer.born"))
            {
                Vector3 pos = transform.localPosition;
                pos += speed_vec * Time.deltaTime;
                transform.localPosition = pos;
                // fly_Dist is consumed here, so the value in the inspector is a total path length
                // and not a distance from startPos.
                fly_Dist -= (speed_vec * Time.deltaTime).magnitude;

                if (fly_Dist < 0 && !animator.IsInTransition(0))
                {
                    animator.Play("fall", 0, 0);
                }
            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.fall"))
            {
                Vector3 pos = transform.localPosition;
                // The fall state keeps the old direction but slows to 75%, so the fire drifts
                // forward while its fall animation plays.
                pos += speed_vec * Time.deltaTime * 0.75f;
                transform.localPosition = pos;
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
                // Each attack collision widens the damage area by another 0.3, so the hit
                // explosion covers more ground.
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
                // Contacts that are not head-on clear isHit, as in the fire bullet.
                isHit = false;
            }
        }
    }
}
