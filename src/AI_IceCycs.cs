/*
 * Runs an ice cyclops built on AI_Cyclops_Basic. It prefers a ranged skill and falls back to a
 * melee attack at shorter range, and both need the target on almost the same row. Start makes the
 * skill available immediately and copies the damage object's extra object into its networked
 * field. SoulErosionAtkBronExtraObject spawns that extra object as an enemy-type creature only
 * while m_isSoulErosion is set.
 */
using System;
using UnityEngine;

using OPS.Obfuscator.Attribute;
namespace Solvenex
{
    public class AI_IceCycs : AI_Cyclops_Basic
    {
        private Extra_DamageObject extra_damageObject;

        protected override void Start()
        {
            base.Start();
            skill_rate = 5;
            // Lets the first skill fire without waiting out skill_rate.
            doSkill = true;

            extra_damageObject = GetComponent<Extra_DamageObject>();

            var damageObj = extra_damageObject.extra_damageObject;
            extra_damageObject.Extra_damageObject_inNet = damageObj;
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 9);
            }
            else
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 15);
            }
        }

        protected override void move()
        {
            base.move();

            if (MonsterMoveType.Stand == m_moveType)
            {
                // A value of 0 (10%) rests. Any other value uses the three-way approach.
                if (UnityEngine.Random.Range(0, 10) == 0)
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1.5f));
                }
                else
                {
                    beginMoveToTargetThreeWay(3, 2.5f);
                }
            }
            
            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2);
            }
        }

        protected override void attack()
        {
            base.attack();
            // The skill needs a horizontal gap above 0.8 × AttackDis but under 5, and the target
            // must already be in front. Example: with AttackDis 2, the gap must lie between 1.6
            // and 5.
            if (doSkill
                && diff_x_abs < 5f
                && diff_y_abs < 0.2f
                && diff_x_abs > monster.AttackDis * 0.8f
                && diff_x * monster.getDir() > 0
                && monsterAnim.isCanAtk())
            {
                doSkill = false;
                turnToTarget();
                monsterAnim.attack1();
                beginRest(UnityEngine.Random.Range(0.3f, 1f));
            }            
            else if (dist_2_target < monster.AttackDis
                && diff_y_abs < 0.2f
                && diff_x_abs > monster.AttackDis / 2
                && doAttack
                && monsterAnim.isCanAtk())
            {
                doAttack = false;
                turnToTarget();
                monsterAnim.attack0();

                // After a melee hit, there is a 20% chance to back away and an 80% chance to rest.
                if (UnityEngine.Random.Range(0, 100) < 20)
                {
                    beginMoveAwayForTarget(UnityEngine.Random.Range(1f, 3), UnityEngine.Random.Range(2f, 5f), 0.12f);
                }
                else
                {
                    beginRest(UnityEngine.Random.Range(0.2f, 1f));
                }
            } 
        }

        public void SoulErosionAtkBronExtraObject()
        {
            if (m_isSoulErosion)
            {
                extra_damageObject.bornExtraDamageObj(Creature.CreatureType.Enemy);
            }
        }
    }
}
