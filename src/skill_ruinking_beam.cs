/*
 * Fires eight beam effects 0.3 seconds apart. Each is turned to the hero's starting facing,
 * scattered around this object's position, and given the flat inspector damage and the
 * mDamage_collider tag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class Skill_RuinKing_Beam : ExtraObjInNet
    {
        public GameObject beam_prefab;//光束特效预制体
        public int damage;
        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            StartCoroutine(CreateBeam_Process());
        }

        private IEnumerator CreateBeam_Process()
        {
            // Facing is read once, so every beam keeps the starting direction even if the hero
            // turns mid-cast.
            int dir = OwnerHero.getDir();
            for (int i=0;i<8;i++)
            {
                GameObject effect = Instantiate(beam_prefab);
                effect.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                effect.GetComponent<Entity>().changeDir(dir);
                // The x offset of -2.5 to -0.5 is multiplied by this object's own getDir(), so it
                // lands on the opposite side from a positive getDir(). y varies by ±0.5.
                effect.transform.position = transform.position + new Vector3(Random.Range(-2.5f , -0.5f) * getDir(), Random.Range(-0.5f, 0.5f), 0);
                effect.GetComponent<Animator>().Play("ImpactLight_takeEffect");
                effect.transform.tag = "mDamage_collider";
                effect.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
                effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>().damage = damage;
                yield return new WaitForSeconds(0.3f);
            }
            destroy_timer = 1.0f;
        }

    }
}
