/*
 * Drives a boomerang through three states. It flies until it has covered fly_Dist from its last
 * turning point or hits a wall, then pauses and reverses its horizontal motion. After turn_timer
 * turns it switches to a falling animation. In the Fall state only vertical motion is applied, and
 * fallStop ends it.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class DeathLordBoomerang : FlyingObj
    {
        enum BoomerangState
        {
            Fly = 0,
            TurnDir,
            Fall
        }
        BoomerangState m_state;
        protected override void Start()
        {
            base.Start();
        }
        [HideInInspector]
        public int turn_timer = 3;
        float idleTimer = 0.5f;
        bool isFallStop;

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
            if (m_state == BoomerangState.Fly)
            {
                FollowingFlying();
                // startPos is reset at every turn, so each leg is measured from where the previous
                // one ended.
                if (MyMath.Distance(startPos, this.transform.localPosition) >= fly_Dist)
                {
                    m_state = BoomerangState.TurnDir;
                }
            }
            else if (m_state == BoomerangState.TurnDir)
            {
                idleTimer -= Time.deltaTime;
                // idleTimer is never reset, so only the first turn waits 0.5 s; later turns flip
                // on the next frame.
                if (idleTimer <= 0)
                {
                    startPos = transform.localPosition;
                    speed_vec *= -1;
                    speed_vec.y = 0;
                    // With turn_timer 3, the legs run out, back and out again, and the third
                    // arrival starts the fall.
                    if (--turn_timer <= 0)
                    {
                        m_state = BoomerangState.Fall;
                        animator.CrossFade("fall", 0.1f);
                    }
                    else
                    {
                        m_state = BoomerangState.Fly;
                    }
                }

            }
            else if (m_state == BoomerangState.Fall)
            {
                if (!isFallStop)
                {
                    float temp = speed_vec.y * Time.deltaTime;
                    Vector3 new_pos = this.transform.localPosition;
                    new_pos.y += temp;
                    // The drop is applied only when flyDir has a nonzero y component.
                    if (flyDir.y != 0)
                    {
                        transform.localPosition = new_pos;
                    }
                }
            }
        }

        [DoNotRename]
        void fallStop()
        {
            isFallStop = true;
        }

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);
            if (m_state == BoomerangState.Fly)
            {
                m_state = BoomerangState.TurnDir;
            }
        }
    }
}
