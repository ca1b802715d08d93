/*
 * Charges the owner hero a health cost when this flying object starts. Start looks for a HeroBase
 * on owner and starts CastPrice, which waits 0.2 s and deals 10% of max HP as a debuff hit. That
 * cost is capped to leave 1 HP when current HP is below the share.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{

    public class SelfDamge : FlyingObj
    {
        protected override void Start()
        {
            base.Start();
            if(owner != null)
            {
                var hero = owner.GetComponent<HeroBase>();
                if (hero != null)
                {
                    StartCoroutine(CastPrice(hero));
                }
            }
        }

        IEnumerator CastPrice(HeroBase hero)
        {
            yield return new WaitForSeconds(0.2f);
            var damage = (int)(0.1f * hero.propertiesInspector.maxHp);
            if(damage > hero.propertiesInspector.CurrentHp) {
                damage = hero.propertiesInspector.CurrentHp - 1;
            }
            hero.BeAttackedByDebuff(damage, Debuff.DebuffType.None, null);
        }
    }
}
