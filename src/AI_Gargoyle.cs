/*
 * Controls a gargoyle that starts in an unactivated pose and plays its birth animation when it
 * first discovers a target. It then moves near the target and strikes when level with it. Two
 * event methods switch its damage_factor between 0.6 for the stone state and 1.0 on recovery.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Gargoyle : MonsterAI
    {
        bool isNeedBorn = true;

        public AI_Gargoyle()
        {
        }

        protected override void Start()
        {
            base.Start();

            // Stays inactive until discoverTarget calls born().
            monsterAnim.unactivated();
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            // Searches the current stage's hero layer. With no target it takes the nearest hero
            // within 6; otherwise a random discovered hero within 5, keeping the current one if
            // none is found.
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 6);
            }
            else
            {
                var t = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 5);

                if (null != t)
                {
                    attack_target = t;
                }
            }
        }

        protected override void discoverTarget()
        {
            base.discoverTarget();

            // born() runs on the first discovery, and again on any later discovery while the
            // animator is still in the unactivated state.
            if (isNeedBorn || !monsterAnim.isNotInState("unactivated"))
            {
                isNeedBorn = false;
                monsterAnim.born();
            }
        }

        protected override void move()
        {
            base.move();

            if (MyAI.MoveNothing == m_moveType)
            {
                int r = Random.Range(0, 10);

                if (r == 0)
                {
                    beginRest(Random.Range(0.3f, 1f));
                }
                else if (dist_2_target < 3 && !doAttack)
                {
                    beginMoveAwayForTarget(Random.Range(0.5f, 2f), 7f, Random.Range(0f, 0.15f));
                }
                else if (r < 5)
                {
                    beginMoveToTargetThreeWay(Random.Range(1f, 3f), 2);
                }
                else
                {
                    beginMoveToTargetYPrefered(Random.Range(1f, 2f), 5, 0.3f);
                }
            }

            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2f);
            }
        }

        protected override void attack()
        {
            base.attack();

            if (doAttack &&
                dist_2_target < monster.AttackDis &&
                diff_y_abs < 0.2f &&
                monsterAnim.isCanAtk())
            {
                doAttack = false;
                monsterAnim.attack0();
                turnToTarget();
            }
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        void EvtBecomeStone()
        {
            monster.damage_factor = 0.6f;
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        void EvtStoneRecover()
        {
            monster.damage_factor = 1.0f;
        }
    }
}
