/*
 * Controls a spear soldier with a near thrust pair and a longer attack2 band. During a forward
 * dash it steers the dash vertically toward the target and sends the direction to other clients
 * once per dash; the send is re-armed whenever the monster is not dashing. SetCanFellDown switches
 * knock-down, knock-back and hard-value counting together.
 */
using Photon;
using UnityEngine;

namespace Solvenex
{
    public class AI_ForgottenSoldier_Spear : AI_ForgottenSoldier_Basic
    {
        bool _sync_dash_info_flag = false;

        public AI_ForgottenSoldier_Spear()
        {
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
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15);
            }
        }

        protected override void move()
        {
            base.move();

            // Idle only: 10% rest, otherwise the three-way approach.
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

        protected override void attack()
        {
            base.attack();

            // Near band: within AttackDis, nearly level, and more than half AttackDis away
            // horizontally. attack1 is chosen 60% of the time when the target is also under 0.85 ×
            // AttackDis.
            if (dist_2_target < monster.AttackDis &&
                diff_y_abs < 0.2f &&
                diff_x_abs > monster.AttackDis / 2 &&
                doAttack &&
                monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();

                int r = Random.Range(0, 10);

                if (r < 6 && dist_2_target < monster.AttackDis * 0.85f)
                {
                    monsterAnim.attack1();
                }
                else
                {
                    monsterAnim.attack0();
                }

                // 20% chance to back off afterwards, otherwise rest.
                if (Random.Range(0, 100) < 20)
                {
                    beginMoveAwayForTarget(Random.Range(1f, 3f), Random.Range(2f, 5f), 0.12f);
                }
                else
                {
                    beginRest(Random.Range(0.2f, 1f));
                }
            }

            // Long band: horizontal gap 1.3 to 2.1 × AttackDis, with a looser 0.4 height window.
            // The doAttack check stops it from firing after the near attack in the same call.
            if (
                diff_x_abs > monster.AttackDis * 1.3f &&
                diff_y_abs < 0.4f &&
                diff_x_abs < monster.AttackDis * 2.1f &&
                doAttack &&
                monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack2();

                if (Random.Range(0, 100) < 20)
                {
                    beginMoveAwayForTarget(Random.Range(1f, 3f), Random.Range(2f, 5f), 0.12f);
                }
                else
                {
                    beginRest(Random.Range(0.2f, 1f));
                }
            }

            if (monster.isDashFont)
            {
                // x is the facing sign and y the raw height difference, not normalized: facing 1
                // with the target 0.5 higher gives (1, 0.5).
                Vector2 dir = Vector2.zero;
                dir.x = monster.getDir();
                dir.y = attack_target.position.y - transform.position.y;
                monster.dash_dir = dir;

                if (_sync_dash_info_flag)
                {
                    _sync_dash_info_flag = false;
                    photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
                }
            }
            else
            {
                _sync_dash_info_flag = true;
            }
        }

        public void SetCanFellDown(int val)
        {
            // Any positive value turns on all three flags; zero or negative turns them off.
            monster.m_isCanFellDown = val > 0;
            monster.m_isCanKonckBack = val > 0;
            monster.m_isCalculHardValue = val > 0;
        }
    }
}
