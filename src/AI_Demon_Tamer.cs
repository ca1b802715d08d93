/*
 * Controls a tamer that wanders near a hero and retargets to a random discovered hero within 15.
 * It mixes a melee attack with a slower explosion attack. attack0 takes priority when aligned
 * within 0.2 in Y. Otherwise, once explosion_timer has run out, a looser 1.3 Y check allows
 * attack1, which resets the timer to 3–5 s. EvtBornDemonExplosion spawns an explosion effect at
 * the target's position, on the master client only.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class AI_Demon_Tamer : MonsterAI
    {
        //爆炸冷却时间
        private float explosion_timer;

        protected override void Start()
        {
            base.Start();
            skill_rate = 5;
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            //如果没有目标
            if (null == attack_target)
            {
                //优先攻击距离最短的
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 9.0f); // 9.0 m
            }
            else
            {
                // With a current target, it switches to a random discovered hero within 15. A null
                // result keeps the current target.
                Transform tempTarget = MyAI.getRandomTransformDiscovered(hero_layer.transform, this.transform, 15.0f);

                if (null != tempTarget)
                {
                    attack_target = tempTarget;
                }
            }
        }

        protected override void discoverTarget()
        {
            base.discoverTarget();
            //如果发现目标，重新设置目标的时间

            reset_target_time = 3;
        }


        protected override void move()
        {
            base.move();
            if (MonsterAI.MonsterMoveType.None == m_moveType)
            {
                //如果状态为none，设置为一种移动状态
                int rd_action = Random.Range(0, 10);

                if (rd_action < 2)
                {
                    beginRest(Random.Range(0.5f, 1.5f));
                }
                else if (isTargetMuzzy)
                {
                    beginMoveToTargetYPrefered(2.0f, 10, 2.5f);
                }
                else if (dist_2_target < 3)
                {
                    beginMoveAwayTargetXAwayYNear(2f);
                }
                else if (rd_action < 6)
                {
                    beginMoveToTargetYPrefered(3, 5, 2f);
                }
                else
                {
                    beginMoveAroundForTargetOneSideAnotherWay(4, 5, 0.12f);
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
            explosion_timer -= Time.deltaTime;

            // The range here is AttackDis + 1, so attack0 reaches one unit farther than the
            // explosion branch, which needs dist below AttackDis.
            if (doAttack == true
                && dist_2_target < monster.AttackDis + 1
                && diff_y_abs < 0.2f
                && monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();

                monsterAnim.attack0();

                if (Random.Range(0, 10) < 5)
                {
                    beginRest(Random.Range(0.3f, 1.0f));
                }
            }
            else if (explosion_timer < 0 && doAttack == true
                                         && dist_2_target < monster.AttackDis && diff_y_abs < 1.3f
                                         && monsterAnim.isCanAtk())
            {
                // The explosion branch runs only when attack0 did not qualify this frame. For
                // example, a target 1.0 off in Y fails attack0's 0.2 check but passes this 1.3
                // one.
                doAttack = false;
                turnToTarget();
                monsterAnim.attack1();
                explosion_timer = Random.Range(3f, 5f);
                beginRest(Random.Range(0.3f, 1.0f));
            }

            // The skill needs the target under 2.5 away and within 0.4 in Y. It is checked on its
            // own, apart from the attack branches above.
            if (doSkill && dist_2_target < 2.5f && diff_y_abs < 0.4f
                && monsterAnim.isCanSkill())
            {
                doSkill = false;
                monsterAnim.skill();
                turnToTarget();
            }
        }

        //对目标使用丹鼎爆炸
        [DoNotRename]
        private void EvtBornDemonExplosion()
        {
            if (PhotonNetwork.isMasterClient && attack_target != null)
            {
                // Uses the target's position when the event runs, and is skipped while the target
                // is null.
                Vector3 born_pos = attack_target.transform.position;
                born_pos.y -= 0.01f; // 有的时候会跟地面冲突
                monster.BornExplosion("demon_power_explode", born_pos);
            }
        }
    }
}
