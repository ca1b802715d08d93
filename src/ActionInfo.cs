/*
 * Holds one skill's animation, damage and hit-box settings plus a charge meter that decides when
 * the skill can be used again. The ceiling MaxChargeValue is recomputed on every read from
 * charge_value and ChargeFactor, so a daily-task check can lower it at any time. Awake copies
 * CD_Base into charge_value and fills the meter, and UsedSkill empties it. Refilling depends on
 * chargeType: time and battle charge go through UpdateCoolingTime, damage taken through
 * DamageChargeCalculate and damage dealt through AttackValueCalculate, and each sets the usable
 * flag once the ceiling is reached. IsHitPerson tests a target against the skill's box.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Solvenex
{
    [DoNotRenameAttribute]
    public class ActionInfo : MonoBehaviour
    {
        #region charge type

        public enum ChargeType
        {
            Time = 0,	// 随时间自动充能 
            Battle,     // 战斗中自动充能
            Damage,	    // 玩家受到伤害自动充能
            AttacFactor,//造成伤害时充能
        }

        #endregion

        // 打击方向
        public enum AttackDir
        {
            Front = 0,	//正方向
            Back = 1,	//反方向
            Both = 2,	//正反向
            None = 3,	//不伤害,
            Explode = 4, //爆炸
        }

        //动画数据
        public AnimationClip anim_clip;
        public string anim_clip_name;
        public string anim_clip_path;   //用于反射取动画模型中的动画

        [SerializeField()]
        private ObscuredFloat damage_secret;
        public float Damage
        {
            get { return damage_secret; }
            set { damage_secret = value; }
        }
        

        /// <summary>
        /// Base charge amount; Awake and Clone copy it into charge_value, so it sets the ceiling
        /// before ChargeFactor is applied.
        /// </summary>
        [SerializeField()]
        private ObscuredFloat cd_base_secret;
        public float CD_Base
        {
            get { return cd_base_secret; }
            set { cd_base_secret = value; }
        }

        [Range(0.01f, 1f)]
        [SerializeField()]
        private ObscuredFloat damage_factor_secret;
        public float Damage_Factor
        {
            get { return damage_factor_secret; }
            set { damage_factor_secret = value; }
        }

        //技能的碰撞区域
        public Vector2 damage_size;

        //主动技能移动单位
        public int hard_value = 1;
        public float back_dis = 0.2f;
        public float fell_dwon_dis = 2f;
        public float fell_down_height = 0.8f;

        //技能特效(单体发射物)
        public GameObject fly_prefab;
        public GameObject fly_prefab_inNet;

        //打击方向
        public AttackDir attackDir = AttackDir.Front;

        //是否是多段伤害
        public bool isEffectMoreThanOnce = false;

        // 是否不计算伤害
        public bool isNotCalculHardValue = false;

        [HideInInspector]
        public string attack_effect;
        public DictionaryOfGameLanguageAndString skillName;

        public string GetSkillName
        {
            get { return skillName[GameSettingMgr.singleton.language]; }
        }

        //充能种类
        public Sprite icon;
        public ChargeType chargeType;

        /// <summary>
        /// Not serialized, so this 5 only lasts until Awake replaces it with CD_Base.
        /// </summary>
        private ObscuredFloat charge_value_secret = 5f;
        public float charge_value
        {
            get { return charge_value_secret; }
            set { charge_value_secret = value; }
        }

        //充能因子（看作充能上限倍数）
        private ObscuredFloat charge_factor = 1f;
        /// <summary>
        /// Multiplies the ceiling; Clone does not copy it, so each instance keeps its own factor.
        /// </summary>
        public float ChargeFactor
        {
            get { return charge_factor; }
            set { charge_factor = value; }
        }

        //当前充能值
        private ObscuredFloat cur_charge_value = 5f;

        private ObscuredBool m_isCanUsed;

        /// <summary>
        /// 充能上限
        /// </summary>
        public float MaxChargeValue
        {
            get
            {
                // Example: charge_value 5 and factor 1 give a ceiling of 5. With the MPSurplus
                // daily task active this becomes 1.25, and a charge_value of 2 would give 0.5,
                // which is raised to the floor of 1.
                float m_value = charge_value * (float)charge_factor;
                if (null != DailyTaskMgr.Instance && DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.MPSurplus))
                {
                    m_value *= 0.25f;
                    if (m_value <= 1)
                    {
                        m_value = 1;
                    }
                }
                return m_value;
            }
        }

        public bool IsCanUsed
        {
            get { return m_isCanUsed; }
        }

        public float CurChargeValue
        {
            get { return cur_charge_value; }
            // Clamps into the range 0 to MaxChargeValue and derives readiness from the result.
            // With a ceiling of 5, setting 7 stores 5 and marks the skill usable, setting -1
            // stores 0, and setting 3 stores 3 with the skill locked.
            set
            {
                // 超过
                if (value >= MaxChargeValue)
                {
                    cur_charge_value = MaxChargeValue;
                    m_isCanUsed = true;
                }
                // 小于0
                else if (value < 0)
                {
                    m_isCanUsed = false;
                    cur_charge_value = 0;
                }
                else
                {
                    m_isCanUsed = false;
                    cur_charge_value = value;
                }
            }
        }


        void Awake()
        {
            m_isCanUsed = true;
            charge_value = CD_Base;
            cur_charge_value = MaxChargeValue;
        }

        public void UsedSkill()
        {
            m_isCanUsed = false;
            cur_charge_value = 0;
        }

        public void cdCutDown(float seconds)
        {
            // Only time-charged skills are shortened, and the usable flag is not set here. A meter
            // filled this way becomes usable on the next UpdateCoolingTime, which passes it
            // through the CurChargeValue setter.
            if (chargeType != ChargeType.Time)
                return;
            cur_charge_value += seconds;
            if(cur_charge_value > MaxChargeValue)
            {
                cur_charge_value = MaxChargeValue;
            }
        }

        /// <summary>
        /// Acts only while the skill is locked. Time-charged skills always gain t, battle-charged
        /// ones only when isCanUpdate is true, and other types gain nothing. Example: ceiling 5,
        /// charge 4.5, t 0.6 gives 5.1, which the setter clamps to 5 and marks usable.
        /// </summary>
        public void UpdateCoolingTime(float t,bool isCanUpdate=false)
        {
            if (!m_isCanUsed)
            {
                float value = cur_charge_value;
                if (chargeType == ChargeType.Time || (chargeType == ChargeType.Battle && isCanUpdate))
                {
                    value += t;
                }
                CurChargeValue = value;
                if (value >= MaxChargeValue)
                {
                    value = MaxChargeValue;
                    m_isCanUsed = true;
                }
            }
        }

        /// <summary>
        /// 受到伤害时充能计算
        /// </summary>
        public void DamageChargeCalculate(float value)
        {
            // Adds the amount only for damage-charged skills and only while locked, capping at the
            // ceiling and unlocking when it is reached; AttackValueCalculate below follows the
            // same steps for skills charged by damage dealt.
            if (chargeType != ChargeType.Damage)
                return;

            if (!m_isCanUsed)
            {
                cur_charge_value += value;
                if (cur_charge_value >= MaxChargeValue)
                {
                    cur_charge_value = MaxChargeValue;
                    m_isCanUsed = true;
                }
            }

        }
        
        /// <summary>
        /// 造成伤害时充能计算
        /// </summary>
        public void AttackValueCalculate(float value)
        {
            if (chargeType != ChargeType.AttacFactor)
                return;

            if (!m_isCanUsed)
            {
                cur_charge_value += value;
                if (cur_charge_value >= MaxChargeValue)
                {
                    cur_charge_value = MaxChargeValue;
                    m_isCanUsed = true;
                }
            }

        }

        /// <summary>
        /// Copies configuration but leaves ChargeFactor and the usable flag as they are.
        /// charge_value is reset from the copied CD_Base, so the other instance's charge_value does
        /// not survive. With isChangeCurCharge true the meter is refilled to this instance's
        /// ceiling; otherwise the current charge stays.
        /// </summary>
        public void Clone(ActionInfo other, bool isChangeCurCharge = true)
        {
            anim_clip = other.anim_clip;
            anim_clip_name = other.anim_clip_name;
            anim_clip_path = other.anim_clip_path;
            hard_value = other.hard_value;
            back_dis = other.back_dis;
            fell_dwon_dis = other.fell_dwon_dis;
            fell_down_height = other.fell_down_height;

            charge_value = other.charge_value;

            chargeType = other.chargeType;
            fly_prefab = other.fly_prefab;
            fly_prefab_inNet = other.fly_prefab_inNet;
            damage_size = other.damage_size;
            attackDir = other.attackDir;
            isEffectMoreThanOnce = other.isEffectMoreThanOnce;
            isNotCalculHardValue = other.isNotCalculHardValue;
            attack_effect = other.attack_effect;
            icon = other.icon;
            skillName = other.skillName;

            Damage = other.Damage;
            CD_Base = other.CD_Base;
            Damage_Factor = other.Damage_Factor;
            charge_value = CD_Base;
            if (isChangeCurCharge)
                cur_charge_value = MaxChargeValue;
        }

        /// <summary>
        /// 判断技能对目标产生伤害没有
        /// </summary>
        public bool IsHitPerson(Vector3 selfPos, Vector3 otherPos, Vector3 otherSize, int dir)
        {
            // Places the attack box centre at the attacker's height. For Front, x moves half the
            // box width plus 0.8 along dir; for Back it moves against dir; for Both it stays on
            // the attacker. Example: selfPos.x 0, dir 1 and damage_size.x 2 give a centre at 1.8.
            // A target at x 3 that is 1 wide is 1.2 away, under (1 + 2) / 2 = 1.5, so x overlaps.
            // z is never compared.
            Vector3 attackPos = new Vector3(0, selfPos.y, 0);
            switch (attackDir)
            {
                case AttackDir.Front:
                    attackPos.x = selfPos.x + dir * (damage_size.x / 2 + 0.8f);
                    break;
                case AttackDir.Back:
                    attackPos.x = selfPos.x - dir * (damage_size.x / 2 + 0.8f);
                    break;
                case AttackDir.Both:
                    attackPos.x = selfPos.x;
                    break;
                case AttackDir.None:
                    return true;
            }

            Vector2 dis = new Vector2(System.Math.Abs(attackPos.x - otherPos.x), System.Math.Abs(attackPos.y - otherPos.y));
            // Axis-aligned overlap test. The target's height (otherSize.y) is compared with the
            // skill's height (damage_size.y).
            if (dis.x < (otherSize.x + damage_size.x) / 2 && dis.y < (otherSize.y + damage_size.y) / 2)
                return true;
            else
                return false;
        }
    }
}
