/*
 * Implements a potion that, while active, summons a wealth companion beside its owner and makes it
 * drop coins on each effect tick. DrinkPotion clears impoverishment potions and other wealthy
 * potions from the owner's bag, then spawns the companion and hands it the owner. TakeEffect
 * starts DropMoney, which seeds Unity's global random generator with Sync_Seed, so the effect
 * offset and coin count follow from that seed. The owning side then draws the next seed.
 * StopEffect, also reached from OnDestroy for a picked-up potion, clears the owner's flag and
 * dismisses the companion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class WealthyPotion : Potion
    {
        public GameObject GodOfWealth_prefab;
        /// <summary>
        /// The companion spawned by DrinkPotion; coin drops and the money effect are skipped while
        /// it is null.
        /// </summary>
        private GameObject godOfWeathObj;
        protected override void Start()
        {
            base.Start();
        }
        protected override void DrinkPotion(int seed)
        {
            owner.isHadWeathltyPotion = true;
            takeEffect_interval = 3f;
            // isUsing is false while the bag clears these potion types, including this potion's
            // own type, and is set back to true afterwards; StopEffect returns early when IsUsing
            // is false.
            isUsing = false;
            ddSystem.bagMgr.GetBagSystem(owner.NetId).CleanUsingPotionByType(PotionType.Potion_of_Impoverishment);
            ddSystem.bagMgr.GetBagSystem(owner.NetId).CleanUsingPotionByType(PotionType.Strong_Impoverishment_potion);
            ddSystem.bagMgr.GetBagSystem(owner.NetId).CleanUsingPotionByType(PotionType.Weatlthy_Potion);
            isUsing = true;
            godOfWeathObj = Instantiate<GameObject>(GodOfWealth_prefab);
            Vector3 pos = owner.transform.position;
            // The companion starts half a unit behind the owner, on the side opposite to the way
            // the owner faces.
            pos.x -= owner.getDir() * 0.5f;
            godOfWeathObj.transform.position = pos;
            godOfWeathObj.GetComponent<GodOfWeathCtrl>().owner = owner;
            base.DrinkPotion(seed);
        }
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        protected override void TakeEffect()
        {
            // No coins drop while the owner is moving to the next stage or is dead; the tick is
            // simply skipped.
            if (owner.Update_To_Next_Stage)
            {
                return;
            }
            if (owner.IsAlive == false)
            {
                return;
            }
            StartCoroutine(DropMoney());
        }
        private IEnumerator DropMoney()
        {
            // The global generator state is saved and restored around each seeded section, so
            // other code using Random during the 0.2 s wait keeps its own sequence and does not
            // consume the seeded one.
            var old_state = UnityEngine.Random.state;

            UnityEngine.Random.InitState(Sync_Seed);

            OnEventGetMoneyEffect();
            var seeded_state = UnityEngine.Random.state;
            UnityEngine.Random.state = old_state;
            yield return new WaitForSeconds(0.2f);
            old_state = UnityEngine.Random.state;
            UnityEngine.Random.state = seeded_state;
            // The int overload excludes the upper bound, so 1 or 2 coins drop at the companion's
            // position.
            var count = UnityEngine.Random.Range(1, 3);
            for (int i = 0; i < count; i++)
            {
                if (godOfWeathObj != null)
                {
                    ddSystem.itemDropSys.coin_dropSys.GetCoin(godOfWeathObj.transform.localPosition);
                }
            }

            if (owner != null && owner.IsOwner)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Lucky_Angel);
            }

            if (IsOwner)
            {
                // Only the owner draws the next seed, from the seeded sequence; the range covers
                // nearly all int values.
                Sync_Seed = UnityEngine.Random.Range(-int.MaxValue, int.MaxValue - 1);
            }

            // The state saved after the wait is put back, leaving the global generator as it would
            // be without this coroutine.
            UnityEngine.Random.state = old_state;
        }

        private void OnEventGetMoneyEffect()
        {
            if (godOfWeathObj == null)
            {
                return;
            }
            var effect = ddSystem.effectsMgr.getEffectByName("getMoneyEffect");
            effect.transform.parent = godOfWeathObj.transform;
            var pos = Vector3.zero;
            // The offsets are in x and z, within 0.5 either way of the companion, and are drawn
            // from the seeded generator.
            pos.x = UnityEngine.Random.Range(-0.5f, 0.5f);
            pos.z = UnityEngine.Random.Range(-0.5f, 0.5f);
            effect.transform.localPosition = pos;

            ddSystem.audioMgr.playSoundEffect(AudioCategory.Potion_Powerful.ToString(), false, false, true);
        }

        protected override void StopEffect()
        {
            // Returns early when the potion is not in use, so the owner's flag and the companion
            // stay untouched.
            if (IsUsing == false)
            {
                return;
            }
            base.StopEffect();
            owner.isHadWeathltyPotion = false;
            if (null != godOfWeathObj)
            {
                godOfWeathObj.GetComponent<GodOfWeathCtrl>().Disappear();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // A potion destroyed while held still ends its effect, which dismisses the companion.
            if (isPickup && owner != null)
            {
                StopEffect();
            }
        }
    }
}
