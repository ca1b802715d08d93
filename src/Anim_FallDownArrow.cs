/*
 * An arrow whose body starts raised to fly_height and tilted by fallDownAngle. While "flying", it
 * moves the root along flyDir and lowers the body at a rate set by the angle's tangent. When the
 * body reaches fallDownEnd_height, it triggers attackCollided once, which plays "hit". Update does
 * not call base.Update, so only this logic runs per frame.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 下落弓箭
    /// </summary>
    public class Anim_FallDownArrow : Anim_NormalArrow
    {
        public float fallDownEnd_height;
        public float fallDownAngle = -15;


        protected override void Start()
        {
            base.Start();

            // A fly_height of 0 keeps the prefab's height; otherwise it sets the body's world y.
            if (fly_height != 0)
            {
                Vector3 pos = noumenon.position;
                pos.y = fly_height;
                noumenon.position = pos;
            }

            if (fallDownAngle != 0)
            {
                // Tilts the body to match the descent angle.
                transform.Find("noumenon").localRotation = Quaternion.Euler(new Vector3(0, 0, fallDownAngle));
            }
        }

        protected override void Update()
        {
            if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.flying"))
            {
                // Keeps flying until the body's local height reaches fallDownEnd_height.
                if (noumenon.localPosition.y > fallDownEnd_height)
                {
                    Fly();
                }
                else
                {
                    // The isHit check makes the landing hit fire once.
                    if (!isHit)
                    {
                        attackCollided();
                    }
                }
            }
        }

        private void Fall()
        {
            animator.CrossFade("hit", 0.1f);
        }

        private void Fly()
        {
            Vector3 target_pos = speed * Time.deltaTime * flyDir;
            Vector3 pos = transform.localPosition;
            pos.x += target_pos.x;
            pos.y += target_pos.y;
            transform.localPosition = pos;

            // Descent speed is speed × tan(angle) × 0.9, with 3.1415926 converting degrees to
            // radians; at speed 10 and -15°, tan ≈ -0.268 gives about -2.41 units/s.
            float vent_y_speed = speed * Mathf.Tan(fallDownAngle / 180f * 3.1415926f) * 0.9f;
            float vent_y_dsit = vent_y_speed * Time.deltaTime;
            Vector3 pos2 = noumenon.localPosition;
            pos2.y += vent_y_dsit;
            noumenon.localPosition = pos2;
        }
        protected override void attackCollided()
        {
            base.attackCollided();
            if (null != animator)
            {
                // Setting isHit stops Update from calling attackCollided again.
                isHit = true;
                animator.CrossFade("hit", 0.1f);
            }
        }
    }
}
