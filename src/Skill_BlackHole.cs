/*
 * A skill object that drifts forward and pulls opposing creatures toward itself while its
 * animation plays. Update moves it along its facing during the first 40% of the clip and marks it
 * over once the clip has finished. LateUpdate, between 10% and 80% of the clip, adds nearby
 * living, mobile targets to a tracked list. It then pushes each tracked creature's moveHandler
 * offsets toward the black hole, with a strength that falls with distance and is scaled by the
 * creature's speed. collideWall halts the forward drift when a wall is hit on the side it faces.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class Skill_BlackHole : ExtraObjInNet
    {
        public float move_speed;
        public float suction;
        private const float influence_range = 5f; // 影响最大距离

        private Animator skill_animator;

        private bool isOver;

        /// <summary>
        /// Parallel bookkeeping: the creatures being pulled and their transform instance IDs, which
        /// are used to skip creatures that are already tracked.
        /// </summary>
        List<Creature> influenced_creature_list = new List<Creature>();
        List<int> influenced_id_list = new List<int>();

        protected override void InitExtraObj() {
            base.InitExtraObj();

            skill_animator = GetComponent<Animator>();
        }

        protected override void Update() {
            base.Update();

            if (isOver) {
                return;
            }

            if (!this.IsInitOver) {
                return;
            }

            AnimatorStateInfo state = skill_animator.GetCurrentAnimatorStateInfo(0);
            // normalizedTime above 1 means the state has played through once; all movement and
            // pulling driven by Update stops from then on.
            if (state.normalizedTime > 1) {
                isOver = true;
                destroy_timer = 2;
                return;
            }

            // Forward drift happens only during the first 40% of the clip; the sign of getDir()
            // sets the direction.
            if (state.normalizedTime < 0.4f) {
                Vector3 pos = transform.position;
                pos.x += move_speed * getDir() * Time.deltaTime;
                transform.position = pos;
            }
        }

        void LateUpdate() {
            if(ddSystem == null) {
                return;
            }
            if(ddSystem.stageCtrl == null) {
                return;
            }
            if(ddSystem.stageCtrl.cur_stage == null
                || ddSystem.stageCtrl.cur_stage.monster_layer == null
                || ddSystem.stageCtrl.cur_stage.hero_layer == null) {
                return;
            }
            if(skill_animator == null) {
                return;
            }

            AnimatorStateInfo state = skill_animator.GetCurrentAnimatorStateInfo(0);
            if(state.normalizedTime > 0.1f && state.normalizedTime < 0.8f) {
                Transform temp_t = ddSystem.stageCtrl.cur_stage.monster_layer;
                // A player-side black hole pulls monsters, while an enemy-owned one pulls heroes.
                if (ownerType == Creature.CreatureType.Enemy) {
                    temp_t = ddSystem.stageCtrl.cur_stage.hero_layer;
                }

                for (int i = 0; i < temp_t.childCount; ++i) {
                    Transform tar_t = temp_t.GetChild(i);
                    if(tar_t == null) {
                        continue;
                    }
                    if (!tar_t.gameObject.activeSelf) {
                        continue;
                    }
                    // Creatures already tracked are not added twice; one dropped further below can
                    // be captured again on a later frame.
                    if (influenced_id_list.Contains(tar_t.GetInstanceID())) {
                        continue;
                    }
                    float dis = MyMath.DistanceYHalf(transform.position, tar_t.position);
                    // Only creatures closer than influence_range (5) by MyMath.DistanceYHalf are
                    // captured, and immobile (MoveSpeed 0) or dead ones are ignored.
                    if (dis >= influence_range) {
                        continue;
                    }
                    Creature c = tar_t.GetComponent<Creature>();
                    if(c == null) {
                        continue;
                    }
                    if (c.MoveSpeed == 0 || !c.IsAlive) {
                        continue;
                    }
                    influenced_creature_list.Add(c);
                    influenced_id_list.Add(tar_t.GetInstanceID());
                }

                Creature collide_c = null; // 碰到黑洞的生物
                for(int i = 0; i < influenced_creature_list.Count; ++i) {
                    Creature c = influenced_creature_list[i];
                    if(c == null) {
                        continue;
                    }
                    if(c.moveHandler == null) {
                        // 移动句柄为null，代表生物死亡或者眩晕之类的，就不再处理了
                        continue;
                    }
                    Transform tar_t = c.transform;
                    float dis = MyMath.DistanceYHalf(transform.position, tar_t.position);

                    // Tracked creatures keep being pulled out to a distance of 6; beyond that they
                    // are dropped, but only the last one found in a pass, with any others dropped
                    // on later frames.
                    if (dis > 6) {
                        collide_c = c;
                        // 消散移除
                        continue;
                    }
                    // 吸力公式
                    float temp_suction = (suction) * (1 - 0.5f * ((dis - .25f * 4) / 5));
                    // MoveSpeed / 2.5, clamped to 0.7..1.3, scales the pull, so MoveSpeed 5 gives
                    // 1.3 and MoveSpeed 1 gives 0.7; faster creatures are pulled harder.
                    float move_speed_factor = c.MoveSpeed / 2.5f;
                    if(move_speed_factor > 1.3f) {
                        move_speed_factor = 1.3f;
                    }else if(move_speed_factor < 0.7f) {
                        move_speed_factor = 0.7f;
                    }
                    temp_suction *= move_speed_factor;

                    // Unit direction from the creature to the black hole; the offsets are added to
                    // every frame, not set.
                    Vector2 suc_dir = (transform.position - tar_t.position).normalized;
                    c.moveHandler.offset_x += suc_dir.x * temp_suction;
                    c.moveHandler.offset_y += suc_dir.y * temp_suction;
                }
                if(collide_c != null) {
                    influenced_creature_list.Remove(collide_c);
                    influenced_id_list.Remove(collide_c.transform.GetInstanceID());
                }
            }
        }

        // 碰撞到墙壁时
        private void collideWall(DIR dir) {
            // Forward drift stops for good once a wall is met on the side it is heading toward; a
            // wall behind it is ignored.
            if (dir == DIR.RIGHT && this.getDir() > 0) {
                move_speed = 0;
            }else if(dir == DIR.LEFT && this.getDir() < 0) {
                move_speed = 0;
            }
        }
    }
}
