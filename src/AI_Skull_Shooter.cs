/*
 * Controls a ranged skull that keeps its distance and fires at heroes it finds within 10 units, or
 * 15 once a target is held. move backs off within 3 units and otherwise circles the target in one
 * of two patterns. Each shot flips isScreenBullet, alternating the vertical tolerance for the next
 * shot. The swing it plays depends on the distance to the target.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Skull_Shooter : AI_Skull_Basic
    {
        /// <summary>
        /// When true, the vertical tolerance widens from 0.2 to 1.
        /// </summary>
        private bool isScreenBullet;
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
                int rand = Random.Range (0, 10);
                if (rand == 0) {
                    beginRest (Random.Range (0.2f, 1.5f));
                } else if (dist_2_target < 3f) {
                    beginMoveAwayTargetXAwayYNear (2f);
                } else if (rand < 6) {
                    beginMoveAroundTargetThreeWay (5f, 6f, 8f);
                } else {
                    beginMoveAroundForTargetOneSideAnotherWay (5f, 5.5f, 0.12f);
                }
            }
            if (monster.moveHandler.isBlock()) {
                beginBlockMove (2f);
            }
        }

        protected override void attack()
        {
            base.attack();
            bool isAttack = false;
            if (isScreenBullet && diff_y_abs < 1f) {
                isAttack = true;
            } else if (diff_y_abs < 0.2f) {
                isAttack = true;
            }
            if (dist_2_target < monster.AttackDis && isAttack && doAttack && monsterAnim.isCanAtk()) {
                doAttack = false;
                turnToTarget();
                isScreenBullet = !isScreenBullet;
                // Beyond 1.5 units it plays attack0, and at closer range attack1.
                if (dist_2_target > 1.5f) {
                    monsterAnim.attack0 ();
                } else {
                    monsterAnim.attack1 ();
                }
                // Only 30% of shots are followed by a rest; otherwise the current movement
                // continues.
                if (Random.Range (0, 10) < 3) {
                    beginRest (Random.Range (0.2f, 1.5f));
                } 
            }
        }
    }
}
