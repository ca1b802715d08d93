/*
 * Rains projectiles from holyArrow_prefab at random points in a rectangle relative to where the
 * caster stood when the skill started. The rectangle depends on the caster's facing at that
 * moment. InitExtraObj captures the position, facing and damage once. Update then spawns a
 * projectile every 0.3–0.8 s, with Random seeded from m_seed, until duration has passed, and then
 * sets the object to be destroyed. Each projectile faces away from the captured position and
 * copies this skill's damage, tag and team.
 */
using System;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 附近坠落水晶
    /// </summary>
    public class Skill_NearbyFallenCrystal : ExtraObjInNet
    {
        //持续时间
        public float duration;
        //伤害系数
        public float atk_damage_factor;
        //箭矢预设
        public GameObject holyArrow_prefab;
        //降落范围左下顶点
        public Vector2 lb_corner;
        //降落范围右上顶点
        public Vector2 rt_corner;

        //持续时间计时器
        private float duration_timer;
        //发射一根箭矢的冷却
        private float cast_timer;
        //攻击力
        private int atk_damage;
        //是否已经结束了
        private bool isOver;

        //发动技能时，英雄的位置
        private Vector3 skill_hero_pos;
        //发动技能时，英雄的方向
        private int hero_dir;



        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            // The first projectile comes after 0.2 s.
            cast_timer = 0.2f;
            Creature heroBase = owner_net.GetComponent<Creature>();
            hero_dir = heroBase.getDir();
            atk_damage = (int)(heroBase.propertiesInspector.attack * atk_damage_factor);
            // This is captured once, so later caster movement doesn't shift the drop area.
            skill_hero_pos = owner_net.transform.position;
        }

        protected override void Update()
        {
            base.Update();
            if (!IsInitOver)
            {
                return;
            }
            if (isOver)
            {
                return;
            }
            if (null == owner_net)
            {
                return;
            }
            duration_timer += Time.deltaTime;
            // isOver stops later frames, but the cast check below still runs in this frame.
            if (duration_timer > duration)
            {
                isOver = true;
                destroy_timer = 1f;
            }

            cast_timer -= Time.deltaTime; 
            if (cast_timer < 0f)
            {
                UnityEngine.Random.InitState(m_seed);
                ++m_seed;
                cast_timer = UnityEngine.Random.Range(0.3f, 0.8f);
                Vector3 born_pos = skill_hero_pos;
                if (hero_dir > 0)
                {
                    // For example, with lb_corner.x 1 and rt_corner.x 6, a right-facing caster
                    // gets x offsets in [1, 6].
                    born_pos.x += UnityEngine.Random.Range(lb_corner.x, rt_corner.x);
                    born_pos.y += UnityEngine.Random.Range(lb_corner.y, rt_corner.y);
                }
                else
                {
                    // With the same corners, a left-facing caster gets x offsets in [-6, 1].
                    born_pos.x += UnityEngine.Random.Range(-rt_corner.x, lb_corner.x);
                    born_pos.y += UnityEngine.Random.Range(lb_corner.y, rt_corner.y);
                }
                // The projectile faces right when it spawns to the right of the captured position,
                // otherwise left.
                if(born_pos.x > skill_hero_pos.x)
                {
                    OnEventCastCrystal(born_pos, 1);
                }
                else
                {
                    OnEventCastCrystal(born_pos, -1);
                }
            }
        }



        /// <summary>
        /// 施放一根箭矢
        /// </summary>
        /// <param name="born_pos"></param>
        /// <param name="dir"></param>
        private void OnEventCastCrystal(Vector3 born_pos, int dir)
        {
            GameObject cast_obj = GameObject.Instantiate(holyArrow_prefab);
            cast_obj.transform.position = born_pos;
            cast_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            cast_obj.GetComponent<Entity>().changeDir(dir);

            //修改攻击力
            DamageInfo di = cast_obj.transform.Find("noumenon/damageObject")
                .GetComponent<DamageInfo>();
            di.damage = atk_damage;
            // The tag comes from this skill's own damage object, not from the caster.
            di.tag = transform.Find("noumenon/damageObject").tag;
            di.attacker_team_type = team_type;
        }
    }
}
