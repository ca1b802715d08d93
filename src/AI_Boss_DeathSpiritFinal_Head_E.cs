/*
 * A head whose attack animation raises EvtBornExplosion to scatter six explosion effects around
 * the sort object. Targeting, timing and movement come from the base class.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Boss_DeathSpiritFinal_Head_E : AI_Boss_DeathSpiritFinal_Head_Base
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
            if (isOver) { return; }
            if (!main_body.isStartAI) { return; }
            if (main_body.isBossDied) { return; }
        }

        public override void BossDie()
        {
            base.BossDie();
        }

        [DoNotRename]
        void EvtBornExplosion()
        {
            // The ring centre is 0.1 below sort_obj. Offsets reach ±1.4 on x at the ends and
            // (±0.7, ±0.35) between, so the spread is twice as wide as tall.
            Vector3 center_v3 = sort_obj.position;
            center_v3.y -= 0.1f;
            Vector3[] v3_arr = new Vector3[6];
            v3_arr[0] = new Vector3(1.4f, 0f) + center_v3;
            v3_arr[1] = new Vector3(0.7f, 0.35f) + center_v3;
            v3_arr[2] = new Vector3(0.7f, -0.35f) + center_v3;
            v3_arr[3] = new Vector3(-0.7f, 0.35f) + center_v3;
            v3_arr[4] = new Vector3(-0.7f, -0.35f) + center_v3;
            v3_arr[5] = new Vector3(-1.4f, 0f) + center_v3;
            for (int i = 0; i < 6; i++)
            {
                BornExplosion(v3_arr[i]);
            }
        }

        /// <summary>
        /// Each explosion is fetched from the effects manager by name. Its damage object gets 90%
        /// of atk_damage, truncated toward zero, and the eDamage_collider tag.
        /// </summary>
        void BornExplosion(Vector3 born_p)
        {
            GameObject explosion_obj = ddSystem.effectsMgr.getEffectByName("evil_explode_effect");
            explosion_obj.transform.position = born_p;
            DamageInfo damageInfo = explosion_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.damage = (int)( atk_damage * 0.9f);
            damageInfo.tag = "eDamage_collider";
        }
    }
}
