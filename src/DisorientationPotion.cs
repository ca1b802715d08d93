/*
 * Confuses the owner for the potion's duration and raises their critical chance by crit_prob,
 * unless a seeded roll below their bad potion resistance lets them resist. StopEffect clears the
 * disorientation flag and takes crit_prob back off. ReTakeEffect adds crit_prob again each time it
 * is called while the potion is in use.
 */
using UnityEngine;
using Solvenex;

namespace Solvenex
{
    public class DisorientationPotion : Potion
    {
        public int crit_prob;

        #region Drink
        /// <summary>
        /// 喝药
        /// </summary>
        protected override void DrinkPotion(int seed)
        {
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
                // The Confused debuff lasts for the potion's own duration.
                owner.GetDebuff(Debuff.DebuffType.Confused, 0, duration, 1f, null);
                owner.hero_disorientation = true;

                owner.propertiesInspector.critical += crit_prob;
            }
        }

        public override void ReTakeEffect()
        {
            if (IsUsing)
            {
                owner.propertiesInspector.critical += crit_prob;
            }
        }

        #endregion

        #region TakeEffect
        protected override void StopEffect()
        {
            if (!IsUsing) return;
            base.StopEffect();
            owner.hero_disorientation = false;
        
            owner.propertiesInspector.critical -= crit_prob;
        }
        #endregion
    }
}
