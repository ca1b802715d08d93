/*
 * Simulates a thrown bomb that arcs toward a target point, bounces on the floor and then plays its
 * "explode" animation. Start picks the aim point, derives a vertical launch speed and a horizontal
 * velocity from the distance to it, and lifts the visual body (noumenon) to start_height. Update
 * applies gravity to the body's local height, moves the root only while the body is above the
 * floor band, and counts down before_explode_time. The countdown runs faster once bouncing has
 * nearly stopped. collideWall turns the horizontal velocity away from whichever wall was hit.
 */
using System;
using UnityEngine;


namespace Solvenex
{
    public class Anim_Bomb : FlyingObj
    {
        /// <summary>
        /// Fuse time in seconds; NonSerialized keeps the 2-second initializer instead of taking a
        /// value from serialized data.
        /// </summary>
        [NonSerialized]
        public float before_explode_time = 2f;

        [NonSerialized]
        public Vector3 target_pos;
        /// <summary>
        /// When set, Update skips the whole flight and starts the explosion on the first frame.
        /// </summary>
        public bool isExplodeImmediately;

        /// <summary>
        /// Latches after the explode crossfade so it is triggered once and all motion stops.
        /// </summary>
        private bool isExploded;
        /// <summary>
        /// Local height of the body at spawn; height is simulated on noumenon while the root
        /// transform carries the ground position.
        /// </summary>
        public float start_height = 1f;

        private float y_speed;
        private Vector3 move_speed;
        private float rotation_speed;

        protected override void Start()
        {
            base.Start();

            if (attack_target == null)
            {
                target_pos = transform.position;
            }
            else
            {
                target_pos = attack_target.position;
            }
            // A non-zero attack_pos overrides both cases above; the zero vector is treated as "not
            // set".
            if (attack_pos != Vector3.zero)
            {
                target_pos = attack_pos;
            }
            target_pos.y -= 0.15f;

            // Launch speed upward equals the distance, so a target 4 units away gives y_speed 4
            // and a higher arc for farther throws.
            y_speed = MyMath.Distance(target_pos, transform.localPosition) * 1f;
            //移动速度
            move_speed = new Vector2(target_pos.x - transform.localPosition.x, target_pos.y - transform.localPosition.y).normalized;
            // Horizontal speed is 0.4 plus half the distance along the 2D direction; at distance 4
            // that is 0.4 + 2 = 2.4 units/s.
            move_speed *= 0.4f + (MyMath.Distance(target_pos, transform.localPosition) / 2f);
            // Spin rate follows horizontal speed, so faster throws tumble faster.
            rotation_speed = move_speed.magnitude;
            Vector3 temp = noumenon.localPosition;
            temp.y = start_height;
            noumenon.localPosition = temp;
        }

        protected override void Update()
        {
            base.Update();

            if (!isExploded)
            {
                if (isExplodeImmediately)     //立刻爆炸
                {
                    animator.CrossFade("explode", 0.1f);
                    isExploded = true;
                }
                else
                {
                    // Gravity of 10 units/s² pulls the simulated height down each frame.
                    y_speed += -10f * Time.deltaTime;  //y方向的速度
                    Vector3 temp = noumenon.localPosition;
                    temp.y += y_speed * Time.deltaTime;
                    // Floor contact at height 0.3: horizontal speed keeps 90%, vertical speed
                    // reverses at 55% (landing at -4 rebounds at 2.2), and spin keeps 80%.
                    if (temp.y <= 0.3f)     //执行打中地面的操作   //attention:可能会由于弹速过快而不会弹起
                    {
                        move_speed *= 0.9f;     //打中地面停下
                        y_speed = -y_speed * 0.55f;
                        temp.y = 0.3f;
                        rotation_speed *= 0.8f;
                    }
                    noumenon.localPosition = temp;


                    // Only moves the root while airborne above 0.31, so a bomb resting in the
                    // floor band no longer slides.
                    if (temp.y > 0.31f)
                    {
                        Vector3 temp2 = transform.localPosition;
                        temp2 += move_speed * Time.deltaTime;
                        transform.localPosition = temp2;

                        // Negative z turns the body clockwise at 120 degrees per second per unit
                        // of rotation_speed.
                        noumenon.Rotate(0, 0, -120f * rotation_speed * Time.deltaTime);
                    }

                    // Once vertical speed is within 0.35 the fuse loses an extra 2× per second, so
                    // it burns at 3×; a full 2-second fuse at rest lasts about 0.67 s.
                    if (Mathf.Abs(y_speed) <= 0.35f)
                    {
                        before_explode_time -= Time.deltaTime * 2f;
                    }
                    before_explode_time -= Time.deltaTime;
                    // Explodes only when the fuse is spent and the body is near the floor (below
                    // 0.35), so a bomb still mid-bounce waits to come down.
                    if (before_explode_time < 0 && temp.y < 0.35f)     //达到爆炸条件
                    {
                        animator.CrossFade("explode", 0.1f);
                        isExploded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Uses Abs to force the velocity component away from the wall instead of negating it, so
        /// repeated calls while still overlapping do not flip it back.
        /// </summary>
        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);

            if (collide_dir == DIR.LEFT)
            {
                move_speed.x = Mathf.Abs(move_speed.x);
            }
            else if (collide_dir == DIR.RIGHT)
            {
                move_speed.x = -Mathf.Abs(move_speed.x);
            }
            else if (collide_dir == DIR.UP)
            {
                move_speed.y = -Mathf.Abs(move_speed.y);
            }
            else if (collide_dir == DIR.DOWN)
            {
                move_speed.y = Mathf.Abs(move_speed.y);
            }
        }
    }
}
