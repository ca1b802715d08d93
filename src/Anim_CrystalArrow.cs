/*
 * An arrow that, on its first attack hit, spawns crystal_explosion_prefab half a unit ahead in its
 * facing direction. The explosion is parented under the stage's temp layer, faces the same way,
 * deals the arrow's damage times explosion_damage_factor and carries the arrow's tag. It also
 * keeps flying straight while in the "fall" state.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_CrystalArrow : Anim_NormalArrow
    {
        public GameObject crystal_explosion_prefab;
        /// <summary>
        /// Explosion damage multiplier, truncated to int; a factor of 0.5 on 30 damage gives 15.
        /// </summary>
        public float explosion_damage_factor;

        private bool isCrystalExplode;

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();

            if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.fall"))
            {
                NormalFlying();
            }
        }

        protected override void attackCollided()
        {
            base.attackCollided();

            // One explosion per arrow, however many hits follow.
            if (isCrystalExplode)
                return;

            isCrystalExplode = true;

            GameObject crystal_explosion = GameObject.Instantiate(crystal_explosion_prefab);
            crystal_explosion.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            Vector3 pos = transform.position;
            pos.x += 0.5f * m_ent.getDir();
            crystal_explosion.transform.position = pos;

            crystal_explosion.GetComponent<Entity>().changeDir(m_ent.getDir());

            DamageInfo crystal_arrow_damage = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            DamageInfo crystal_explosion_damage = crystal_explosion.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            crystal_explosion_damage.damage = (int)(crystal_arrow_damage.damage * explosion_damage_factor);
            // Copying the tag makes the explosion damage the same side the arrow does.
            crystal_explosion_damage.tag = crystal_arrow_damage.tag;
        }
    }
}
