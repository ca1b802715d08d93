/*
 * A head whose attack animation raises EvtBornEvilExplosion. That event starts a coroutine which
 * stacks seven explosions upward from its hit point.
 */
using UnityEngine;
using System.Collections;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Boss_DeathSpiritFinal_Head_G : AI_Boss_DeathSpiritFinal_Head_Base
    {
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
        }

        public override void BossDie()
        {
            base.BossDie();
        }

        [DoNotRename]
        void EvtBornEvilExplosion()
        {
            StartCoroutine(BornEvilExplosionProcess());
        }

        IEnumerator BornEvilExplosionProcess()
        {
            for(int i = 0; i < 7; i++)
            {
                // Each explosion starts at origin_hit_point shifted by the head's offset from
                // origin_pos, and rises 0.5 per step with 0.03 s between steps. The seventh is 3.0
                // above the first. The base point is recomputed each step, so the column follows a
                // moving head.
                Vector3 born_p = origin_hit_point.position + (transform.position - (Vector3)origin_pos);
                born_p.y += 0.5f * (float)i;
                BornExplosion(born_p);
                yield return new WaitForSeconds(0.03f);
            }
        }

        /// <summary>
        /// Each explosion deals the full difficulty-scaled atk_damage.
        /// </summary>
        void BornExplosion(Vector3 born_p)
        {
            GameObject explosion_obj = ddSystem.effectsMgr.getEffectByName("demon_power_explode");
            explosion_obj.transform.position = born_p;
            DamageInfo damageInfo = explosion_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.damage = atk_damage;
            damageInfo.tag = "eDamage_collider";
        }
    }
}
