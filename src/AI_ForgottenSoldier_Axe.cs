/*
 * Drives a melee soldier that approaches the nearest hero and picks a close or a far attack by
 * distance band. Only the owning client runs it: Update calls the base AI and then SyncDashInfo.
 * While a forward dash lasts, SyncDashInfo aims the dash at the target and sends the direction and
 * a zeroed dash speed to the other clients over Photon.
 */
using Photon;
using UnityEngine;

namespace Solvenex
{
    public class AI_ForgottenSoldier_Axe : AI_ForgottenSoldier_Basic
    {
        /// <summary>
        /// Set on every frame without a dash and cleared after the first direction RPC of a dash,
        /// so that RPC goes out once per dash.
        /// </summary>
        bool _sync_dash_info_flag = false;

        public AI_ForgottenSoldier_Axe()
        {
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            // With no target the search reaches 10 units; once engaged, the nearest hero within 15
            // is picked again.
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 10);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15);
            }
        }

        protected override void move()
        {
            base.move();

            if (MyAI.MoveNothing == m_moveType)
            {
                if (Random.Range(0, 10) == 0)
                {
                    beginRest(Random.Range(0.2f, 1.5f));
                }
                else
                {
                    beginMoveToTargetThreeWay(3, 2.5f);
                }
            }

            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2f);
            }
        }

        protected override void Update()
        {
            if (!monster.IsOwner)
            {
                return;
            }

            base.Update();
            SyncDashInfo();
        }

        protected override void attack()
        {
            base.attack();

            if (!doAttack || !monsterAnim.isCanAtk())
            {
                return;
            }

            // Close band: inside AttackDis, nearly level, and more than half AttackDis away
            // horizontally. The far band below starts at 1.3 × AttackDis, so the two can't both
            // fire in one call.
            if (dist_2_target < monster.AttackDis &&
                diff_y_abs < 0.2f &&
                diff_x_abs > monster.AttackDis / 2)
            {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack0();

                // 30% chance to back off after the swing, otherwise a short rest.
                if (Random.Range(0, 100) < 30)
                {
                    beginMoveAwayForTarget(Random.Range(1f, 3f), Random.Range(2f, 5f), 0.12f);
                }
                else
                {
                    beginRest(Random.Range(0.2f, 1f));
                }
            }

            // Far band: between 1.3 and 1.7 × AttackDis (2.6 to 3.4 for AttackDis 2), with the
            // horizontal gap more than 2.2 times the vertical one.
            if (dist_2_target < monster.AttackDis * 1.7f &&
                dist_2_target > monster.AttackDis * 1.3f &&
                diff_x_abs / diff_y_abs > 2.2f)
            {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack1();

                if (Random.Range(0, 100) < 15)
                {
                    beginMoveAwayForTarget(Random.Range(1f, 3f), Random.Range(2f, 5f), 0.12f);
                }
                else
                {
                    beginRest(Random.Range(0.2f, 1f));
                }
            }
        }

        private void SyncDashInfo()
        {
            if (monster.isDashFont)
            {
                if (null != attack_target)
                {
                    float y_dis = MyMath.DistanceYHalf(attack_target.position, transform.position);

                    // Far off in height: aim at the target with the vertical offset doubled and x
                    // taking the facing sign, then normalize. An offset of (3, -1) facing -1 gives
                    // (-3, -2), about (-0.83, -0.55).
                    if (y_dis > 1f)
                    {
                        var dir = (Vector2)(attack_target.position - transform.position);
                        dir.y *= 2f;
                        monster.dash_dir = new Vector2(monster.getDir() * Mathf.Abs(dir.x), dir.y).normalized;
                    }
                    else
                    {
                        // The RPC is sent only when the speed changes, not every frame.
                        if (0f != monster.dashFront_speed)
                        {
                            photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, 0f);
                        }

                        monster.dashFront_speed = 0f;
                    }
                }
                else
                {
                    monster.dash_dir = new Vector2(monster.getDir(), 0f);
                }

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
    }
}
