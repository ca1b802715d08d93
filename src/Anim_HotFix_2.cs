/*
 * Overrides Start, Update, attackCollided and collideWall only to call base, so it behaves exactly
 * like a plain FlyingObj.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_HotFix_2 : FlyingObj
    {
        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }

		protected override void attackCollided()
		{
			base.attackCollided();
		}

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);
        }
    }
}
