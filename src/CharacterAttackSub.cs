/*
 * Defines the attack publisher and AttackInfo, the record of one hit. CharacterAttack wraps an
 * AttackInfo in an ObEvent of type CharacterAttack and, through one lazily created instance, hands
 * that same object to the observers in list order, so a field one observer changes is seen by the
 * observers notified after it.
 */
using UnityEngine;

namespace Solvenex
{
    public class CharacterAttackSub : Subject
    {
        private static CharacterAttackSub m_instance = null;

        private CharacterAttackSub()
        {

        }

        public static CharacterAttackSub GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new CharacterAttackSub();
            }
            return m_instance;
        }

        public void CharacterAttack(AttackInfo attackInfo)
        {
            ObEvent evt = new ObEvent();
            evt.obj = attackInfo;
            evt.type = ObEventType.CharacterAttack;
            this.notify(evt);
        }
    }

    /// <summary>
    /// Also carried by CharacterBeAttackedSub, CharacterBeAttackedAfterSub and
    /// MonsterBeAttackedSub.
    /// </summary>
    public class AttackInfo
    {
        public int origin_damage;
        public int real_damage;
        public int hard_value;
        public bool isCritial;
        public Transform attacker;
        public Transform injurer;
        public DIR attack_dir;
        public string action_name;
        public string attackerName;
        public bool isCanBeAttacked;
        public bool isFlyingObj;
        public string prop_name;
        public bool isIgnoreProtect;

        /// <summary>
        /// Copies field by field into a new object; the copy's real_damage is taken from this
        /// object's origin_damage, and attacker and injurer still point to the same Transforms.
        /// </summary>
        public AttackInfo Clone()
        {
            AttackInfo back_info = new AttackInfo();
            back_info.real_damage = this.origin_damage;
            back_info.hard_value = this.hard_value;
            back_info.isCritial = this.isCritial;
            back_info.attacker = this.attacker;
            back_info.injurer = this.injurer;
            back_info.attack_dir = this.attack_dir;
            back_info.action_name = this.action_name;
            back_info.attackerName = this.attackerName;
            back_info.isCanBeAttacked = this.isCanBeAttacked;
            back_info.isFlyingObj = this.isFlyingObj;
            back_info.prop_name = this.prop_name;
            back_info.isIgnoreProtect = this.isIgnoreProtect;

            return back_info;

        }
    }
}
