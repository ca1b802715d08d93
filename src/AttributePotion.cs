/*
 * Applies a stat-changing potion whose effect depends on its PotionType. DrinkPotion first checks
 * whether the type counts as a bad potion. If it does, a roll seeded from the drink seed may
 * resist it; otherwise the base drink runs. Each TakeEffect call runs the base and then
 * TriggerEffect. TriggerEffect heals or damages by a share of max HP (all at once or spread over
 * ticks), shifts attack or defence without pushing them below zero, or raises max HP, and then
 * shows the effect.
 */
using UnityEngine;
using Solvenex;

namespace Solvenex
{
    public class AttributePotion : Potion
    {
        #region DrinkPotion
        /// <summary>
        /// 喝药
        /// </summary>
        protected override void DrinkPotion(int seed)
        {
            if (IsBadPotion())
            {
                // Saving and restoring the global random state means the roll depends only on seed
                // and the rest of the game's random sequence is left untouched. Range(0, 100)
                // yields 0..99, so a resist percent of 30 resists on rolls 0..29, which is 30
                // cases in 100.
                Random.State state = Random.state;
                Random.InitState(seed);
                int rand_1 = Random.Range(0, 100);
                Random.state = state;

                if (rand_1 < owner.badPotionResistPercent)
                {
                    ShowResistDrinkTips();
                }
                else
                {
                    base.DrinkPotion(seed);
                }
            }
            else
            {
                base.DrinkPotion(seed);
            }
        }

        /// <summary>
        /// 是否是坏药
        /// </summary>
        private bool IsBadPotion()
        {
            switch (type)
            {
                case PotionType.Rotten_Potion:
                case PotionType.Poision:
                case PotionType.Weaken_Potion:
                case PotionType.Fragile_Potion:
                case PotionType.Dull_Potion:
                case PotionType.Potion_of_Impoverishment:
                case PotionType.Rum:
                case PotionType.Blind_Potion:
                case PotionType.Fart_Machine:
                case PotionType.Weak_Poison:
                case PotionType.Weak_Weaken_Potion:
                case PotionType.Weak_Fragile_Potion:
                case PotionType.Weak_Rotten_Potion:
                case PotionType.Strong_Poison:
                case PotionType.Strong_Impoverishment_potion:
                case PotionType.Strong_Weaken_Potion:
                case PotionType.Strong_Fragile_Potion:
                case PotionType.Strong_Rotten_Potion:
                    return true;
                // Types not listed above count as good potions and are never rolled against.
                default:
                    return false;
            }
        }
        #endregion

        #region TakeEffect
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        protected override void TakeEffect()
        {
            base.TakeEffect();
            TriggerEffect();
        }

