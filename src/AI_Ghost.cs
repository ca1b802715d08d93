/*
 * Drives a ghost monster through the MonsterAI hooks, each override calling the base version first
 * and then adding ghost-specific choices. Target reset picks the nearest hero within 10 units, or
 * may switch to a random discovered hero, and once a target has been discovered it falls back to a
 * nearest search with no range argument. Movement picks a random pattern whenever the monster is
 * resting. Attack fires a normal attack up close and a skill at short or long range, and
 * EvtTelesport, on the master client only, moves the ghost beside its target at a point outside
 * stage walls and move colliders.
 */
using UnityEngine;
using Solvenex;
using OPS.Obfuscator.Attribute;

namespace Solvenex {
public class AI_Ghost : MonsterAI
{
    override protected void Start()
    {
        base.Start();
        attack_rate = 3f;
        skill_rate = 4.5f;
    }

    /// <summary>
    /// Set by discoverTarget and never cleared here; after that, resetTarget retries with no range
    /// limit when the ranged search finds nothing.
    /// </summary>
    private bool isBeginFlag = false; 

    override protected void resetTarget()
    {
        base.resetTarget();
        if (null == attack_target) {
            attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 10f);
        }
        else {
            Transform new_target = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 10);
            if (new_target != null) {
                attack_target = new_target;
            }
        }

        if (isBeginFlag && null == attack_target) {
            attack_target = MyAI.getNearestTransform(hero_layer.transform, transform);
        }
    }

    override protected void discoverTarget()
    {
        base.discoverTarget();
        reset_target_time = 3f;
        isBeginFlag = true;
    }

    override protected void move()
    {
        base.move();
        if (m_moveType == MonsterMoveType.Rest) {
            // ran is 0 to 9: 0 rests (10%), 1 circles to the other side (10%), 2 to 3 circle one
            // side (20%), 4 to 6 move around (30%), and 7 to 9 approach the target (30%).
            int ran = Random.Range(0, 10);
            if (ran == 0)
            {
                beginRest(Random.Range(0.5f, 1.5f));
            }
            else if (ran == 1)
            {
                beginMoveAroundForTargetAnotherSide(5f, Random.Range(3, 6), 0.12f);
            }
            else if (ran < 4)
            {
                beginMoveAroundForTargetOneSideAnotherWay(4f, Random.Range(3, 6), 0.12f);
            }
            else if (ran < 7)
            {
                beginMoveToAround(2f, Random.Range(3f, 5f), 2f);
            }
            else
            {
                beginMoveToTargetYPrefered(3f, 5, Random.Range(2f, 3f));
            }
        }
    }

    override protected void attack()
    {
        base.attack();
        // A normal attack needs the target within AttackDis and less than 1 unit apart vertically,
        // and the target is handed to the Extra_DamageObject's object and its children through
        // BroadcastMessage.
        if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 1 && monsterAnim.isCanAtk()) {
            doAttack = false;
            monsterAnim.attack0();
            turnToTarget();
            GetComponent<Extra_DamageObject>().BroadcastMessage("MsgSetupAttackTarget", attack_target);
        }
        if (doSkill && !monsterAnim.isAttacking()) {
            // Mid range is skipped: between 3.5 and 10 units doSkill stays set and the check
            // repeats on a later frame.
            if (dist_2_target < 3.5f || dist_2_target > 10)
            {
                doSkill = false;
                monsterAnim.skill();
                // Every client runs RpcDoSkill, which sets the monster's
                // ResetSyncPosUsingLerpTimer to 3.
                photonView.RPC("RpcDoSkill", PhotonTargets.All);
            }
        }
    }

    [PunRPC]
    void RpcDoSkill()
    {
        monster.ResetSyncPosUsingLerpTimer = 3;
    }

    [DoNotRename]
    void EvtTelesport()
    {
        // Runs on every client before the master check, so the timer drops to 0.5 everywhere.
        monster.ResetSyncPosUsingLerpTimer = 0.5f;
        if (attack_target == null)
            return;
        if (!PhotonNetwork.isMasterClient)
            return;
        Vector3 result = attack_target.position;
        // Only stage colliders tagged move_collider or wall are kept, and candidate points inside
        // any of them are rejected.
        BoxCollider2D[] colliders = ddSystem.stageCtrl.cur_stage.GetComponentsInChildren<BoxCollider2D>();
        System.Collections.Generic.List<BoxCollider2D> colliders_inside = new System.Collections.Generic.List<BoxCollider2D>();
        for (int i = 0; i < colliders.Length; i++) {
            if (colliders[i] != null)
            {
                if (colliders[i].tag.Equals("move_collider") || colliders[i].tag.Equals("wall"))
                {
                    colliders_inside.Add(colliders[i]);
                }
            }
        }
        // Up to 10 tries, each 2 to 4.5 units left or right of the target and up to 1 unit up or
        // down; for example a target at (0, 0) might give (-3.2, 0.4). If all 10 land inside a
        // collider, result stays at the target's own position.
        for (int i = 0; i < 10; i++) {
            Vector2 next_pos = Vector2.zero;
            next_pos = attack_target.position;
            if (Random.Range(0, 2) == 0) {
                next_pos.x += Random.Range(-4.5f, -2f);
            }
            else {
                next_pos.x += Random.Range(2f, 4.5f);
            }
            next_pos.y += Random.Range(-1f, 1f);
            bool is_need_break = true;
            for (int j = 0; j < colliders_inside.Count; j++) {
                if (colliders_inside[j].OverlapPoint(next_pos)) {
                    is_need_break = false;
                    break;
                }
            }
            if (is_need_break) {
                result = next_pos;
                break;
            }
        }
        transform.position = result;
        turnToTarget();
    }
}

}
