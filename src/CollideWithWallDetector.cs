/*
 * Works out which side of a wall tag collider this trigger touched, and broadcasts collideWall
 * with that direction to the parent and its children. The direction names the side of this
 * collider on which the wall lies. It is found by comparing the angle from the wall's centre to
 * this collider's centre against the angles of the wall's diagonals.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 刚体壁とぶつかっていないかを検出する。
    /// </summary>
    public class CollideWithWallDetector : MonoBehaviour
    {
        private Transform ent;




        /// <summary>
        /// Start sets the parent again, so a reparent between Awake and Start is picked up.
        /// </summary>
        void Awake()
        {
            ent = transform.parent;
        }

        // Use this for initialization
        void Start()
        {

            ent = transform.parent;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (ent == null)
            {
                return;
            }

            if (other.gameObject.CompareTag("wall"))
            {
                Vector3 center = GetComponent<Collider2D>().bounds.center;
                Vector3 otherCenter = other.bounds.center;
                Vector3 otherExtents = other.bounds.extents;


                //横における場合は壁の横幅
                Vector2 diagonalLine = new Vector2(Mathf.Atan(otherExtents.y / otherExtents.x), Mathf.Atan(otherExtents.y / -otherExtents.x));

                //当たった相手との角度
                float targetAngle = Mathf.Atan((center.y - otherCenter.y) / (center.x - otherCenter.x));

                // diagonalLine holds the angles of the wall's two diagonals, positive first. A
                // steeper target angle means contact on the top or bottom face. For example,
                // extents (2, 0.5) give about ±0.245 rad, and a centre at (+1, +1) from the wall
                // gives atan(1) ≈ 0.785, so the result is DOWN.
                DIR dir = DIR.LEFT;

                // Right of the wall: steep from above gives DOWN, steep from below gives UP, and
                // anything else means the wall lies to the LEFT.
                if (center.x > otherCenter.x)
                {
                    if (targetAngle > diagonalLine.x)
                    {
                        dir = DIR.DOWN;
                    }
                    else if (targetAngle < diagonalLine.y)
                    {
                        dir = DIR.UP;
                    }
                    else
                    {
                        dir = DIR.LEFT;
                    }

                }
                else if (center.x < otherCenter.x)
                {
                    // Left of the wall the x difference is negative, so the slope sign flips.
                    // Steep negative means this collider is above the wall (DOWN), and steep
                    // positive means it is below (UP).
                    if (targetAngle < diagonalLine.y)
                    {
                        dir = DIR.DOWN;
                    }
                    else if (targetAngle > diagonalLine.x)
                    {
                        dir = DIR.UP;
                    }
                    else
                    {
                        dir = DIR.RIGHT;
                    }
                }
                else
                {
                    // When the x centres are equal the slope is undefined, so only the vertical
                    // sign decides.
                    if (center.y > otherCenter.y)
                    {

                        dir = DIR.DOWN;
                    }
                    else
                    {
                        dir = DIR.UP;
                    }
                }

                ent.BroadcastMessage("collideWall", dir);
            }
        }

    }
}