        /// <summary>
        /// 触发
        /// </summary>
        private void TriggerEffect()
        {
            switch (type)
            {
                case PotionType.Weak_Rotten_Potion:
                case PotionType.Strong_Sustained_Healing_Potion:
                case PotionType.Strong_Rotten_Potion:
                case PotionType.Lesser_Healing_Potion:
                case PotionType.Healing_Potion:
                case PotionType.Super_Healing_Potion:
                case PotionType.Lesser_Sustained_Healing_Potion:
                case PotionType.Sustained_Healing_Potion:
                case PotionType.Rotten_Potion:
                    //一次性恢复 或者 持续恢复
                    {
                        int trueApplyVaue = 0;
                        // A duration of zero or less means a one-shot change of powerValue percent
                        // of maxHp, truncated toward zero. For example, 30 with maxHp 200 gives
                        // 60, and a negative powerValue deals damage instead.
                        if (duration <= 0)//一次性
                        {
                            trueApplyVaue = (int)((powerValue / 100f) * owner.propertiesInspector.maxHp);
                        }
                        else//持续性
                        {
                            // Over time, each tick applies powerValue / duration percent of maxHp.
                            // The final tick (timer at or below zero) applies the full amount
                            // minus duration - 1 regular ticks, so the truncation losses land
                            // there. Example: powerValue 10, duration 3, maxHp 200 gives regular
                            // ticks of (int)6.67 = 6 and a final tick of 20 - 6 * 2 = 8, for a
                            // total of 20.
                            float changeValuePerSec = (float)powerValue / (float)duration;
                            if (timer <= 0)//结束
                            {
                                int effectStartValue = (int)((powerValue / 100f) * owner.propertiesInspector.maxHp);
                                int effectEachRunValue = (int)((changeValuePerSec / 100f) * owner.propertiesInspector.maxHp);
                                effectEachRunValue *= (duration - 1);//因为差一秒,所以要少一次持续效果,所以-1
                                trueApplyVaue = effectStartValue - effectEachRunValue;
                            }
                            else//持续效果
                            {
                                trueApplyVaue = (int)((changeValuePerSec / 100f) * owner.propertiesInspector.maxHp);
                            }
                        }

                        if (trueApplyVaue > 0)
                        {
                            owner.propertiesInspector.CurrentHp += trueApplyVaue;
                            owner.DamageValueShow(trueApplyVaue, false, Debuff.DebuffType.None);
                        }
                        else
                        {
                            owner.propertiesInspector.CurrentHp += trueApplyVaue;
                            owner.DamageValueShow(trueApplyVaue, false, Debuff.DebuffType.None);
                        }

                        // The potion never kills: if HP falls to zero or below while the owner is
                        // alive, it is held at 1 and timer is zeroed to end the effect early.
                        if (owner.IsAlive && owner.propertiesInspector.CurrentHp <= 0)
                        {
                            owner.propertiesInspector.CurrentHp = 1;
                            //持续效果提前结束
                            timer = 0;
                        }
                        break;
                    }
                case PotionType.Weak_Strength_Potion:
                case PotionType.Weak_Weaken_Potion:
                case PotionType.Strong_Strength_Potion:
                case PotionType.Strong_Weaken_Potion:
                case PotionType.Strength_Potion:
                case PotionType.Weaken_Potion:
                    {
                        // realValue is powerValue unless adding it would bring attack to zero or
                        // below. In that case it is exactly minus the current attack, so attack
                        // stops at 0; for example, attack 3 with powerValue -5 gives -3. The same
                        // delta goes to both the inspector and the Attribute so the two stay in
                        // step.
                        int realValue = owner.Attribute.Attack + powerValue > 0 ? powerValue : -owner.Attribute.Attack;
                        owner.propertiesInspector.attack += realValue;
                        owner.Attribute.Attack += realValue;
                        break;
                    }
                case PotionType.Fragile_Potion:
                    {
                        int realValue = owner.Attribute.Defence + powerValue > 0 ? powerValue : -owner.Attribute.Defence;
                        owner.propertiesInspector.defence += realValue;
                        owner.Attribute.Defence += realValue;
                        // Besides changing defence, this type nudges move speed by 0.01 against
                        // the sign of powerValue: a positive power slows the owner, while zero or
                        // negative speeds them up.
                        float numValue = powerValue > 0 ? -0.01f : 0.01f;
                        owner.moveSpeed_factor += numValue;
                        break;
                    }
                case PotionType.Weak_Sturdy_Potion:
                case PotionType.Weak_Fragile_Potion:
                case PotionType.Strong_Sturdy_Potion:
                case PotionType.Sturdy_Potion:
                    {
                        int realValue = owner.Attribute.Defence + powerValue > 0 ? powerValue : -owner.Attribute.Defence;
                        owner.propertiesInspector.defence += realValue;
                        owner.Attribute.Defence += realValue;
                        break;
                    }
                case PotionType.Strong_Fragile_Potion:
                    {
                        int realValue = owner.Attribute.Defence + powerValue > 0 ? powerValue : -owner.Attribute.Defence;
                        owner.propertiesInspector.defence += realValue;
                        owner.Attribute.Defence += realValue;
                        // Same as Fragile_Potion but with a 0.02 speed step.
                        float numValue = powerValue > 0 ? -0.02f : 0.02f;
                        owner.moveSpeed_factor += numValue;
                        break;
                    }
                case PotionType.Weak_Potion_of_Life:
                case PotionType.Strong_Potion_of_Life:
                case PotionType.Potion_of_Life:
                    {
                        // Max HP, current HP and Attribute.HP all rise by powerValue, so the gain
                        // can be used at once.
                        owner.propertiesInspector.maxHp += powerValue;
                        owner.propertiesInspector.CurrentHp += powerValue;
                        owner.Attribute.HP += powerValue;
                        break;
                    }
            }

            // Runs for every type, including those with no case above.
            ShowEffect();
        }
        #endregion
    }
}
