/*
 * Controls a mounted skull that runs at distant heroes and later spawns a dismounted rider. A held
 * target is switched to a random discovered hero within 15, and discoverTarget sets the retarget
 * interval to 5. When riderFellDown is invoked, the first call latches; on the master client only,
 * it spawns the rider prefab just above this monster, hands over the target, and marks it
 * discovered. A coroutine then waits two frame ends before applying a hard-value hit to the new
 * rider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    using OPS.Obfuscator.Attribute;

    public class AI_Skull_Rider : AI_Skull_Basic
    {
        public GameObject skull_riderSelf_prefab;
        /// <summary>
        /// A latch that keeps later riderFellDown calls from spawning again on any client.
        /// </summary>
        private bool isBornRider;
        protected override void Start()
        {
            base.Start();
            monster.MaxEstimatespeed = 10f;
        }

        protected override void resetTarget()
        {
            base.resetTarget();
            if (null == attack_target) {
                attack_target = MyAI.getNearestTransform (hero_layer.transform, this.transform, 9f);
            } else {
                Transform rdt = MyAI.getRandomTransformDiscovered (hero_layer.transform, this.transform, 15f);
                if (null != rdt) {
                    attack_target = rdt;
                }
            }
        }
        protected override void discoverTarget()
        {
            base.discoverTarget();
            reset_target_time = 5f;
        }

        protected override void move()
        {
            base.move();
            if (m_moveType == MonsterMoveType.None) {
                // Here the block check runs only when no movement is active, so an ongoing
                // movement is not interrupted by a block.
                if (monster.moveHandler.isBlock ()) {
                    beginBlockMove (2f);
                } else {
                    int per = Random.Range(0, 10);
                    if (per == 0) {
                        beginRest (Random.Range (0.3f, 1f));
                    } else if (diff_x_abs > 5f) {
                        // The "run" action is started together with the run-and-forward movement
                        // whenever the target is more than 5 away in x.
                        monster.DoAttack ("run", false);
                        beginRunToTargetAndForward (6f, 4f, 2f, 1.2f, 0.4f, 1f);
                    } else if (diff_x_abs < 1.5f  && diff_y_abs >0.3f) {
                        beginMoveAwayForTarget (Random.Range(1f, 3f), Random.Range(4f, 7f), Random.Range(-0.1f, 0.1f));
                    } else {
                        beginMoveToTargetYPrefered (2f, 5, 1.3f);
                    }
                }
            }
        }

        protected override void attack()
        {
            base.attack();
            // Standing attacks are skipped while the run animation plays.
            if(doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 0.3f && !monsterAnim.isRun() && monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack0 ();
                beginRest (Random.Range (0.3f, 1f));
            }
        }
        [DoNotRename]
        private void riderFellDown()
        {
            // The latch is set on every client, but the networked spawn happens only on the master
            // client, so one rider exists for everyone.
            if (isBornRider) {
                return;
            }
            isBornRider = true;
            if (PhotonNetwork.isMasterClient) {
                spawnRider ();
            }
        }

        private void spawnRider()
        {
            GameObject msg = PhotonNetwork.Instantiate (skull_riderSelf_prefab.name, new Vector3(50,50,0), Quaternion.identity, 0);
            Vector3 new_pos = transform.position;
            // The rider is placed 0.1 above this monster.
            new_pos.y += 0.1f;
            msg.transform.position = new_pos;
            msg.GetComponent<MonsterAI> ().setAttackTarget (attack_target);
            msg.GetComponent<MonsterAI> ().IsDiscover = true;

            Monster ri_m = msg.GetComponent<Monster> ();
            ri_m.changeDir (monster.getDir ());
            StartCoroutine (riderFell(ri_m));
        }

        IEnumerator riderFell(Monster rider_m)
        {
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();
            // Applies a hard value of 100 to the rider, with direction arguments opposite to its
            // facing, after the two frame ends.
            rider_m.HardValueHandle (100, -rider_m.getDir (), new Vector3(-rider_m.getDir(), 0, 0), 1.5f, 20, 0.8f);
        }
    }
}
