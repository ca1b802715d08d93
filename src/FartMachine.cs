/*
 * Resisted when a seeded roll falls below the owner's bad potion resistance. Otherwise it fixes
 * the tick interval at 4 seconds and starts the base drink. Each tick plays the owner's hit
 * animation. ShowEffect spawns the named effect at the owner's position 0.2 seconds later, facing
 * the owner's direction, and then checks an achievement on the owner's client.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class FartMachine : Potion
    {
        #region Drink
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
                // The interval is set before base.DrinkPotion, so it is already in place when the
                // base drink runs.
                takeEffect_interval = 4f;
                base.DrinkPotion(seed);
            }
        }
        #endregion

        #region TakeEffect
        /// <summary>
        /// 生效
        /// </summary>
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        protected override void TakeEffect()
        {
            base.TakeEffect();
            owner.GetComponent<HeroAnim>().beAttacked(1);
        }

        protected override void ShowEffect()
        {
            // An empty effectName means neither the effect nor the achievement check happens.
            if (effectName.Equals(System.String.Empty)) return;
            StartCoroutine(castFart());
        }

        private IEnumerator castFart()
        {
            yield return new WaitForSeconds(0.2f);
            GameObject effect = ddSystem.effectsMgr.getEffectByName(effectName);
            effect.transform.parent = ddSystem.stageCtrl.cur_stage.effect_layer;
            effect.transform.position = owner.transform.position;
            effect.GetComponent<Entity>().changeDir(owner.getDir());

            if (owner != null && owner.IsOwner)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Fart_Knight_Rises);
            }
        }

        #endregion
    }
}
