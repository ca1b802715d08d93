/*
 * Blinds the owner unless a roll seeded from the drink seed falls below their bad potion
 * resistance. If the resist fails, the base drink runs, the owner's client spawns a blind cover
 * linked to the owner and up to the first four heroes, and attack rises by attack_addition on
 * every client. StopEffect fades the cover out and removes the same attack. One second after any
 * drink, resisted or not, an achievement check follows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class BlindPotion : Potion
    {
        public GameObject blind_cover_prefab;                   //失明遮罩预设
        private BlindCoverCtrl blind_cover;

        public int attack_addition = 3;                         //攻击力增加值（药瓶的药力值目前没使用）

        public int a = 100;                                     //抗性概率

        #region DrinkPotion
        /// <summary>
        /// 喝药
        /// </summary>
        protected override void DrinkPotion(int seed)
        {
            // Saving and restoring Random.state keeps this seeded roll from changing the shared
            // random sequence.
            Random.State state = Random.state;
            Random.InitState(seed);
            int rand_1 = Random.Range(0, 100);
            Random.state = state;

            // A roll below the owner's bad potion resistance, as for the other bad potions,
            // resists it.
            if (rand_1 < owner.badPotionResistPercent)
            {
                ShowResistDrinkTips();
            }
            else
            {
                base.DrinkPotion(seed);

                if (owner.IsOwner)
                {
                    blind_cover = Object.Instantiate<GameObject>(blind_cover_prefab).GetComponent<BlindCoverCtrl>();
                    blind_cover.owner = owner.transform;

                    // Heroes beyond the fourth are ignored, because the cover has only four slots.
                    for (int i = 0; i < ddSystem.heros.Count; ++i)
                    {
                        if (i == 0)
                            blind_cover.f_player = ddSystem.heros[i].transform;
                        else if (i == 1)
                            blind_cover.s_player = ddSystem.heros[i].transform;
                        else if (i == 2)
                            blind_cover._3_player = ddSystem.heros[i].transform;
                        else if (i == 3)
                            blind_cover._4_player = ddSystem.heros[i].transform;
                    }
                }

                owner.propertiesInspector.attack += attack_addition;
                owner.Attribute.Attack += attack_addition;
            }

            StartCoroutine(AchievementDelay());
        }
        private IEnumerator AchievementDelay()
        {
            yield return new WaitForSeconds(1f);

            // owner is checked again because the coroutine resumes a second later.
            if (owner != null && owner.IsOwner)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Pitch_Dark);
            }
        }
        #endregion

        #region StopEffect
        protected override void StopEffect()
        {
            if (!IsUsing) return;
            base.StopEffect();
            // With no owner, there is no cover or attack bonus left to undo.
            if (owner == null) return;
            if (owner.IsOwner && blind_cover != null)
            {
                blind_cover.ToOver();
            }
            owner.propertiesInspector.attack -= attack_addition;
            owner.Attribute.Attack -= attack_addition;
        }
        #endregion
    }
}
