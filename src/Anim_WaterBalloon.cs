/*
 * Moves a lobbed projectile in two parts: the root transform travels horizontally at speed in the
 * entity's facing direction, while the noumenon child rises and falls under a constant pull of 20
 * units per second squared. The projectile explodes once and plays its hit animation when the
 * child drops to height 0.3 while falling, or when a wall or a blocked direction stops it. Only
 * the landing path weakens the damage and attaches a debuff. EvtBornSlime separately spawns
 * net_prefab on the stage's temporary layer.
 */
using System;
using UnityEngine;
namespace Solvenex
{

    public class Anim_WaterBalloon : FlyingObj
    {
        protected override void Start()
        {
            base.Start();
            Vector3 position = noumenon.localPosition;
            position.y = startHeight;
            noumenon.localPosition = position;
        }

        protected override void Update()
        {
            base.Update();
            if (!isExplode)
            {
                // y_speed starts at 10, so the child climbs for 0.5 s and gains 10*10/(2*20) = 2.5
                // units above startHeight before it descends.
                y_speed += -20 * Time.deltaTime;
                Vector3 position = noumenon.localPosition;
                position.y += y_speed * Time.deltaTime;
                noumenon.localPosition = position;
                var pos = transform.position;
                pos.x += speed * Time.deltaTime * m_ent.getDir();
                transform.position = pos;

                if (position.y <= 0.30f && y_speed < 0)
                {
                    var damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                    // Integer truncation applies: damage 20 becomes 14, and the debuff parameter
                    // below is then 14/5+1 = 3.
                    damageInfo.damage = (int)((float)damageInfo.damage * 0.7f);
                    damageInfo.debuff_obj = Debuff.DebuffInfo.GetDebuffInfoByType(debuffType, damageInfo.damage / 5 + 1, -1f, -1f);
                    isExplode = true;
                    animator.CrossFade("hit", 0.1f);
                }
            }
        }

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);
            Vector3 position = noumenon.localPosition;
            position.y = 0.3f;
            noumenon.localPosition = position;
            isExplode = true;
            animator.CrossFade("hit", 0.1f);
        }

        protected void unableMoveDir(DIR dir)
        {
            if (isExplode) return;
            Vector3 position = noumenon.localPosition;
            position.y = 0.3f;
            noumenon.localPosition = position;
            isExplode = true;
            animator.CrossFade("hit", 0.1f);
        }

        void EvtBornSlime()
        {
            if (net_prefab == null)
                return;
            GameObject temp = UnityEngine.Object.Instantiate<GameObject>(net_prefab);
            temp.transform.position = transform.position;
            temp.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
        }

        public float startHeight;
        public Debuff.DebuffType debuffType;
        public GameObject net_prefab;

        bool isExplode;
        float y_speed = 10f;
    }
}
