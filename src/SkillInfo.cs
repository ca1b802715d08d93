/*
 * Plain data for one skill, with a cooldown timer that gates reuse. IsCanUsed needs both enough MP
 * and a finished cooldown. UsedSkill locks the skill and resets the timer, and UpdateCoolingTime
 * adds elapsed time until CoolDowmTime is reached.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    [DoNotRenameAttribute]
    public class SkillInfo
    {
        //技能ID
        public int ID;
        //技能名称
        public string Name;
        //技能伤害值
        public float Damage;
        //技能动画
        public string SkillAnimation;
        //技能攻击范围
        public float Width;
        public float Length;
        //技能特效（可以是弹道）
        public string EffectPrefab;
        //技能冷却时间
        public float CoolDowmTime;
        //所需MP
        public int MPConsumption;
        //技能硬直时间
        public float HardValue;
        //技能攻击距离
        public float CastRange;
        //是否可以攻击空中物体
        public bool CanAttackAir;

        //冷却计数
        private float m_CoolingTime;
        //当前技能是否可以使用
        private bool m_isCanUsed;

        /// <summary>
        /// A new skill starts usable, with no cooldown pending.
        /// </summary>
        public SkillInfo()
        {
            m_isCanUsed = true;
        }

        public float CoolingTime
        {
            get { return m_CoolingTime; } 
        }

        public bool IsCanUsed(int currentMP)
        {
            return currentMP >= MPConsumption && m_isCanUsed;
        }

        public void UsedSkill()
        {
            m_isCanUsed = false;
            m_CoolingTime = 0;
        }

        /// <summary>
        /// Example: with CoolDowmTime 3 and steps of 1, the third call reaches 3, unlocks the skill
        /// and resets the timer to 0. CoolingTime therefore reads 0 both when the skill is ready
        /// and right after use.
        /// </summary>
        public void UpdateCoolingTime(float t)
        {
            if (!m_isCanUsed)
            {
                m_CoolingTime += t;
                if (m_CoolingTime >= CoolDowmTime)
                {
                    m_isCanUsed = true;
                    m_CoolingTime = 0;
                }
            }
        }

        bool RectContainsRect(Vector2 selfPos, Vector2 otherPos, float otherWidth, float otherLength)
        {
            return false;
        }

        bool CycleContainRect(Vector2 selfPos, Vector2 otherPos, float otherWidth, float otherLength)
        {
            return false;
        }

        public bool IsHitPerson(Vector2 selfPos, Vector2 otherPos, float otherWidth, float otherLength)
        {
            return false;
        }
    }
}
