/*
 * Holds the parameters of one attack hit, which hit handlers such as
 * BreakableEntityCollideDetector and GunPowderDetector read. Serialized fields are set on the
 * object in the editor. NonSerialized fields are filled at runtime, either in Awake or by copying
 * from another DamageInfo through the two setup methods.
 */
using UnityEngine;
using System;

namespace Solvenex
{
    /// <summary>
    /// ダメージ
    /// </summary>

    public class DamageInfo : MonoBehaviour
    {
        public int hard_value;
		
		[NonSerialized]
		public int damage = 1;
		
		[NonSerialized]
		public int critical;

        /// <summary>
        /// 当たり幅（数字が小さいとシングルの味方が前に移動すると攻撃できないアクションは殴れない
        /// </summary>
        public float damage_width;

        /// <summary>
        /// 吹っ飛ばす距離
        /// </summary>
		public float fell_dowm_dis = 0.8f;
		/// <summary>
		/// 吹っ飛ばす高さ
		/// </summary>
		public float fell_down_height = 0.8f;

		[NonSerialized]
		public string action_name;
		
		[NonSerialized]
		public string creature_name;

		public float back_dis = 0.2f;
		
		[NonSerialized]
		public Debuff.DebuffInfo debuff_obj;
		
		public string attack_effect = "beSlashed";
	
		public string attack_effect_addtion =  string.Empty;
		
		[NonSerialized]
		public bool isEffectMoreThanOnce = false;

		[NonSerialized]
		public Creature.TeamType attacker_team_type;
		
		[NonSerialized]
		public Transform creature;
		
		[NonSerialized]
		public string prop_name;

		[NonSerialized]
		public ActionInfo.AttackDir atk_dir = ActionInfo.AttackDir.Both;

		[NonSerialized]
		public bool isForceAttack = false;

		[NonSerialized]
		public bool isIgnoreProtect = false;

        void Awake()
        {
            // creature_name starts as a string of real time plus a random integer, so instances
            // get differing identifiers until a setup method overwrites it.
            creature_name = Time.realtimeSinceStartup + string.Empty + UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
            // An action name that is null or empty falls back to the object's name with
            // _action_name appended.
            if (action_name == string.Empty || action_name == null)
            {
                action_name = this.transform.name + "_action_name";
            }
        }

		/// <summary>
		/// Copies damage, hard value, critical, width, knockback, names, effect, debuff, team and
		/// creature. The fall-down distance and height, atk_dir, the force and protect flags,
		/// attack_effect_addtion and isEffectMoreThanOnce keep their own values.
		/// </summary>
		public void setupFromDamageInfo(DamageInfo info)
		{
			damage = info.damage;
			hard_value = info.hard_value;
			critical = info.critical;
			damage_width = info.damage_width;
			back_dis = info.back_dis;
			action_name = info.action_name;
			creature_name = info.creature_name;
			attack_effect = info.attack_effect;
			debuff_obj = info.debuff_obj;
			attacker_team_type = info.attacker_team_type;
			creature = info.creature;
			prop_name = info.prop_name;

		}

		/// <summary>
		/// Copies only damage, critical, names, team, creature and isEffectMoreThanOnce. This
		/// object keeps its own hard_value, width, knockback, attack_effect and debuff.
		/// </summary>
		public void setupExtraDamageObjectInfo(DamageInfo info)
		{
			damage = info.damage;
			critical = info.critical;
			action_name = info.action_name;
			creature_name = info.creature_name;
			isEffectMoreThanOnce = info.isEffectMoreThanOnce;
			attacker_team_type = info.attacker_team_type;
			creature = info.creature;
			prop_name = info.prop_name;

		}
    }
}
