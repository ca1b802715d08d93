/*
 * Pushes creatures out of this object's 2D trigger area. For each collider named "shadow" whose
 * rigidbody carries a Creature, it compares the angle from this collider's centre to the other's
 * centre with the diagonals of its bounds. Hits in the top or bottom wedge are pushed vertically,
 * and side hits are pushed horizontally at double the speed. The push grows with how deeply the
 * centres overlap. DisableDelay can shrink the trigger and later switch it off.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
    public class OthersOut_MoveCollideDetector : MonoBehaviour
    { //挂到释放动作的boss上面。

        // Use this for initialization
        void Start()
        {

        }

        /// <summary>
        /// After delay seconds the box is halved, and after the same delay again the detector is
        /// disabled; the default 5 gives 5 s and 10 s.
        /// </summary>
        public void DisableDelay(float delay = 5)
        {
            StartCoroutine(DisableDelay_Process(delay));
        }

        private IEnumerator DisableDelay_Process(float delay)
        {
            yield return new WaitForSeconds(delay);
            BoxCollider2D tempCollider = GetComponent<BoxCollider2D>();
            if (tempCollider != null)
            {
                tempCollider.size = tempCollider.size * 0.5f;
            }

            yield return new WaitForSeconds(delay);
            enabled = false;
        }

        void OnTriggerEnter2D(Collider2D other)
        {

        }

        void OnTriggerStay2D(Collider2D other)
        {
            // Unity still delivers trigger callbacks to disabled behaviours, so this check is what
            // makes disabling take effect.
            if (!enabled)
            {
                return;
            }

            if (other.attachedRigidbody != null
                && other.transform.name.Equals("shadow")
            )
            {
                Creature otherCreature = other.attachedRigidbody.GetComponent<Creature>();
                if (otherCreature != null)
                {
                    Vector3 center_pos = GetComponent<Collider2D>().bounds.center;
                    Vector3 center_exten = GetComponent<Collider2D>().bounds.extents;
                    Vector3 other_center = other.bounds.center;

                    // x is the upper-right diagonal angle atan(ey/ex) and y its negative; they
                    // bound the side wedge.
                    Vector2 angle_line = new Vector2(Mathf.Atan(center_exten.y / (center_exten.x)),
                        Mathf.Atan(center_exten.y / (-center_exten.x)));
                    float angle_other = 0;

                    if ((center_pos.x - other_center.x) == 0)
                    {
                        if ((other_center.y - center_pos.y) > 0)
                        {
                            angle_other = 90;
                        }
                        else
                        {
                            angle_other = -90;
                        }
                    }
                    else
                    {
                        angle_other = Mathf.Atan((other_center.y - center_pos.y) / (other_center.x - center_pos.x));
                    }

                    //移动速度
                    float speed = 0.5f;
                    // Speed is 0.5 + 2·|ex−|dx|| + 2·|ey−|dy||, then ×10×deltaTime. With ex 1, dx
                    // 0.4, ey 0.5 and dy 0.1 that gives 2.5, or 0.5 per frame at 0.02 s.
                    speed += Mathf.Abs(center_exten.x - Mathf.Abs(center_pos.x - other_center.x)) * 2.0f;
                    speed += Mathf.Abs(center_exten.y - Mathf.Abs(center_pos.y - other_center.y)) * 2.0f;
                    speed = speed * 10 * Time.deltaTime;

                    // On the right side, angles above the diagonal push up, angles below its
                    // negative push down, and the rest push right.
                    if (other_center.x > center_pos.x)
                    {
                        if (angle_other > angle_line.x)
                        {
                            otherCreature.moveHandler.offset_y = speed;
                        }
                        else if (angle_other < angle_line.y)
                        {
                            otherCreature.moveHandler.offset_y = -speed;
                        }
                        else
                        {
                            otherCreature.moveHandler.offset_x = speed * 2.0f;
                        }
                    }

                    else if (other_center.x < center_pos.x)
                    {
                        if (angle_other < angle_line.y)
                        {
                            otherCreature.moveHandler.offset_y = speed;
                        }
                        else if (angle_other > angle_line.x)
                        {
                            otherCreature.moveHandler.offset_y = -speed;
                        }
                        else
                        {
                            otherCreature.moveHandler.offset_x = -speed * 2.0f;
                        }
                    }

                    else if (other_center.y > center_pos.y)
                    {
                        otherCreature.moveHandler.offset_y = speed;
                    }

                    else
                    {
                        otherCreature.moveHandler.offset_y = -speed;
                    }
                }
            }
        }
    }
}
