/*
 * A bomb variant aimed 6 units ahead in the owner's facing direction, with the same
 * bounce-and-fuse flight as the thrown bomb but stronger gravity and a lower start height. It
 * explodes either when the fuse runs out near the floor or early, when its low body overlaps a
 * collider tagged "eBody_collider" or "move_collider". SetToCanExplode empties the fuse from
 * outside. Both explosion paths go through bombExplode, which latches isExploded so the animation
 * starts once.
 */
using UnityEngine;
using System;

namespace Solvenex
{
    public class Anim_Bomb_Character : FlyingObj
    {
        [NonSerialized]
        public float before_explode_time = 2f;

        [NonSerialized]
        public Vector3 target_pos;

        private bool isExploded;

        private float y_speed;
        private Vector3 move_speed;
        private float rotation_speed;
        private float start_height = 0.4f;

        protected override void Start()
        {
            base.Start();

            target_pos = transform.position;
            // The aim point is always 6 units times getDir() along x from the spawn position; no
            // attack target is consulted.
            target_pos.x += m_ent.getDir() * 6f;
            target_pos.y -= 0.15f;

            // Launch speed is 0.9 × distance; for the 6-unit aim that gives 5.4.
            y_speed = MyMath.Distance(target_pos, transform.localPosition) * 0.9f;
            //移动速度
            move_speed = new Vector2(target_pos.x - transform.localPosition.x, target_pos.y - transform.localPosition.y).normalized;
            // Horizontal speed is 0.4 + 0.8 × distance; at 6 units that is 5.2 units/s.
            move_speed *= 0.4f + (MyMath.Distance(target_pos, transform.localPosition) * 0.8f);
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
                // Gravity is 15 units/s² here, versus 10 in Anim_Bomb, so the arc is flatter and
                // shorter in time.
                y_speed += -15f * Time.deltaTime;  //y方向的速度
                Vector3 temp = noumenon.localPosition;
                temp.y += y_speed * Time.deltaTime;
                // Same floor response as Anim_Bomb: 90% horizontal, 55% reversed vertical, 80%
                // spin, height clamped to 0.3.
                if (temp.y <= 0.3f)     //执行打中地面的操作   //attention:可能会由于弹速过快而不会弹起
                {
                    move_speed *= 0.9f;     //打中地面停下
                    y_speed = -y_speed * 0.55f;
                    temp.y = 0.3f;
                    rotation_speed *= 0.8f;
                }
                noumenon.localPosition = temp;


                if (temp.y > 0.31f)
                {
                    Vector3 temp2 = transform.localPosition;
                    temp2 += move_speed * Time.deltaTime;
                    transform.localPosition = temp2;

                    noumenon.Rotate(0, 0, -120f * rotation_speed * Time.deltaTime);
                }

                // Near-rest bounces make the fuse burn at 3× speed.
                if (Mathf.Abs(y_speed) <= 0.35f)
                {
                    before_explode_time -= Time.deltaTime * 2f;
                }
                before_explode_time -= Time.deltaTime;
                if (before_explode_time < 0 && temp.y < 0.35f)     //达到爆炸条件
                {
                    bombExplode();
                }
            }
        }

        /// <summary>
        /// Zeroes the fuse; the next Update pushes it below zero, so the bomb explodes as soon as
        /// its body is below 0.35.
        /// </summary>
        public void SetToCanExplode()
        {
            before_explode_time = 0;
        }

        /// <summary>
        /// Shared explosion entry; setting the flag first stops both Update and the trigger from
        /// firing it again.
        /// </summary>
        private void bombExplode()
        {
            isExploded = true;
            animator.CrossFade("explode", 0.1f);
        }


        /// <summary>
        /// Runs on each physics step while overlapping; the 0.45 height check stops it exploding on
        /// things it is still arcing over.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {
            if (!isExploded)
            {
                if (other.gameObject.CompareTag("eBody_collider") || other.gameObject.CompareTag("move_collider"))
                {
                    if (noumenon.localPosition.y < 0.45f)
                    {
                        bombExplode();
                    }
                }
            }
        }

        /// <summary>
        /// Same wall response as Anim_Bomb: the velocity component is forced away from the wall
        /// with Abs.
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
