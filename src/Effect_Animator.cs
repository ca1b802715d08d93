/*
 * An Animator-driven effect that restarts its animation in init and marks itself reusable once the
 * current state on layer 0 passes a normalized time of 2.
 */
using UnityEngine;

namespace Solvenex
{
    public class Effect_Animator : Effect
    {
        private Animator animator;

        protected override void Start()
        {
            base.Start();

            if (null == animator)
            {
                animator = GetComponent<Animator>();
            }
        }

        // Update is called once per frame
        protected override void Update ()
        {
			base.Update ();
            
			if (!can_reues) {
				// The integer part of normalizedTime counts completed loops, so a value above 2
				// means more than two full passes.
				if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime > 2) {
					can_reues = true;
				}
			}
		}

        public override void init()
        {
            base.init();
            
            // Effect.Start calls this init before this class's Start body runs, so init has to
            // fetch the Animator itself.
            if (null == animator)
            {
                animator = GetComponent<Animator>();
            }
            animator.Play(0, 0, 0);
        }
	}
}
