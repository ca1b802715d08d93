/*
 * Makes the owning hero unattackable for 5.8 seconds, multiplies its hard-value factor by 20 and
 * attaches an invincibility effect under its noumenon. destroy_timer is set 0.1 seconds past the
 * lock. DestroyObj divides the factor back, re-enables being attacked, resets hard value by armor
 * and destroys the effect.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_Immortal_Shield : ExtraObjInNet
    {
        public GameObject invincible_effect_prefab;
        GameObject effect_obj;

        float duration = 5.8f;


        protected override void Start ()
        {
            base.Start ();
        }

        protected override void InitExtraObj ()
        {
            base.InitExtraObj ();
            var h = owner_net.GetComponent<HeroBase> ();
            h.CanBeAtackedLockTimer = duration;
            h.SetIsCanBeAttacked (false);
            h.beAttacked_hardValue_factor *= 20;
            h.ResetHardValueByArmor ();

         
            effect_obj = Instantiate (invincible_effect_prefab);
            effect_obj.transform.parent = h.transform.Find ("noumenon");
            effect_obj.transform.localPosition = new Vector3 (-0.3f, -0.3f, -0.02f);
           
            destroy_timer = duration + 0.1f;

 
        }

        protected override void DestroyObj ()
        {
            base.DestroyObj ();
            if (owner_net != null) {
                var h = owner_net.GetComponent<HeroBase> ();
                // Dividing by 20 undoes the multiply in init: a factor of 1.5 becomes 30 and
                // returns to 1.5.
                h.beAttacked_hardValue_factor /= 20;
                h.SetIsCanBeAttacked (true);
                h.ResetHardValueByArmor ();

                if (destroy_timer > 0) {
                    h.SetCanBeAttacked_Force ();
                }
            }
            if (effect_obj != null) {
                Destroy (effect_obj);
            }
        }
    }
}
