/*
 * Runs a succubus that chooses a new move each time the previous one finishes: it rests, backs off
 * when closer than 1 unit, or approaches by one of two routes. attack uses two horizontal bands
 * that do not overlap: a melee attack0 under 1 unit and a skill between 1 and 6 units. Both
 * require a vertical gap under 0.2. Start sets skill_rate to 5.
 */
using UnityEngine;
using System;

namespace Solvenex
{
    public class AI_Succubus : MonsterAI
    {
        protected override void Start()
        {
            base.Start();

            skill_rate = 5f;
        }

        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 10f);
            }
            else
            {
                // Once a target is held, it is swapped for a random discovered hero within 5
                // units, or kept if none is found.
                Transform find_t = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 5f);
                if (null != find_t)
                {
                    attack_target = find_t;
                }
            }
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None)
            {
                // One draw of 0 to 9 picks the move: 0 or 1 rests; within 1 unit, 2 to 4 back
                // straight away and 5 to 9 back away in x while closing in y; otherwise 2 to 4
                // approach preferring y and 5 to 9 approach three ways.
                int ranMovePera = UnityEngine.Random.Range(0, 10);
                if (ranMovePera < 2)
                {
                    beginRest(UnityEngine.Random.Range(0.5f, 1f));
                }
                else if (dist_2_target < 1f)
                {
                    if (ranMovePera < 5)
                    {
                        beginMoveAwayForTarget(UnityEngine.Random.Range(1f, 2f), UnityEngine.Random.Range(3f, 6f), UnityEngine.Random.Range(0f, 0.15f));
                    }
                    else
                    {
                        beginMoveAwayTargetXAwayYNear(UnityEngine.Random.Range(1f, 2f));
                    }
                }
                else if (ranMovePera < 5)
                {
                    beginMoveToTargetYPrefered(UnityEngine.Random.Range(1f, 2f), 5, 1f);
                }
                else
                {
                    beginMoveToTargetThreeWay(UnityEngine.Random.Range(1f, 3f), 2f);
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
            if (doAttack)
            {
                if (diff_x_abs < 1 && diff_y_abs < 0.2f)
                {
                    if (monsterAnim.isCanAtk())
                    {
                        doAttack = false;
                        monsterAnim.attack0();
                        turnToTarget();
                    }
                }
            }
            if (doSkill)
            {
                // Exactly 1 unit away matches neither band, since melee needs under 1 and the
                // skill needs over 1.
                if (diff_x_abs < 6 && diff_x_abs > 1 && diff_y_abs < 0.2f)
                {
                    if (monsterAnim.isCanSkill())
                    {
                        doSkill = false;
                        monsterAnim.skill();
                        turnToTarget();
                    }
                }
            }
        }
    }
}
