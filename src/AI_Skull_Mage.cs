/*
 * Controls a ranged skull that keeps its distance and shoots. Each shot flips isScreenBullet,
 * which alternates the vertical tolerance for the next shot. Before the attack animation, the
 * target is broadcast through the Extra_DamageObject's game object, so components there receive
 * it. move rests more often when already level with the target, backs off within 3 units, and
 * otherwise circles or walks in.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Skull_Mage : AI_Skull_Basic
    {
        /// <summary>
        /// When true, the vertical tolerance widens from 0.2 to 0.8.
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
                attack_target = MyAI.getNearestTransform (hero_layer.transform, this.transform, 11f);
            } else {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 20f);
            }
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None) {
                int rand = Random.Range (0, 10);
                // Rolls 0 and 1 always rest. When the target is level (y gap under 0.2), even
                // rolls also rest, so rests rise from 20% to 60% (rolls 0, 1, 2, 4, 6, 8).
                if (rand < 2 || (diff_y_abs < 0.2f && rand % 2 == 0) ) {
                    beginRest (Random.Range (0.2f, 1.5f));
                } else if (dist_2_target < 3f) {
                    beginMoveAwayTargetXAwayYNear (2f);
                } else if (rand < 5) {
                    beginMoveAroundTargetThreeWay (5f, 6f, 8f);
                } else if (rand < 8) {
                    beginMoveAroundForTargetOneSideAnotherWay (5f, 5.5f, 0.12f);
                } else {
                    beginMoveToTargetYPrefered (Random.Range (1f, 3f), 10, 2.8f);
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
            if (isScreenBullet && diff_y_abs < 0.8f) {
                isAttack = true;
            } else if (diff_y_abs < 0.2f) {
                isAttack = true;
            }
            if (dist_2_target < monster.AttackDis && isAttack && doAttack && monsterAnim.isCanAtk()) {
                doAttack = false;
                // The target is sent before attack0 plays, so receivers already hold it when the
                // attack starts.
                GetComponent<Extra_DamageObject> ().BroadcastMessage ("MsgSetupAttackTarget", attack_target);
                monsterAnim.attack0 ();
                turnToTarget();
                // Toggling after every shot alternates strict and loose vertical alignment between
                // consecutive shots.
                isScreenBullet = !isScreenBullet;
                if (Random.Range (0, 10) < 3) {
                    beginRest (Random.Range (0.2f, 1f));
                } 
            }
        }
    }
}
