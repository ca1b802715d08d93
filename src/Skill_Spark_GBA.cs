/*
 * A spark attack that sets its damage to half the owner's attack and runs until its loop phase
 * outlasts explodeTime or the owner dies. Either way it cross-fades to spark_GBA_end and destroys
 * itself five seconds later. isEnd blocks further Update logic once ending begins.
 */
using System.Collections;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Spark_GBA : ExtraObjInNet
    {
        public float explodeTime;

        public float damage_factor = 0.5f;
        private float timer;

        private Creature creature;
        private Animator creatureAnimator;

        private Animator anim;

        private bool isEnd;

        // Use this for initialization
        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            creature = getOwner().GetComponent<Creature>();
            if (creature != null)
            {
                creatureAnimator = creature.GetComponent<Animator>();
            }

            anim = GetComponent<Animator>();
            timer = 0;

            if (creature != null)
            {
                // Truncated to int; for example, attack 15 * 0.5 = 7.5 gives 7. Without an owner
                // creature, the damage is left as is.
                damageInfo.damage = (int)(creature.propertiesInspector.attack * damage_factor);
            }
        }

        protected override void Update()
        {
            base.Update();
            if (isEnd)
            {
                return;
            }

            // A missing owner does not end the spark; only an owner that exists and is dead does.
            if (creature != null && creature.IsAlive == false)
            {
                StartCoroutine(End());
                return;
            }

            var stateInfo = anim.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.spark_GBA_start"))
            {
            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.spark_GBA_loop"))
            {
                // Time counts only in the loop state, so the start animation does not use up
                // explodeTime.
                timer += Time.deltaTime;
                if (timer > explodeTime)
                {
                    StartCoroutine(End());
                }
            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.spark_GBA_end"))
            {
            }
        }

        private IEnumerator End()
        {
            // Set before the first yield, so it takes effect as StartCoroutine returns and End
            // starts only once.
            isEnd = true;
            anim.CrossFade("spark_GBA_end", 0.1f);
            yield return new WaitForSeconds(5);
            Destroy(gameObject);
        }
    }
}
