/*
 * Holds two potions: one adds white HP scaled by max HP, the other flags the owner as holding a
 * soul potion for a set number of effective stage changes. The soul potion subscribes to
 * EffectiveStageChangeSub when drunk and unsubscribes on destroy; each notification advances its
 * stage count until it ends itself.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class ShieldPotion : Potion
    {
        public GameObject get_shield_effect_prefab;

        protected override void DrinkPotion(int seed)
        {
            base.DrinkPotion(seed);
            getShield();
        }

        void getShield()
        {
            GameObject get_shield_effect_instance = Instantiate(get_shield_effect_prefab) as GameObject;
            get_shield_effect_instance.transform.parent = owner.NoumenonTransform;
            get_shield_effect_instance.transform.localPosition = new Vector3(-0.3f,-0.3f,-0.2f);

            //计算药剂效果
            int target_shield = owner.propertiesInspector.maxHp * powerValue / 100 + owner.propertiesInspector.WhiteHp;
            // Adds powerValue percent of max HP to the existing white HP: maxHp 200, powerValue 30
            // and WhiteHp 10 give 6000 / 100 + 10 = 70.
            owner.propertiesInspector.WhiteHp = target_shield;            
        } 
    }

    public class SoulPotion : Potion , Observer
    {
        int curStage;
        public int maxStage = 2;

        protected override void DrinkPotion(int seed)
        {
            // Skips base.DrinkPotion, so no UseTimer runs; isUsing is false while earlier
            // Potion_of_Soul entries in the bag are cleared, then set true below.
            isUsing = false;
            ddSystem.bagMgr.GetBagSystem(owner.NetId).CleanUsingPotionByType(PotionType.Potion_of_Soul);
            if (owner.IsAlive == true)
            {
                owner.Talking(GetUseDialog(), true, false, false);
            }
            if (owner.IsOwner == true)
            {
                ShowDrinkTips();
            }
            isUsing = true;
            curStage = 0;
            owner.isHadSoulPotion = true;
            // Registers once the stage count is reset to 0.
            EffectiveStageChangeSub.GetInstance().addObserver(this);
        }


        public void onNotify(ObEvent obEvent)
        {
            ObEventType type = obEvent.type;
            switch (type)
            {
                case ObEventType.EffectiveStageChange:
                    // Without an owner the notification is ignored and not counted.
                    if(owner == null)
                    {
                        return;
                    }
                    curStage++;
                    // With maxStage 2, the second effective stage change clears the flag and
                    // destroys the potion.
                    if (curStage >= maxStage)
                    {
                        owner.isHadSoulPotion = false;
                        PotionDestorySelf();
                    }
                    break;
            }

        }

        public void ClearSelfFromSub()
        {
            EffectiveStageChangeSub.GetInstance().removeObserver(this);
        }

        /// <summary>
        /// Unsubscribing on destroy stops the subject from notifying a destroyed potion.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClearSelfFromSub();
        }

        [DoNotRenameAttribute]
        protected override void TakeEffect()
        {
            //灵魂效果在判断胜利条件处执行
        }

        protected override void StopEffect()
        {
            base.StopEffect();
        }
    }

}
