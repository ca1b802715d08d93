/*
 * A penetrating arrow that, while in the "flying" state, drops an explosion each time it travels
 * more than cast_explosion_interval. Each explosion is fetched by prefab name and parented under
 * the stage temp layer. It deals 80% of the arrow's damage and takes the arrow's tag and
 * team_type.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class Anim_EvilPenetratingArrow : Anim_PenetratingArrow
    {
        public float cast_explosion_interval;
        public GameObject explosion_prefab;

        private Vector3 last_cast_pos;

        protected override void Start()
        {
            base.Start();
            // Seeding with the spawn position makes the first explosion wait a full interval.
            last_cast_pos = transform.position;
        }

        protected override void Update()
        {
            base.Update();

            if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.flying"))
            {
                // The position is updated before castExplosion, so spacing is measured between
                // explosions.
                float dsit = MyMath.DistanceYHalf(last_cast_pos, transform.position);
                if (dsit > cast_explosion_interval)
                {
                    last_cast_pos = transform.position;
                    castExplosion();
                }
            }
        }

        private void castExplosion()
        {
            GameObject explosion = ddSystem.effectsMgr.getEffectByName(explosion_prefab.name);
            explosion.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            explosion.transform.position = this.transform.position;

            DamageInfo explosion_paramater = explosion.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            DamageInfo backup_damage_object = this.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Truncated 80% of the arrow's damage: 25 gives 20.
            explosion_paramater.damage = (int)(backup_damage_object.damage * 0.8f);
            explosion_paramater.tag = backup_damage_object.tag;

            // Attaches this arrow's team_type to the explosion.
            explosion_paramater.attacker_team_type = team_type;
        }

    }
}
