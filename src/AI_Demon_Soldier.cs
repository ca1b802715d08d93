/*
 * Controls a melee soldier that runs at distant targets and turns a run into a dash attack once
 * within 3. Out of the run state, it uses a normal attack in melee range and a skill between 2 and
 * 3.5 away, both needing Y within 0.2. While m_isSoulErosion is set, SoulErosionAtkBronExtraObject
 * spawns an extra projectile. Any active forward dash is re-aimed each frame and sent to the other
 * clients.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class AI_Demon_Soldier : MonsterAI
    {
        private Extra_DamageObject extra_damageObject;

        protected override void Start()
        {
            base.Start();
            isNeedAtkAfterHardValue = true;
            extra_damageObject = GetComponent<Extra_DamageObject>();

            monster.MaxEstimatespeed = 10f;
            //一半概率使用冲刺攻击即如果跑步的状态下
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
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform);
            }
        }

        protected override void move()
        {
            base.move();

            if (m_moveType == MonsterAI.MonsterMoveType.None)
            {
                //如果状态为none，设置为一种移动状态
                int rd_action = Random.Range(0, 10);
                // Rolls 0–1 rest, and rolls 2–7 run when the target is over 5.5 away. Otherwise a
                // muzzy target is approached along Y. Everything else, including far targets on
                // rolls 8–9, uses the three-way approach.
                if (rd_action < 2)
                {
                    beginRest(Random.Range(0.5f, 1.0f));
                }
                else if (rd_action < 8 && dist_2_target > 5.5f)
                {
                    beginRunToTargetYPrefered(3.5f, 2.5f, 4);
                }
                else if (isTargetMuzzy)
                {
                    beginMoveToTargetYPrefered(2.0f, 5, 1.8f);
                }
                else
                {
                    beginMoveToTargetThreeWay(3f, 2.5f);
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
            // In the run animation, reaching 3 triggers dashAttack without consuming doAttack,
            // then a random 0.2–1.5 rest. The normal attack and the skill are checked only when it
            // is not running.
            if (monsterAnim.isNotInState("run") == false)
            {
                if (dist_2_target < 3 && monsterAnim.isCanAtk())
                {
                    monsterAnim.dashAttack();
                    beginRest(Random.Range(0.2f, 1.5f));
                }
            }
            else
            {
                if (doAttack == true
                    && diff_y_abs < 0.2f && dist_2_target < monster.AttackDis &&
                    monsterAnim.isCanAtk())
                {
                    doAttack = false;

                    turnToTarget();
                    monsterAnim.attack0();
                }

                if (doSkill == true &&
                    diff_y_abs < 0.2f && dist_2_target > 2f && dist_2_target < 3.5f
                    && monsterAnim.isCanSkill())
                {
                    doSkill = false;

                    turnToTarget();
                    monsterAnim.skill();
                }
            }

            //冲刺前进的话应该不断更新冲刺距离
            if (monster.isDashFont == true)
            {
                // Re-aims on every frame of the dash: X is the facing and Y the vertical gap to
                // the target. No distance check here ever stops the dash.
                Vector2 dir = Vector2.zero;
                dir.x = monster.getDir();
                dir.y = (attack_target.position.y - this.transform.position.y);
                monster.dash_dir = dir;
                photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
            }
        }
        

        [DoNotRename]
        public void SoulErosionAtkBronExtraObject()
        {
            if (m_isSoulErosion)
            {
                extra_damageObject.bornExtraDamageObj(Creature.CreatureType.Enemy);
            }
        }
    }
}
