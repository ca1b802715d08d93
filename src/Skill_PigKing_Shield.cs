/*
 * Toughens the owner hero for a time. InitExtraObj halves damage_factor, multiplies
 * beAttacked_hardValue_factor by 20, refreshes the hard value and attaches a shield effect under
 * the hero's noumenon. DestroyObj divides both factors back, refreshes the hard value again and
 * destroys the effect.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_PigKing_Shield : ExtraObjInNet
    {
        public GameObject pigking_effect_prefab;
        private GameObject effect_obj;
        private float duration = 5.8f;

        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            HeroBase heroBase = owner_net.GetComponent<HeroBase>();
            heroBase.damage_factor *= 0.5f;
            heroBase.beAttacked_hardValue_factor *= 20;


            // This recomputes the hard value so the new factor takes effect right away.
            heroBase.ResetHardValueByArmor();
            effect_obj = GameObject.Instantiate(pigking_effect_prefab);
            effect_obj.transform.parent = heroBase.transform.Find("noumenon");
            effect_obj.transform.localPosition = new Vector3(-0.3f, -0.3f, -0.02f);
            // Lifetime is 5.8 + 0.1 = 5.9, kept a little longer than the shield duration.
            destroy_timer = duration + 0.1f;
        }

        protected override void DestroyObj()
        {
            base.DestroyObj();
            // If the owner is gone, there is no hero left whose factors need restoring.
            if (owner_net != null)
            {
                HeroBase heroBase = owner_net.GetComponent<HeroBase>();
                heroBase.damage_factor /= 0.5f;
                heroBase.beAttacked_hardValue_factor /= 20;
                heroBase.ResetHardValueByArmor();
            }
            if (effect_obj != null)
            {
                GameObject.Destroy(effect_obj);
            }
        }
    }
}
