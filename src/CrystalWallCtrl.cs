/*
 * Scatters crystal strikes over a fan-shaped area in front of the caster. Damage is fixed once at
 * initialisation from the owner's attack times atk_damage_factor. setupCrystalPosList then fills a
 * list of positions by seeded random sampling. Update pops one position per randomised interval
 * and spawns an effect there until the list is empty, after which destroy_timer takes over.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;

namespace Solvenex
{
    // ------------------------------------------------------------------ \\
    // class CrystalWallCtrl
    //

    public class CrystalWallCtrl : ExtraObjInNet
    {
        public GameObject crystal_prefab;

        public int crystal_num;
        public int area_angle_half;
        public float area_min_dist;
        public float area_max_dist;
        public float crystal_min_interval;

        public float cast_interval;

        public float atk_damage_factor;

        private float cast_timer;

        private bool isOver;

        private int atk_damage;

        private List<Vector3> crystal_pos_list;

        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            cast_timer = 0.05f;

            //攻击力
            if (owner_net != null)
            {
                HeroBase petrolerFather = owner_net.GetComponent<HeroBase>();

                if (petrolerFather != null)
                {
                    // If owner_net exists without a HeroBase, atk_damage stays 0; otherwise attack
                    // 40 with a factor of 0.5 gives 20.
                    atk_damage = (int)(petrolerFather.propertiesInspector.attack * atk_damage_factor);
                }
            }
            else
            {
                // With no owner a base attack of 30 is used, so a factor of 0.5 gives 15.
                atk_damage = (int)(((float)30) * atk_damage_factor);
            }

            Random.InitState(m_seed);
            setupCrystalPosList();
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
            if (cast_timer < 0f)
            {
                Random.InitState(m_seed);
                m_seed ++;
                // Each gap is jittered between 0.8 and 1.2 times cast_interval, so an interval of
                // 0.5 gives gaps of 0.4 to 0.6 seconds.
                cast_timer = Random.Range(0.8f, 1.2f) * cast_interval;

                Vector3 pos = crystal_pos_list[0];
                crystal_pos_list.RemoveAt(0);

                RpcCastCrystal(pos);

                if (crystal_pos_list.Count == 0)
                {
                    isOver = true;
                    destroy_timer = 1f;
                }
            }
        }

        private void RpcCastCrystal(Vector3 cast_pos)
        {
            GameObject crystal = ddSystem.effectsMgr.getEffectByName(crystal_prefab.name);
            crystal.transform.position = cast_pos;
            crystal.GetComponent<Entity>().changeDir(getDir());

            DamageInfo crystalDamageInfo = crystal.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

            // The tag comes from this object's own damageInfo, not from the owner, and damage is
            // the precomputed atk_damage.
            crystalDamageInfo.tag = damageInfo.tag;

            crystalDamageInfo.damage = atk_damage;
            crystalDamageInfo.attacker_team_type = team_type;
        }

        private void setupCrystalPosList()
        {
            Random.InitState(m_seed);

            crystal_pos_list = new List<Vector3>();

            int damps = getDir();
            Vector3 positionZero = transform.position;
            // The first crystal is always placed straight ahead at area_min_dist, slightly below
            // this object.
            positionZero.y -= 0.05f;

            Vector3 pos1 = positionZero;
            pos1.x += damps * area_min_dist;
            crystal_pos_list.Add(pos1);

            int mistake_counter = 0;

            int b = 1;
            // b picks whether the next accepted crystal goes above or below the centre line; it
            // flips after each acceptance, so crystals alternate sides.
            if(Random.Range(0, 2) == 0)
            {
                b = -1;
            }
            while(true)
            {
                float dist = Random.Range(area_min_dist, area_max_dist);

                // The int overload excludes the upper bound, so angles are whole degrees from 0 to
                // area_angle_half - 1. For dist 2, angle 30, direction -1 and b = 1 the offset is
                // about (-1.73, 1).
                float angle = Random.Range(0, area_angle_half);

                Vector3 newPos = positionZero;
                newPos.x += damps * dist * Mathf.Cos(angle * Mathf.Deg2Rad);
                newPos.y += b * dist * Mathf.Sin(angle * Mathf.Deg2Rad);

                bool isValid = true;
                // A candidate is rejected if it sits more than 0.5 above the stage's up_ground_y,
                // or if it is closer than crystal_min_interval to any crystal already placed.
                if (newPos.y > ddSystem.stageCtrl.cur_stage.up_ground_y + 0.5f)
                {
                    isValid = false;
                }
                else
                {
                    for(int i = 0; i < crystal_pos_list.Count; i++)
                    {
                        if (MyMath.Distance(newPos, crystal_pos_list[i]) < crystal_min_interval)
                        {
                            isValid = false;
                            break;
                        }
                    }
                }

                if (isValid)
                {
                    b *= -1;
                    crystal_pos_list.Add(newPos);

                    if (crystal_pos_list.Count >= crystal_num)
                    {
                        break;
                    }
                }

                // Every attempt counts whether accepted or not, so sampling stops after 51 tries
                // and the list can hold fewer than crystal_num entries. The count is checked only
                // after an add, so a crystal_num of 1 still yields two positions when a candidate
                // is accepted.
                mistake_counter++;
                if (mistake_counter > 50)
                {
                    break;
                }
            }
        }
    }
}
