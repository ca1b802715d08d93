/*
 * Skill object that rains arrows on an area in front of its caster. On init it seeds
 * UnityEngine.Random with m_seed, picks up to arrow_num landing points inside a flattened circle,
 * and fixes the damage from the owner's attack. Update then instantiates one falling-arrow prefab
 * per point, after a first 0.5-second delay and a seeded 0.01 to 0.1 seconds between arrows. Each
 * arrow gets this object's damage tag, damage and team. Once the list is empty the object marks
 * itself over and sets a 1-second destroy timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Volley:ExtraObjInNet
    {
        public GameObject fall_arrow_prefab;
        /// <summary>
        /// Compared against the point count as a float; the point search may stop with fewer points
        /// than this.
        /// </summary>
        public float arrow_num;
        /// <summary>
        /// Horizontal distance from this object to the circle centre, mirrored by facing.
        /// </summary>
        public float center_x;
        public float radius;
        public float damage_factor;

        private List<Vector3> arrow_pos_list;
        private float cast_timer;
        private bool isOver;
        private int atk_damage;

        /// <summary>
        /// Minimum spacing between two accepted landing points.
        /// </summary>
        private float arrow_min_dist = 0.4f;

        protected override void Start() 
        {
            base.Start();
        }

        protected override void InitExtraObj() 
        {
            base.InitExtraObj();

            // Seeding before setupArrowPosList makes the chosen points depend only on m_seed and
            // this object's position and facing.
            UnityEngine.Random.InitState(this.m_seed);
            setupArrowPosList();
            cast_timer = 0.5f;

            // Computed once at init and truncated, so later changes to the owner's attack do not
            // reach arrows still queued.
            atk_damage = (int)(owner_net.GetComponent<Creature>().propertiesInspector.attack * this.damage_factor);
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
                // Reseeding with m_seed and then incrementing it fixes each interval by the seed
                // sequence: s, s+1, s+2 and so on for successive arrows.
                UnityEngine.Random.InitState(this.m_seed);
                m_seed++;
                cast_timer = UnityEngine.Random.Range(0.01f, 0.1f);
                // The list is checked both before and after removal, so an empty list ends the
                // volley either at once or right after the last arrow.
                if (arrow_pos_list.Count == 0)
                {
                    isOver = true;
                    destroy_timer = 1f;
                    return;
                }
                Vector3 pos = arrow_pos_list[0];
                OnEventCastArrow(pos);
                // Remove deletes the first equal vector, which here is the one at index 0.
                arrow_pos_list.Remove(pos);
                if (arrow_pos_list.Count == 0)
                {
                    isOver = true;
                    destroy_timer = 1f;
                    return;
                }
            }
        }

        private void OnEventCastArrow(Vector3 pos)
        {
            GameObject anim_gb = UnityEngine.Object.Instantiate(fall_arrow_prefab);
            anim_gb.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            anim_gb.transform.position = pos;
            anim_gb.GetComponent<Entity>().changeDir(getDir());
            DamageInfo damage = anim_gb.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Each spawned arrow takes its tag, damage and team from this skill.
            damage.tag = this.damageInfo.tag;
            damage.damage = this.atk_damage;
            damage.attacker_team_type = this.team_type;
        }

        private void setupArrowPosList()
        {
            arrow_pos_list = new List<Vector3>();
            int dir = getDir();

            int offset_x_dir = 1;
            if(UnityEngine.Random.Range(0,2) == 0)
            {
                offset_x_dir = -1;
            }
            int cast_fail_times = 0;
            Vector3 center_offset = transform.position;
            center_offset.x += center_x * dir;
            while (true)
            {
                Vector2 offset = UnityEngine.Random.insideUnitCircle;
                offset *= radius;
                // Halving y squashes the circle into an ellipse twice as wide as tall: radius 2
                // gives up to 2 units sideways and 1 unit up or down.
                offset.y *= 0.5f;
                Vector3 point = center_offset + (Vector3)offset;
                bool isFitRule = true;
                // Points more than 0.5 above the stage's up_ground_y are rejected.
                if (point.y > ddSystem.stageCtrl.cur_stage.up_ground_y + 0.5f)
                {
                    isFitRule = false;
                }
                else
                {
                    for (int i = 0; i < arrow_pos_list.Count; i++)
                    {
                        // A point closer than arrow_min_dist to any accepted point is rejected.
                        if (MyMath.Distance(point, arrow_pos_list[i]) < arrow_min_dist)
                        {
                            isFitRule = false;
                            break;
                        }
                    }
                }
                

                if (isFitRule)
                {
                    offset_x_dir *= -1;
                    arrow_pos_list.Add(point);
                    if (arrow_pos_list.Count >= arrow_num)
                    {
                        break;
                    }
                }
                // Every pass counts, accepted or not, so at most 51 candidates are tried. If the
                // ellipse is too small for arrow_num points at 0.4 spacing, fewer arrows fall.
                cast_fail_times ++;
                if(cast_fail_times > 50)
                {
                    break;
                }
            }

        }
    }
}
