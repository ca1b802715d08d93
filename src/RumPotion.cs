/*
 * Makes the drinker hit harder but stagger more easily for the potion's duration, with a blurred
 * fish-eye camera on the owner's client. DrinkPotion adds the attack bonus and multiplies both
 * hard-value factors, StopEffect subtracts and divides by the same amounts, and ReTakeEffect adds
 * the attack bonus again while the effect is live.
 */
using UnityEngine;
using System.Collections;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class RumPotion : Potion
    {
        public int attack_addition = 5;

        public float beAttacked_hardValue_percent = 1.5f;

        protected override void DrinkPotion(int seed)
        {
            // base.DrinkPotion, and with it UseTimer, runs only on the owner's client, while the
            // stat changes below apply on every client.
            if (owner.IsOwner == true)
            {
                base.DrinkPotion(seed);
                //开始晕眩
                CameraEffectCtrl effect = Camera.main.GetComponent<CameraEffectCtrl>();
                // The blur lasts half a second less than the potion, so duration 10 gives 9.5
                // seconds.
                effect.blurTiltShiftHdr(duration - 0.5f);
                effect.FishEyeCamera(true);
                StartCoroutine(AchievementDelay());
            }

            owner.propertiesInspector.attack += attack_addition;
            // A factor of 1.0 becomes 1.5 here and returns to 1.0 when StopEffect divides by the
            // same 1.5.
            owner.beAttacked_hardValue_factor *= beAttacked_hardValue_percent;
            owner.fellDown_hardValue_factor *= beAttacked_hardValue_percent;
            owner.ResetHardValueByArmor();
        }

        public override void ReTakeEffect()
        {
            if (IsUsing)
            {
                owner.propertiesInspector.attack += attack_addition;
            }
        }

        IEnumerator AchievementDelay()
        {
            yield return new WaitForSeconds(1.0f);
            if (owner != null && owner.IsOwner == true)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.One_More_Drink);
            } 
        }

        protected override void StopEffect()
        {
            // The undo happens once, though StopEffect is reached from the timer,
            // PotionDestorySelf and OnDestroy.
            if (IsUsing == false)
            {
                return;
            }
            base.StopEffect();

            CameraEffectCtrl effect = Camera.main.GetComponent<CameraEffectCtrl>();
            if (effect != null)
            {
                effect.FishEyeCamera(false);
            }

            owner.propertiesInspector.attack -= attack_addition;
            owner.beAttacked_hardValue_factor /= beAttacked_hardValue_percent;
            owner.fellDown_hardValue_factor /= beAttacked_hardValue_percent;
            owner.ResetHardValueByArmor();
        }

    }
}
