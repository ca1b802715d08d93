/*
 * Drives a boomerang through four states: fly out, pause and reverse, fly back while homing, then
 * fall. The first switch handles the outbound leg and the turnaround. A change to Fly_back made
 * there runs in the second switch in the same frame. During Fall, the body sinks toward
 * fallGround_height for fallGround_time, measured by the fall animation's playback, and the root
 * keeps drifting along speed_vec. The drift is also gated by isFallStop, which fallStop sets. A
 * wall hit on the outbound leg starts the turnaround early.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 飞镖
    /// </summary>
    public class Anim_Boomerang : FlyingObj
    {
        enum BoomerangState
        {
            Fly_forward,
            Fly_back,
            TurnDir,
            Fall
        }

        /// <summary>
        /// Only ever advances forward (Fly_forward → TurnDir → Fly_back → Fall); nothing here moves
        /// it back.
        /// </summary>
        private BoomerangState m_state = BoomerangState.Fly_forward;

        /// <summary>
        /// Local body height the fall eases toward, and how many seconds of the fall animation that
        /// easing lasts.
        /// </summary>
        public float fallGround_height = 0;
        public float fallGround_time = 0.17f;

        /// <summary>
        /// Set by fallStop; once true, the Fall state stops moving the body and root.
        /// </summary>
        private bool isFallStop = false;

        /// <summary>
        /// Pause at the turning point in seconds.
        /// </summary>
        float idleTimer = 0.5f;

        protected override void Update()
        {
            base.Update();

            switch (m_state)
            {
                case BoomerangState.Fly_forward:
                    {
                        NormalFlying();
                        // Outbound distance is measured from startPos; reaching fly_Dist starts
                        // the pause.
                        float dsit = MyMath.Distance(startPos, transform.localPosition);
                        if (dsit >= fly_Dist)
                        {
                            m_state = BoomerangState.TurnDir;
                        }
                    }
                    break;
                case BoomerangState.TurnDir:
                    idleTimer -= Time.deltaTime;
                    if (idleTimer <= 0)
                    {
                        // Resets startPos to the turning point so the return distance is measured
                        // from there.
                        startPos = transform.localPosition;
                        speed_vec *= -1;
                        // Zeroing y makes the return start level, whatever climb or dive the
                        // outbound leg had.
                        speed_vec.y = 0;    //保证飞回重力不受影响
                        // The return leg is 20% longer than the outbound one; 5 units out gives 6
                        // back.
                        fly_Dist *= 1.2f;
                        m_state = BoomerangState.Fly_back;
                    }
                    break;
                default:
                    break;
            }

            switch (m_state)
            {
                case BoomerangState.Fly_back:
                    {
                        FollowingFlying();

                        float dsit = MyMath.Distance(startPos, transform.localPosition);
                        if (dsit >= fly_Dist)
                        {
                            m_state = BoomerangState.Fall;
                            // Crossfades into the "fall" animation, whose playback time drives the
                            // easing in the Fall case.
                            animator.CrossFade("fall", 0.1f);
                        }
                    }
                    break;

                case BoomerangState.Fall:
                    if (!isFallStop)
                    {
                        // Elapsed fall time is normalizedTime × length; the easing below runs only
                        // while that is under fallGround_time.
                        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                        float now_vec = stateInfo.normalizedTime;
                        if (now_vec * stateInfo.length < fallGround_time)
                        {
                            Vector3 temp = noumenon.localPosition;
                            // Each frame closes deltaTime / fallGround_time of the remaining gap;
                            // at 0.017 s over 0.17 s that is 10% per frame, an exponential
                            // approach.
                            temp.y = temp.y - (temp.y - fallGround_height) * (Time.deltaTime / fallGround_time);
                            noumenon.localPosition = temp;

                            Vector3 target_pos = speed_vec * Time.deltaTime;
                            Vector3 pos = transform.localPosition;
                            pos += target_pos;
                            transform.localPosition = pos;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 追踪飞行
        /// </summary>
        protected override void FollowingFlying()
        {
            // 飞镖改为获取朝向方向来检测是否在追踪范围内
            float angle = Mathf.Atan2(speed_vec.y, speed_vec.x) * Mathf.Rad2Deg;
            // Mathf.Atan2 returns radians, so the result is converted to degrees before it is
            // compared against 90 and follow_max_angle.
            angle = Mathf.Abs(angle);
            // Folds the heading into 0–90 degrees from horizontal, so the homing gate works for
            // either facing; a heading of 150° becomes 30°.
            if (angle > 90)
            {
                angle = 180 - angle;
            }

            // Steers only when there is a target and the current heading is within
            // follow_max_angle of horizontal.
            if (attack_target != null && angle < follow_max_angle)
            {
                Vector3 target_vec = attack_target.position - transform.position;

                float target_angle = Mathf.Atan2(target_vec.y, target_vec.x) * Mathf.Rad2Deg;
                float now_angle = Mathf.Atan2(speed_vec.y, speed_vec.x) * Mathf.Rad2Deg;

                // A 5-degree dead band keeps the heading from jittering around the target
                // direction.
                if (Mathf.Abs(target_angle - now_angle) > 5.0f)
                {
                    // Target on the right half: a larger signed angle means the target is higher,
                    // so y is raised to turn up.
                    if (target_angle > -90 && target_angle < 90)
                    {
                        if (target_angle > now_angle)
                        {
                            speed_vec.y += y_a * Time.deltaTime;
                        }
                        else
                        {
                            speed_vec.y -= y_a * Time.deltaTime;
                        }

                        // Renormalizing to speed keeps the pace constant, so steering only rotates
                        // the velocity.
                        speed_vec = speed_vec.normalized * speed;
                    }
                    else
                    {
                        // Target on the left half: both angles are mapped to 0–360 so the
                        // comparison does not wrap at ±180. There a smaller angle is higher up, so
                        // the y adjustment is reversed; for example, a heading of 180 and a target
                        // of 170 add y.
                        if (target_angle < 0)
                        {
                            target_angle += 360;
                        }

                        if (now_angle < 0)
                        {
                            now_angle += 360;
                        }

                        if (target_angle < now_angle)
                        {
                            speed_vec.y += y_a * Time.deltaTime;
                        }
                        else
                        {
                            speed_vec.y -= y_a * Time.deltaTime;
                        }

                        speed_vec = speed_vec.normalized * speed;
                    }
                }
            }

            // Always advances by the (possibly steered) velocity, even when not homing.
            Vector3 target_pos = speed_vec * Time.deltaTime;
            Vector3 pos = transform.localPosition;
            pos += target_pos;
            transform.localPosition = pos;
        }

        /// <summary>
        /// Sets the stop flag read by the Fall state.
        /// </summary>
        [DoNotRename]
        private void fallStop()
        {
            isFallStop = true;
        }

        /// <summary>
        /// A wall hit only matters on the outbound leg, where it starts the pause and reverse
        /// before fly_Dist is reached.
        /// </summary>
        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);

            if (m_state == BoomerangState.Fly_forward)
            {
                m_state = BoomerangState.TurnDir;
            }
        }
    }
}
