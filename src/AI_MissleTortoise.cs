/*
 * Runs a tortoise that shoots from range and, once per life when its HP falls below a third,
 * withdraws into the "unactivated" pose. It stays in that pose until the target is more than 8
 * away or 5 seconds have passed. Update cuts incoming damage to 0.2 while the animator is in
 * either the "unactivated" or the "run" state. That timer also runs in both of those states. A hit
 * taken during this withdrawn phase replays "run" from its start.
 */
using System;
using UnityEngine;

using OPS.Obfuscator.Attribute;
namespace Solvenex
{
    public class AI_MissleTortoise : MonsterAI
    {
        /// <summary>
        /// True during the withdrawn phase. It blocks attacks and the normal stand-move choice.
        /// </summary>
        bool isShrinking;
        /// <summary>
        /// HP recorded in Update. move compares it with the current HP to detect a hit taken since
        /// then.
        /// </summary>
        int lastFrameHp;

        protected override void Start()
        {
            base.Start();
            attack_rate = 2.3f;
        }

        /// <summary>
        /// Cleared once the withdrawal starts, so the tortoise withdraws at most once.
        /// </summary>
        bool canShrinking = true;

        float shrinking_timer;

        protected override void Update()
        {
            base.Update();
            lastFrameHp = monster.propertiesInspector.CurrentHp;
            // isNotInState returning false means the animator is in that state.
            if (!monsterAnim.isNotInState("unactivated") 
                || !monsterAnim.isNotInState("run"))
            {
                monster.damage_factor = 0.2f;
                shrinking_timer += Time.deltaTime;
            }
            else
            {
                monster.damage_factor = 1f;
            }
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                // Searches use a range plus a second, smaller limit: 7 and 3.5 before a target is
                // found, 12 and 5 after.
                attack_target = MyAI.getNearesTransformLimitY(hero_layer.transform, transform, 7, 3.5f);
            }
            else
            {
                attack_target = MyAI.getNearesTransformLimitY(hero_layer.transform, transform, 12, 5);
            }
        }

        protected override void attack()
        {
            base.attack();

            if (!isShrinking &&
                doAttack
                && dist_2_target < monster.AttackDis
                && diff_y_abs < 0.25f)
            {
                doAttack = false;
                monsterAnim.attack0();
            }
        }

        protected override void move()
        {
            base.move();

            if (canShrinking 
                && !isShrinking 
                && monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp / 3
                && diff_x_abs < 5)
            {
                monsterAnim.animator.Play("unactivated", 0);
                // Update(0) applies the Play call at once, so the following state check sees the
                // new state in the same frame. The flags change only if the state was actually
                // entered.
                monsterAnim.animator.Update(0);
                if (!monsterAnim.isNotInState("unactivated"))
                {
                    canShrinking = false;
                    isShrinking = true;
                    shrinking_timer = 0;
                }
            }

            if (isShrinking)
            {
                if (lastFrameHp > monster.propertiesInspector.CurrentHp)
                {
                    // Playing "run" from time 0 restarts that animation on each hit.
                    monsterAnim.animator.Play("run", 0, 0);
                }

                // Exit happens when the target is more than 8 away or after 5 s spent in either
                // state.
                if (diff_x_abs > 8f
                    || shrinking_timer > 5)
                {
                    isShrinking = false;

                    monsterAnim.animator.CrossFade("idle", 0.1f);
                    monsterAnim.animator.Update(0);
                }
            }
            else if(MonsterMoveType.Stand == m_moveType)
            {
                // A value of 0 (10%) rests. Otherwise the tortoise backs away when the target is
                // closer than 3 and approaches in every other case.
                if (UnityEngine.Random.Range(0, 10) == 0)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1f));
                }
                else if (dist_2_target < 3)
                {
                    beginMoveAwayTargetXAwayYNear(2);
                }
                else
                {
                    beginMoveToTargetYPrefered(2, 10, 2);
                }
            }
        }
    }
}
