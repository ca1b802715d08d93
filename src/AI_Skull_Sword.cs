/*
 * Controls a skull swordsman that approaches in several ways, dashes at heroes while running, and
 * spawns an extra damage object on a soul-erosion hook. Start caches the Extra_DamageObject that
 * the hook uses. Once a target is held, resetTarget switches to a random discovered hero within 8,
 * and discoverTarget sets the retarget interval to 4. While the dash-front flag is set, attack
 * recomputes the dash direction from the current facing and the target's height, and sends it to
 * the other clients.
 */
using UnityEngine;

namespace Solvenex
{
    using OPS.Obfuscator.Attribute;
    
    public class AI_Skull_Sword : AI_Skull_Basic
    {
        private Extra_DamageObject extra_damageObject;
        protected override void Start()
        {
            base.Start();
            extra_damageObject = GetComponent<Extra_DamageObject>();
        }

        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target) {
                attack_target = MyAI.getNearestTransform (hero_layer.transform, this.transform, 10f);
            } else {
                // A null result keeps the current target instead of clearing it.
                Transform rdt = MyAI.getRandomTransformDiscovered (hero_layer.transform, this.transform, 8f);
                if (null != rdt) {
                    attack_target = rdt;
                }
            }
        }
        protected override void discoverTarget()
        {
            base.discoverTarget();
            reset_target_time = 4f;
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None) {
                if (Random.Range(0, 10) == 0) {
                    beginRest (Random.Range(0.2f, 1.5f));
                } else if (diff_y_abs > 0.7f && diff_x_abs < 2.5f) {
                    beginMoveAwayTargetXAwayYNear (Random.Range (0.5f, 3f));
                } else if (diff_x_abs > 3f && dist_2_target > 5f) {
                    beginRunToTargetYPrefered (6f, 3f, 5);
                } else if (Random.Range(0, 10) < 5) {
                    beginMoveToTargetYPrefered (2f, 10, 1.2f);
                } else {
                    beginMoveToAround (2f, 1f, 3f);
                }
            }
            // The block check is skipped while running toward the target, so a run is not replaced
            // by block movement.
            if (m_moveType != MonsterMoveType.RunToTargetYPrefered) {
                if (monster.moveHandler.isBlock ()) {
                    beginBlockMove (2f);
                }
            }
        }

        protected override void attack()
        {
            base.attack();
            // Standing swings require a level target (y gap under 0.2): 30% attack0, 70% attack1,
            // with no rest afterward. While running, a dash attack fires within 2.5 units and does
            // not require doAttack.
            if (!monsterAnim.isRun()) {
                if ((dist_2_target < monster.AttackDis && diff_y_abs < 0.2f) && doAttack && monsterAnim.isCanAtk()) {
                    doAttack = false;
                    if (Random.Range (0, 10) < 3) {
                        monsterAnim.attack0 ();
                    } else {
                        monsterAnim.attack1 ();
                    }                
                    // A negative product means the target is behind, so the move handler is
                    // flagged to turn.
                    if (diff_x * monster.getDir () < 0) {
                        (monster.moveHandler as MonsterMoveHandler).needTurn = true;
                    }
                }
            } else if (dist_2_target < 2.5f && monsterAnim.isCanAtk ()) {
                doAttack = false;
                monsterAnim.dashAttack ();
                if (diff_x * monster.getDir () < 0) {
                    (monster.moveHandler as MonsterMoveHandler).needTurn = true;
                }
                beginRest (Random.Range (0.2f, 1.5f));
            }
            // For example, facing -1 with the target 0.3 lower gives a dash direction of (-1,
            // -0.3), which is sent to the other clients via RPC.
            if (monster.isDashFont) {
                Vector2 cur_dir =  Vector2.zero;
                
                cur_dir.x = monster.getDir();
                cur_dir.y = attack_target.position.y - transform.position.y;

                monster.dash_dir = cur_dir;
                photonView.RPC("RpcSetDashDirInDashFront",PhotonTargets.Others, monster.dash_dir);
            }
        }
        [DoNotRename]
        public void SoulErosionAtkBronExtraObject()
        {
            // Does nothing unless soul erosion is active.
            if (m_isSoulErosion) {
                extra_damageObject.bornExtraDamageObj(Creature.CreatureType.Enemy);
            }
        }
    }
}
