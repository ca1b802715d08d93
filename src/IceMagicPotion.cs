/*
 * Applies whatever debuff debuffType names. Drinking sets a 0.5 s interval, rolls a seeded number
 * against the resist percent and runs the base drink. If the resist fails, it gives the owner that
 * debuff for 8 seconds. Each TakeEffect then checks whether the owner holds an imbued weapon in
 * either hand and IsImbueElement is false. If so, it imbues the matching element unless imbueTypes
 * already lists it.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex{
	//冰霜法术
	public class IceMagicPotion : Potion {
		public Debuff.DebuffType debuffType;
		protected override void DrinkPotion (int seed)
		{
			takeEffect_interval = 0.5f;
			Random.State state = Random.state;
			Random.InitState(seed);
			// The roll is 0–99, so with a resist of 30, rolls 0–29 are resisted.
			int p = Random.Range(0,100);
			Random.state = state;
			base.DrinkPotion (seed);
			if(p < owner.badPotionResistPercent){
                ShowResistDrinkTips();
			}else{
				owner.GetDebuff (debuffType, 0, 8f, 1);
			}
		}
		
		[DoNotRename]
		protected override void TakeEffect ()
		{
			base.TakeEffect ();

			// If the child path is missing or has no DamageInfo, nothing is imbued on this tick.
			var damageObj = owner.transform.Find("noumenon/damageObject");
            if (damageObj != null)
            {
				var damageInfo = damageObj.GetComponent<DamageInfo>();
                if (damageInfo != null) 
				{
                    //如果玩家当前已喝过附魔药剂，则不再应用附魔药剂
                    if (owner.weaponImbue_lHand != null || owner.weaponImbue_rHand != null) 
					{
                        if (!owner.IsImbueElement) 
						{
                            if (owner.imbueTypes == null)
                                owner.imbueTypes = new System.Collections.Generic.List<Solvenex.WeaponImbue.WeaponImbueType>();

                            // Burned maps to fire, Freezing to ice, Poisoned to poison and
                            // Electrical to electricity; any other debuff type imbues nothing. The
                            // Contains check stops the same element being imbued again on every
                            // tick.
                            switch (debuffType) 
							{
                                case Debuff.DebuffType.Burned:
                                {
                                    if (!owner.imbueTypes.Contains(WeaponImbue.WeaponImbueType.fire))
                                        owner.imbueWeapon(WeaponImbue.WeaponImbueType.fire);

                                    break;
                                }

                                case Debuff.DebuffType.Freezing:
                                {
                                    if (!owner.imbueTypes.Contains(WeaponImbue.WeaponImbueType.ice))
                                        owner.imbueWeapon(WeaponImbue.WeaponImbueType.ice);

                                    break;
                                }

                                case Debuff.DebuffType.Poisoned:
                                {
                                    if (!owner.imbueTypes.Contains(WeaponImbue.WeaponImbueType.poison))
                                        owner.imbueWeapon(WeaponImbue.WeaponImbueType.poison);

                                    break;
                                }

                                case Debuff.DebuffType.Electrical:
                                {
                                    if (!owner.imbueTypes.Contains(WeaponImbue.WeaponImbueType.electricity))
                                        owner.imbueWeapon(WeaponImbue.WeaponImbueType.electricity);

                                    break;
                                }
                            }
                        }
                    }
                }
            }
		}
	}
}
