/*
 * A head whose attack animation raises EvtBornImpact to spawn an impact object at its own damage
 * object. Everything else comes from the base class.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Boss_DeathSpiritFinal_Head_F : AI_Boss_DeathSpiritFinal_Head_Base
    {
        public GameObject impact_prefab;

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
        void EvtBornImpact()
        {
            // The impact is placed on the head's damage object, under the stage's temporary layer,
            // and turned to direction -1. It takes the head's scaled damage and the same tag as
            // the head's own damage object.
            GameObject obj = GameObject.Instantiate(impact_prefab);
            obj.transform.position = m_damageInfo.transform.position;
            obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            obj.GetComponent<Entity>().changeDir(-1);
            DamageInfo damageInfo = obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.damage = atk_damage;
            damageInfo.tag = m_damageInfo.tag;
        }
    }
}
