/*
 * Explosion effect whose setup is entirely that of Effect_Animator.
 */
using UnityEngine;

namespace Solvenex
{
    public class DemonPowerExplode : Effect_Animator
    {


        public DemonPowerExplode()
        {

        }

        public override void init()
        {
            base.init();
        }

    }



}
