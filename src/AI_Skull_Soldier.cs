/*
 * Controls a foot-soldier skull that hovers around heroes within 10 units, or 15 once a target is
 * held. move mostly circles near the target and backs off when closer than 1 unit. attack swings
 * at a level target and, unlike turnToTarget, flags the move handler to turn when the target is
 * behind. It then rests or retreats.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Skull_Soldier : AI_Skull_Basic
    {
        protected override void Start()
        {
            base.Start();
        }

        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target) {
                attack_target = MyAI.getNearestTransform (hero_layer.transform, this.transform, 10f);
            } else {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 15f);
            }
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None) {
                if (Random.Range(0, 10) == 0) {
                    beginRest (Random.Range (0.2f, 1.5f));
                } else if (dist_2_target < 1f) {
                    beginMoveAwayTargetXAwayYNear (Random.Range (0.5f, 2f));
                } else {
                    beginMoveToAround (3f, 1f, 2f);
                } 
            }
            if (monster.moveHandler.isBlock()) {
                beginBlockMove (2f);
            }
        }

        protected override void attack()
        {
            base.attack();
            if(dist_2_target < monster.AttackDis && diff_y_abs < 0.2f && doAttack && monsterAnim.isCanAtk())
            {
                doAttack = false;
                int rand = Random.Range(0, 10);
                // Rolls 0 to 6 play attack0 (70%), and 7 to 9 play attack1 (30%).
                if (rand < 7) {
                    monsterAnim.attack0 ();
                } else {
                    monsterAnim.attack1 ();
                }

                // A negative product of the x gap and the facing means the target is behind, so a
                // turn is requested.
                if (diff_x * monster.getDir () < 0) {
                    (monster.moveHandler as MonsterMoveHandler).needTurn = true;
                }
                // A 60% chance rests after the swing; otherwise the monster backs away.
                if (Random.Range (0, 10) < 6) {
                    beginRest (Random.Range (0.2f, 1f));
                } else {
                    beginMoveAwayForTarget (Random.Range (1f, 2f), Random.Range (1f, 3f), 0.12f);
                }
            }
        }
    }
}
