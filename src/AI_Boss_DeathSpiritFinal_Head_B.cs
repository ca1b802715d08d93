/*
 * A head that fires a crystal bullet when its attack animation raises EvtBornBullet. Target
 * choice, timing and movement all come from the base class.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Boss_DeathSpiritFinal_Head_B : AI_Boss_DeathSpiritFinal_Head_Base
    {
        public GameObject bullet_prefab;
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
        void EvtBornBullet()
        {
            // The bullet is placed under the stage's temporary-object layer, 0.1 above the sort
            // object. It aims at the target Attack picked or, if none was found, at
            // origin_hit_point.
            GameObject bullet = GameObject.Instantiate(bullet_prefab);
            bullet.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            Vector3 born_pos = sort_obj.position;
            born_pos.y += 0.1f;
            bullet.transform.position = born_pos;
            Anim_MagicCrystal_Bullet anim_bullet = bullet.GetComponent<Anim_MagicCrystal_Bullet>();
            if(nearest_atk_target!=null)
            {
                anim_bullet.BroadcastMessage("MsgSetupAttackPos", nearest_atk_target.position);
            }
            else
            {
                anim_bullet.BroadcastMessage("MsgSetupAttackPos", origin_hit_point.position);
            }
            // The launch height of 5 is set after the aim message is sent.
            anim_bullet.born_height = 5f;
            // Damage is the difficulty-scaled atk_damage from the base Start, with a fixed
            // hard_value of 7.
            DamageInfo damageInfo = bullet.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.damage = atk_damage;
            damageInfo.tag = "eDamage_collider";
            damageInfo.hard_value = 7;
        }
    }
}
