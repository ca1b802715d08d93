/*
 * Drops a timed sequence of meteors ahead of the caster. InitExtraObj computes damage from the
 * owner's attack and, with Random seeded by m_seed, precomputes meteor_num landing points. Update
 * then takes one point every randomized interval, rolls whether that meteor is huge, and spawns it
 * through the effects manager. Each meteor gets the skill's damage tag, damage and team. When the
 * last point is used, the object sets itself to be destroyed after one second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 召唤陨石
    /// </summary>
    public class Skill_MeteorCtrl : ExtraObjInNet
    {
        //陨石预设
        public GameObject meteor_prefab;

        //巨大的陨石预设
        public GameObject meteor_huge_prefab;

        //掉落几颗陨石
        public int meteor_num;

        //攻击伤害的系数
        public float atk_damage_factor;

        //预判落点的时间间隔
        public float cast_interval;

        //陨石是巨大的
        public int meteor_huge_percent;

        //陨石之间最小的间距
        private float meteor_min_interval = 0.8f;

        private List<Vector3> meteor_pos_list;

        //释放计时器
        private float cast_timer;

        //是否结束
        private bool isOver;

        //攻击力
        private int atk_damage;

        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            // The first meteor falls after 0.05 s.
            cast_timer = 0.05f;
            Creature heroBase = owner_net.GetComponent<Creature>();
            if (null == heroBase)
            {
                // A flat 40 damage is used when the owner has no Creature.
                atk_damage = 40;
            }
            else
            {
                atk_damage = (int)(atk_damage_factor * heroBase.propertiesInspector.attack);
            }
            // Seeding before setupMeteorPosList makes the landing points identical for any run
            // with the same m_seed.
            UnityEngine.Random.InitState(m_seed);

            meteor_pos_list = new List<Vector3>();
            setupMeteorPosList();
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
            cast_timer -= Time.deltaTime;
            if (cast_timer < 0)
            {
                // Reseeding and then incrementing gives each cast its own seed value. With
                // cast_interval 1, the next delay falls in 0.5–1 s.
                UnityEngine.Random.InitState(m_seed);
                ++m_seed;
                cast_timer = UnityEngine.Random.Range(0.5f, 1f) * cast_interval;
                // Points are consumed in order from the front. isOver is set when the last one is
                // taken, so this is not reached again after that.
                Vector3 cast_pos = meteor_pos_list[0];
                meteor_pos_list.RemoveAt(0);
                int random = UnityEngine.Random.Range(0, 100);
                // For example, meteor_huge_percent 30 makes rolls 0–29 huge, which is 30% of
                // casts.
                if (random < meteor_huge_percent)
                {
                    //巨大的陨石
                    OnEventCastMeteor(cast_pos, true);
                }
                else
                {
                    OnEventCastMeteor(cast_pos, false);
                }           
                if (0 == meteor_pos_list.Count)
                {
                    isOver = true;
                    destroy_timer = 1f;
                }
            }
        }

        /// <summary>
        /// 确定落点的向量
        /// </summary>
        private void setupMeteorPosList()
        {
            int dir = getDir();
            int add_offset_y = 1; //上下偏移
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                add_offset_y = -1;
            }

            //地面碰撞盒
            BoxCollider2D[] collider_groud_list = ddSystem.stageCtrl.cur_stage.GetComponentsInChildren<BoxCollider2D>();
            List<BoxCollider2D> collider_area = new List<BoxCollider2D>();
            for (int j = 0; j < collider_groud_list.Length; ++j)
            {
                if (collider_groud_list[j] != null)
                {
                    if (!collider_groud_list[j].gameObject.CompareTag("move_collider")
                        && !collider_groud_list[j].gameObject.CompareTag("wall"))
                    {
                        continue;
                    }
                    collider_area.Add(collider_groud_list[j]);
                }
            }

            for (int i = 0; i < meteor_num; ++i)
            {
                Vector3 pos = transform.position;
                // Up to 10 tries are made per meteor. Each try moves 1–9 units along the facing
                // direction and 0.2–1.5 units up or down. A try is rejected if it is within
                // meteor_min_interval (0.8) of an earlier point. If all tries fail, the point
                // stays at this object's position.
                for (int j = 0; j < 10; ++j)
                {
                    Vector3 try_pos = pos;
                    try_pos.x += UnityEngine.Random.Range(1f, 9f) * dir;
                    try_pos.y += UnityEngine.Random.Range(0.2f, 1.5f) * add_offset_y;
                    //陨石之间的间距不能小于最小间距
                    bool isOk = true;
                    for (int k = 0; k < meteor_pos_list.Count; ++k)
                    {
                        if (MyMath.Distance(try_pos, meteor_pos_list[k]) < meteor_min_interval)
                        {
                            isOk = false;
                            break;
                        }
                    }
                    if (isOk)
                    {
                        pos = try_pos;
                        break;
                    }
                }
                // Flipping the sign makes successive meteors alternate above and below the start
                // line.
                add_offset_y *= -1;
                meteor_pos_list.Add(pos);
            }
        }

        /// <summary>
        /// 释放陨石
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="isHuge"></param>
        private void OnEventCastMeteor(Vector3 pos, bool isHuge)
        {
            int dir = getDir();
            // The meteor spawns 5 units behind its landing point. For example, with dir 1 and
            // landing x 10, it spawns at x 5.
            pos.x -= 5 * dir;

            GameObject meteor = null;
            if (isHuge)
            {
                meteor = ddSystem.effectsMgr.getEffectByName(meteor_huge_prefab.name);
            }
            else
            {
                meteor = ddSystem.effectsMgr.getEffectByName(meteor_prefab.name);
            }
            meteor.GetComponent<Entity>().changeDir(dir);
            meteor.transform.position = pos;

            //修改陨石攻击力
            DamageInfo meteor_collider = meteor.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            meteor_collider.tag = damageInfo.tag;
            meteor_collider.damage = atk_damage;
            meteor_collider.attacker_team_type = team_type;
        }
    }

}
