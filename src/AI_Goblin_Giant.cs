/*
 * Runs a giant goblin that mixes melee swings with a timed jump skill. Once it has a target, each
 * retarget can switch to a random discovered hero within 7, and discoverTarget sets the retarget
 * interval to 2. Movement is a weighted random choice made whenever it stands idle. While dashing,
 * each attack frame recomputes the dash direction and sends it to the other clients.
 * makeHeroBeAtked hits every living hero within 5.
 */
using System;
using UnityEngine;

using OPS.Obfuscator.Attribute;
namespace Solvenex
{
    public class AI_Goblin_Giant : MonsterAI
    {
        /// <summary>
        /// Seconds until the jump skill may start. It keeps falling below zero until the animator
        /// lets the skill begin.
        /// </summary>
        float jump_atk_interval = 5;

        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 7);
            }
            else
            {
                // A null result keeps the current target, so the giant never loses a target here.
                Transform new_target = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 7);
                if (new_target != null)
                {
                    attack_target = new_target;
                }
            }
        }

        protected override void discoverTarget()
        {
            base.discoverTarget(); 
            reset_target_time = 2;
        }


        protected override void move()
        {
            base.move();

            if (MonsterMoveType.Stand == m_moveType)
            {
                // A value of 0 (10%) rests. Values 1 to 4 (40%) either back off or approach.
                // Values 5 to 9 (50%) circle the target.
                int move_idx = UnityEngine.Random.Range(0, 10);
                if (move_idx == 0)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.5f));
                }
                else if (move_idx < 5)
                {
                    // When nearly stacked with the target (horizontal gap under 1.5, vertical gap
                    // over 0.3), the giant backs off instead of walking into it.
                    if (diff_x_abs < 1.5f && diff_y_abs > 0.3f)
                    {
                        beginMoveAwayForTarget(UnityEngine.Random.Range(0.5f, 1.5f), UnityEngine.Random.Range(4f, 8f), UnityEngine.Random.Range(0, 0.15f));
                    }
                    else
                    {
                        beginMoveToTargetYPrefered(3, 5, 1.3f);
                    }
                }
                else
                {
                    beginMoveAroundTargetThreeWay(4, 1.2f, 3);
                }
            }
            // Checked on every move call, not only when standing.
            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2);
            }
        }

        protected override void attack()
        {
            base.attack();
            // Melee needs the target within AttackDis and on almost the same row, with a vertical
            // gap under 0.3.
            if (doAttack
                && monsterAnim.isCanAtk()
                && dist_2_target < monster.AttackDis
                && diff_y_abs < 0.3f )
            {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack0();
            }

            jump_atk_interval -= Time.deltaTime;
            if (jump_atk_interval < 0)
            {
                // Besides the normal can-attack state, the jump may also start during either
                // hit-reaction state.
                if (monsterAnim.isCanAtk() 
                    || monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.beAttackedA")
                    || monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.beAttackedB"))
                {
                    // The int overload gives 5, 6 or 7 seconds until the next jump.
                    jump_atk_interval = UnityEngine.Random.Range(5,8);
                    turnToTarget();
                    monsterAnim.skill();
                }
            }

            if (!monsterAnim.isNotInState("skill"))
            {
                var norm_time = monsterAnim.cur_stateInfo.normalizedTime;
                // diff_x times the facing is negative when the target is behind the giant.
                if (norm_time < 0.65f && diff_x * monster.getDir() < 0) // 只允许抬脚之前可以转身
                {
                    monster.moveHandler.needTurn = true;
                }
            }

            // While dashing, the x direction follows the facing and the y direction follows the
            // vertical gap to the target. The RPC is sent on every frame of the dash.
            if (monster.isDashFont)
            {
                Vector2 dash_dir = Vector2.zero;
                dash_dir.x = monster.getDir();
                dash_dir.y = attack_target.position.y - transform.position.y;
                monster.dash_dir = dash_dir;
                photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
            }
        }


        [DoNotRenameAttribute]
        void makeHeroBeAtked()
        {
            foreach (var hero in ddSystem.heros)
            {
                // Every living hero within distance 5 of the giant is knocked with beAttacked(1).
                if (hero.IsAlive && MyMath.Distance(hero.transform.position, transform.position) < 5)
                {
                    hero.GetComponent<HeroAnim>().beAttacked(1);
                }
            }
        }
    }
}
