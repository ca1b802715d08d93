/*
 * A ball that moves straight every frame and plays "fall" once its travel from startPos exceeds
 * fly_Dist, or when it hits a side wall.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class Anim_EvilLightningBall : FlyingObj
    {
        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();

            NormalFlying();

            // Checks range only in "flying", so Play("fall") is not repeated once falling; motion
            // continues in every state.
            if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.flying"))
            {
                float dsit = MyMath.DistanceYHalf(transform.position, startPos);
                if (dsit > fly_Dist)
                {
                    animator.Play("fall");
                }
            }
        }

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);

            // Side walls end flight early; top and bottom do not.
            if (collide_dir == DIR.LEFT || collide_dir == DIR.RIGHT)
            {
                animator.Play("fall");
            }
        }
    }
}
