/*
 * Runs a tree monster that backs off when a hero gets within 2.5 horizontally and approaches from
 * farther out. It has a close melee attack and a ranged summon that needs its cooldown to have run
 * out. The summon is driven by AnimEvt_SummonCirrus, which runs only on the master client and
 * sends the target position to all clients. Each client's RpcCirrusPos spawns the summoned object
 * and restarts the 7-second cooldown.
 */
using System;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Groot : MonsterAI
    {
        private enum GrootState
        {
            Idle,
            Attack,
            Escape,
        }

        public GameObject treeRoot_Obj = null;

        private GrootState m_state;
        private float m_state_timer;
        /// <summary>
        /// Counts down on every attack call and may go below zero. It is set back to 7 only when
        /// RpcCirrusPos runs.
        /// </summary>
        private float summon_cd = 7f;

        protected override void Start()
        {
            base.Start();
            attack_rate = 2;
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 10);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 12);
            }
        }

        protected override void move()
        {
            base.move();
            if (MonsterMoveType.Stand == m_moveType)
            {
                // In the 2.5 to 7 band it rests for 1 s 20% of the time and otherwise approaches.
                // A target 7 or more away is approached with different parameters.
                if (diff_x_abs > 2.5f && diff_x_abs < 7)
                {
                    if (UnityEngine.Random.value < 0.2f)
                    {
                        beginRest(1f);
                    }
                    else
                    {
                        beginMoveToTargetYPrefered(3, 5, 2.5f);
                    }
                }
                else if (diff_x_abs <= 2.5f)
                {
                    beginMoveAwayForTarget(UnityEngine.Random.Range(0.5f, 2f), 3, UnityEngine.Random.Range(0f, 0.1f));
                }
                else
                {
                    beginMoveToTargetYPrefered(4, 7, 2.5f);
                }
            }

            // Integer division: with maxHp 100 the threshold is 33, so Escape is set from 32 HP
            // down. m_state is never set back anywhere in this class.
            if (monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp / 3)
            {
                m_state = GrootState.Escape;
            }
        }

        protected override void attack()
        {
            base.attack();

            if (doAttack && monsterAnim.isNotInState("unactivated"))
            {
                float dist = MyMath.Distance(attack_target.position, transform.position);
                // A distance of exactly 2.5 matches neither the close branch nor the middle
                // branch.
                if (dist_2_target < 2.5f && diff_y_abs < 0.5f)
                {
                    doAttack = false;
                    monsterAnim.attack1();
                    attack_rate = UnityEngine.Random.Range(2f, 3f);
                }
                else if (dist_2_target > 2.5f && dist_2_target < 6f && diff_y_abs < 1f)
                {
                    if (summon_cd <= 0f)
                    {
                        doAttack = false;
                        monsterAnim.attack0();

                        // The damage object is given the target, and the next attack waits 1 to 2
                        // s.
                        GetComponent<Extra_DamageObject>().MsgSetupAttackTarget(attack_target);
                        attack_rate = UnityEngine.Random.Range(1f, 2f);
                    }
                }
                else
                {
                    // When no attack branch fits, the retarget timer runs at three times normal
                    // speed: the base rate plus this extra 2 × deltaTime.
                    reset_target_timer -= Time.deltaTime * 2;
                }
            }

            summon_cd -= Time.deltaTime;
        }

        [DoNotRenameAttribute]
        void AnimEvt_SummonCirrus()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // The target position is read on the master and sent to all clients with this object's
            // view ID. Every client then spawns the summon at the same point.
            var netFunc = new DDSystem.FuncRpcVector3(RpcCirrusPos);
            DDSystem.Instance.CallRpcByViewID(PhotonTargets.All, netFunc, 
                photonView.viewID, attack_target.position);
        }

        private void RpcCirrusPos(Vector3 pos)
        {
            var cirrusObj = UnityEngine.GameObject.Instantiate(treeRoot_Obj);
            cirrusObj.transform.position = pos;
            cirrusObj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            var cirrus = cirrusObj.GetComponent<WoodKnight_Cirrus>();
            if (ddSystem.gameDataMgr.GetGameMode() == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                // Nightmare mode raises damage by half and truncates it. Example: 15 becomes 22.
                cirrus.m_damage = (int)(cirrus.m_damage * 1.5f);
            }
            summon_cd = 7f;
        }
    }
}
