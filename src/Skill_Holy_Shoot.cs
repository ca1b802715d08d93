/*
 * At init, strikes every target found within 9 units with a holy light effect from the effects
 * manager. Damage is fixed as the owner's attack times damage_factor. Heroes search the monster
 * layer and others search the hero layer. If fewer than light_num are found, heroes of other teams
 * are appended. With no targets at all, light_num strikes land at random points around the owner.
 * Each strike copies this object's damage tag and team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Holy_Shoot : ExtraObjInNet
    {
        public GameObject holy_shoot_light_prefab;
        public float damage_factor;
        public int light_num;

        int atk_damage;

        Creature creature;

        protected override void Start ()
        {
            base.Start ();
        }

        protected override void InitExtraObj ()
        {
            base.InitExtraObj ();
            if (null != owner_net) {
                creature = owner_net.GetComponent<Creature> ();
                atk_damage = (int)(creature.propertiesInspector.attack * damage_factor);
                SearchEnemy ();
            }
        }

        //搜索敌人
        void SearchEnemy ()
        {
            List<Transform> list = new List<Transform> ();
            if (ownerType == ONetObjType.OPhotonHero) {
                list = MyAI.getAllInAreaTransform (ddSystem.stageCtrl.cur_stage.monster_layer, transform, 9);


            } else {//怪物的话 
                list = MyAI.getAllInAreaTransform (ddSystem.stageCtrl.cur_stage.hero_layer, transform, 9);

            }
            // light_num only decides whether other-team heroes are added. When targets exist,
            // there is one strike per entry, which can exceed light_num.
            if (list.Count < light_num) {
                var list_other_world = MyAI.getAllInAreaTransformWithOtherTeam (ddSystem.stageCtrl.cur_stage.hero_layer, transform, 9, team_type);
                foreach (var item in list_other_world) {
                    list.Add (item);
                }
            }

            if (list.Count == 0) {
                for (int i = 0; i < light_num; i++) {
                    // Assigning to a Vector2 drops z, so random strikes land at z 0, within 5
                    // units in x and 1.5 in y.
                    Vector2 pos = creature.transform.position;
                    pos.x += UnityEngine.Random.Range (-5.0f, 5.0f);
                    pos.y += UnityEngine.Random.Range (-1.5f, 1.5f);
                    ShootLightDamage (pos);
                }
            } else {
                for (int i = 0; i < list.Count; i++) {
                    ShootLightDamage (list [i].position);
                }
            }






        }


        void ShootLightDamage (Vector3 atk_pos)
        {
            var obj = ddSystem.effectsMgr.getEffectByName (this.holy_shoot_light_prefab.name);
            obj.transform.position = atk_pos;

            var dmg_object = obj.transform.Find ("noumenon/damageObject");
            var info = dmg_object.GetComponent<DamageInfo> ();
            info.tag = damageInfo.tag;
            info.damage = atk_damage;
            info.attacker_team_type = team_type;
        }

    }
}
