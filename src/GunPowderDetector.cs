/*
 * Lets a gunpowder skill object be set off by hits on its body trigger. An entering damage
 * collider is checked for vertical overlap and then passed to the parent Skill_GunPowder's BeHit
 * only if the hit is fire-related. That means a gunpowder attack by a gun-wielding caster, one of
 * two fire hit effects, or a Burned debuff.
 */
using UnityEngine;

namespace Solvenex
{
    public class GunPowderDetector : MonoBehaviour {

        private BoxCollider2D _bodyCollider;
        private Skill_GunPowder _powderNetObj;

        void Awake()
        {
            _bodyCollider = GetComponent<BoxCollider2D>();
            _powderNetObj = transform.parent.GetComponent<Skill_GunPowder>();
        }

        /// <summary>
        /// Uses the same band test as the breakable detector, but centred on the shadow child's
        /// collider when one exists rather than the parent's transform y.
        /// </summary>
        private bool IsAttacked(Transform other, float attackWidth)
        {
            if (_powderNetObj == null || other == null) return false;

            float thisPosY = _powderNetObj.transform.position.y;

            Transform shadow = _powderNetObj.transform.Find("shadow");
            if (shadow != null)
            {
                BoxCollider2D shadowColider = shadow.GetComponent<BoxCollider2D>();
                if (shadowColider != null)
                {
                    thisPosY = shadowColider.bounds.center.y;
                }
            }

            float thisHalfHeight = _powderNetObj.BodySize.z / 2;

            float otherPosY = other.position.y;

            if ((thisPosY + thisHalfHeight < otherPosY - attackWidth / 2) || (thisPosY - thisHalfHeight > otherPosY + attackWidth / 2))
            {
                return false;
            }

            return true;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
           if (other.gameObject.CompareTag("mDamage_collider") ||
              other.gameObject.CompareTag("eDamage_collider") ||
              other.gameObject.CompareTag("damage_collider"))
            {
                BeAttacked(other);
            }
        }

        private void BeAttacked(Collider2D other)
        {
            // The attacker is the damage collider's grandparent. Its HeroBase, if it has one, is
            // checked for a gun weapon and a gunpowder attack animation.
            Transform attacker = other.transform.parent.parent;

            HeroBase _caster = attacker.GetComponent<HeroBase>();

            DamageInfo damageInfo = other.gameObject.GetComponent<DamageInfo>();

            // Damage colliders without a DamageInfo are ignored.
            if(damageInfo == null)
            {
                return;
            }

            bool isAttacked = IsAttacked(attacker, damageInfo.damage_width);

            if (! isAttacked)
            {
                return;
            }

            if(_caster != null && _caster.CheckWeaponCategory(Equipment.EquipCategory.GUN) && _caster.anim.isGunPowderAtk())
            { 
                _powderNetObj.BeHit(damageInfo.damage);
            }
            else if (damageInfo.attack_effect == "beHitFireR" || damageInfo.attack_effect == "particleEffect_Hit_fireR")
            {
                // Fire hits are recognised by the effect names beHitFireR and
                // particleEffect_Hit_fireR.
                _powderNetObj.BeHit(damageInfo.damage);
            }
            else
            {
                // 火焰 Debuff
                if (damageInfo.debuff_obj != null && damageInfo.debuff_obj.debuffType == Debuff.DebuffType.Burned)
                {
                    // Any other hit counts only when it carries a Burned debuff; all remaining
                    // hits do nothing.
                    _powderNetObj.BeHit(damageInfo.damage);
                }
            }

        }


    }
}
