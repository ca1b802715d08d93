/*
 * Runs a firecracker goblin. It rushes heroes with a dash attack and keeps its distance when close
 * but on another row. On the master client, a death that was not caused by StartBomb drops a bomb
 * prop with an 80% chance after half a second. needFirstMove forces an initial approach before the
 * normal random movement starts. During a dash, the dash direction is sent to the other clients
 * once per dash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using OPS.Obfuscator.Attribute;
namespace Solvenex
{
    public class AI_Goblin_NewYearFireCracker : MonsterAI
    {
        /// <summary>
        /// Cleared by StartBomb, so a goblin that starts its bomb does not also drop a bomb prop on
        /// death.
        /// </summary>
        bool isCanDrop = true;
        /// <summary>
        /// Set before the drop coroutine starts, so each goblin runs the drop check at most once.
        /// </summary>
        bool isHadDropped = false;

        public bool needFirstMove = false;
        bool isFirstMove = false;


        protected override void Start()
        {
            base.Start();
            monster.MaxEstimatespeed = 10f;
        }

        protected override void Update()
        {
            base.Update();

            // Only the master client checks for death and drops the prop.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            if (isHadDropped)
            {
                return;
            }

            if (!monster.photonView.isActived)
            {
                return;
            }

            if (!monster.IsAlive && isCanDrop)
            {
                isHadDropped = true;
                StartCoroutine(DropBomb());
            }
        }

        private IEnumerator DropBomb()
        {
            yield return new WaitForSeconds(0.5f);
            if (UnityEngine.Random.Range(0, 100) < 80)
            {
                // The prop is placed at the goblin's local position.
                ddSystem.itemDropSys.props_dropSys.GetActivePropsByType(transform.localPosition, Props.ActiveCategory.Bomb);
            }
        }


        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 8);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 20);
            }
        }

        protected override void move()
        {
            base.move();

            if (MonsterMoveType.Stand == m_moveType)
            {
                if (monster.moveHandler.isBlock())
                {
                    beginBlockMove(2);
                }
                else
                {
                    // Used once when needFirstMove is set. The initial approach is started and the
                    // rest of the move logic waits until the next stand.
                    if (needFirstMove && !isFirstMove)
                    {
                        beginMoveToTargetYPrefered(2, 10, UnityEngine.Random.Range(4.5f, 7f));
                        isFirstMove = true; 
                        return;
                    }
                    // A value of 0 (10%) rests. Otherwise the choice depends on distance: farther
                    // than 5 horizontally it runs in, and closer than 4 but more than 0.25 off-row
                    // it backs away. In every other case it walks toward the target.
                    int move_idx = UnityEngine.Random.Range(0, 10);
                    if (move_idx == 0)
                    {
                        beginRest(UnityEngine.Random.Range(0.5f, 1.5f));
                    }
                    else if (diff_x_abs > 5)
                    {
                        beginRunToTargetYPrefered(3, 3, 5);
                    }
                    else if (diff_x_abs < 4
                        && diff_y_abs > 0.25f)
                    {
                        // Values 1 to 4 back off for 0.5 to 1 s. Values 5 to 9 back off for 2 to 4
                        // s.
                        if (move_idx < 5)
                        {
                            beginMoveAwayForTarget(UnityEngine.Random.Range(0.5f, 1f), UnityEngine.Random.Range(7f, 8f), UnityEngine.Random.Range(0, 0.15f));

                        }
                        else
                        {
                            beginMoveAwayForTarget(UnityEngine.Random.Range(2f, 4f), UnityEngine.Random.Range(7f, 8f), UnityEngine.Random.Range(0, 0.15f));
                        }
                    }
                    else
                    {
                        beginMoveToTargetYPrefered(2, 10, UnityEngine.Random.Range(3.5f, 7.5f));
                    }
                }
            }
            else if (m_moveType == MonsterMoveType.RunToTargetYPrefered
                || m_moveType == MonsterMoveType.RunWithOtherAtkToTargetYPrefered)
            {
                // isNotInState returning false means the goblin is in beKnockedDown. Within 4
                // horizontally, it then switches from running to a walking approach.
                if (!monsterAnim.isNotInState("beKnockedDown") && diff_x_abs < 4)
                {
                    beginMoveToTargetYPrefered(1, 5, UnityEngine.Random.Range(4.5f, 7.5f));
                }
            }
        }

        protected override void attack()
        {
            base.attack();

            // The dash attack fires only while running and within 2.2 of the target. It then rests
            // for 0.2 to 1.5 s.
            if (monsterAnim.isRun() && dist_2_target < 2.2f && monsterAnim.isCanAtk())
            {
                monsterAnim.dashAttack();
                _dash_dir = attack_target.localPosition - transform.localPosition;
                _dash_dir = _dash_dir.normalized;

                beginRest(UnityEngine.Random.Range(0.2f, 1.5f));
            }

            if (monster.isDashFont)
            {
                Vector2 dash_dir = Vector2.zero;
                dash_dir.x = monster.getDir();
                dash_dir.y = attack_target.position.y - transform.position.y;
                monster.dash_dir = dash_dir;
                // The flag is set back to true on any frame without a dash. The RPC is therefore
                // sent on the first dash frame only, while the local dash direction is still
                // updated every frame.
                if (_sync_dash_info_flag)
                {
                    _sync_dash_info_flag = false;
                    monster.photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
                }
            }
            else
            {
                _sync_dash_info_flag = true;
            }
        }

        [DoNotRenameAttribute]
        public void StartBomb()
        {
            isCanDrop = false;
            // Dropping HP to 1 while isCanDrop is false means the death drop check in Update never
            // fires.
            monster.propertiesInspector.CurrentHp = 1;
        }

        private Vector3 _dash_dir;
        private bool _sync_dash_info_flag;
    }
}
