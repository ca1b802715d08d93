/*
 * Poisons the drinker unless a seeded roll lets them resist, and for Strong_Poison also imbues the
 * owner's weapon with poison on each tick. Because the roll comes only from the seed, every client
 * given the same seed reaches the same resist outcome.
 */
using UnityEngine;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class Poison : Potion
    {
        public int damage = 3;

        protected override void DrinkPotion(int seed)
        {
            //概率0-100
            Random.State old_state = Random.state;
            // Seeding Unity's global generator and restoring the saved state afterward keeps this
            // roll from disturbing other random draws.
            Random.InitState(seed);

            int resist_value = Random.Range(0, 100);

            Random.state = old_state;

            // Random.Range gives 0 to 99; with badPotionResistPercent 30, rolls 0 to 29 resist,
            // and ShowResistDrinkTips then ends the potion.
            if (resist_value < owner.badPotionResistPercent)
            {
                ShowResistDrinkTips();
            }
            else
            {
                base.DrinkPotion(seed);
                // Damage is a percent of max HP in integer math: damage 3 with maxHp 250 gives 750
                // / 100 = 7.
                owner.GetDebuff(Debuff.DebuffType.Poisoned, Mathf.RoundToInt(damage * owner.propertiesInspector.maxHp / 100), duration, 1.0f);
                owner.GetComponent<HeroAnim>().beAttacked(0);
            }
        }

        /// <summary>
        /// Does not call base.TakeEffect, so no tick effect shows; the imbue is added only with a
        /// weapon equipped, no element imbue, and poison not yet in imbueTypes, so repeat ticks
        /// change nothing.
        /// </summary>
        [DoNotRenameAttribute]
        protected override void TakeEffect()
        {
            if (type == PotionType.Strong_Poison)
            {
                ///使用武器涂毒
                Transform damage_obj = owner.transform.Find("noumenon/damageObject");
                if (damage_obj != null)
                {
                    DamageInfo damage = damage_obj.GetComponent<DamageInfo>();
                    if (damage != null)
                    {
                        if (owner.weaponImbue_lHand != null || owner.weaponImbue_rHand != null)    //判断角色是否装备武器
                        {
                            if (!owner.IsImbueElement)
                            {
                                if (owner.imbueTypes == null)
                                {
                                    owner.imbueTypes = new List<WeaponImbue.WeaponImbueType>();
                                }
                                if (!owner.imbueTypes.Contains(WeaponImbue.WeaponImbueType.poison))
                                {
                                    owner.imbueWeapon(WeaponImbue.WeaponImbueType.poison);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
