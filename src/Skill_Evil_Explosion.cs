/*
 * Sets off six explosions around an owner in a timed pattern. InitExtraObj derives atk_damage from
 * damage_factor and the owner's attack, falling back to 35 without a Creature. It starts
 * CastExplosion and gives this object's own damage object 1.1× that value. CastExplosion places
 * pooled explosion effects at six offsets mirrored by facing and copies damage, this object's tag
 * and team into each. It schedules destruction one second after the last explosion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class Skill_Evil_Explosion : ExtraObjInNet
    {
        public float damage_factor;
        public string explosion_effect_name;

        private int atk_damage;

        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            var creature_cmpt = owner_net.GetComponent<Creature>();
            if (creature_cmpt != null)
            {
                // Example: factor 1.5 and attack 20 give 30 per explosion and (int)(30 × 1.1) = 33
                // on this object's own hit.
                atk_damage = (int)(damage_factor * creature_cmpt.propertiesInspector.attack);
            }
            else { atk_damage = 35; }

            // The coroutine runs up to its first wait right away, so the first explosion is set up
            // before this object's own DamageInfo below.
            StartCoroutine(CastExplosion());

            var d_info = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            d_info.damage = (int)(atk_damage * 1.1f);
            d_info.attacker_team_type = team_type;
        }

        private IEnumerator CastExplosion()
        {
            int dir = getDir();
            Vector3[] effect_pos = new Vector3[6];
            // Offsets for dir 1: (2, 0) and (0.8, ±0.5) in front, (-0.8, ±0.5) and (-2, 0) behind;
            // dir -1 mirrors them.
            effect_pos[0] = new Vector3(2 * dir, 0) + owner_net.transform.position;
            effect_pos[1] = new Vector3(0.8f * dir, 0.5f) + owner_net.transform.position;
            effect_pos[2] = new Vector3(0.8f * dir, -0.5f) + owner_net.transform.position;
            effect_pos[3] = new Vector3(-0.8f * dir, 0.5f) + owner_net.transform.position;
            effect_pos[4] = new Vector3(-0.8f * dir, -0.5f) + owner_net.transform.position;
            effect_pos[5] = new Vector3(-2 * dir, 0) + owner_net.transform.position;

            for (int i = 0; i < 6; i++)
            {
                var explosion_obj = ddSystem.effectsMgr.getEffectByName(explosion_effect_name);
                explosion_obj.transform.position = effect_pos[i];
                var d_info = explosion_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                var m_d_info = this.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                d_info.damage = atk_damage;
                d_info.tag = m_d_info.tag;
                d_info.attacker_team_type = team_type;
                // The front three face dir, the back three face the other way.
                if (i < 3)
                {
                    explosion_obj.GetComponent<Entity>().changeDir(dir);
                }
                else { explosion_obj.GetComponent<Entity>().changeDir(-dir); }
                // Waits after indices 0, 2 and 4, so explosions go off at 0 s (index 0), 0.2 s (1,
                // 2), 0.4 s (3, 4) and 0.6 s (5).
                if (i == 0 || i == 2 || i == 4)
                {
                    yield return new WaitForSeconds(0.2f);
                }

            }
            destroy_timer = 1.0f;
        }




    }
}
