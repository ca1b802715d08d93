/*
 * Rains holy arrows for duration seconds, using damage fixed at init. Each time cast_timer runs
 * out, it reseeds Unity's random generator from m_seed, then aims at a random discovered monster
 * within 8 units. If there is none, it aims at a hero of another team, firing with a random
 * facing. With no target, an arrow drops at a random point within 3 units horizontally and 1.5
 * vertically of the owner. Arrows go under the stage's temporary objects layer and carry this
 * object's damage tag and team.
 */
using System;
using UnityEngine;

namespace Solvenex
{
    public class Skill_HolyArrowFall : ExtraObjInNet
    {
        public float duration;
        public float atk_damage_factor;

        public GameObject holyArrow_prefab;

        float duration_timer;
        float cast_timer; //射箭统计时间
        int atk_damage;//攻击力

        bool isOver;



        protected override void Start ()
        {
            base.Start ();
        }

        protected override void InitExtraObj ()
        {
            base.InitExtraObj ();
            cast_timer = 0.2f; //一开始就射箭

            var creature = owner_net.GetComponent<Creature> ();


            // The cast truncates: attack 33 with a factor of 1.5 gives 49.
            atk_damage = (int)(creature.propertiesInspector.attack * atk_damage_factor);

        }

        protected override void Update ()
        {
            base.Update ();
            if (!IsInitOver) {
                return;
            }
            if (isOver) {
                return;
            }

            duration_timer += Time.deltaTime;

            // Setting isOver does not return, so the frame that passes duration can still fire one
            // last arrow.
            if (duration_timer > duration) {
                isOver = true;
                destroy_timer = 1f;//等待一定时间，消失
            }

            cast_timer -= Time.deltaTime;

            if (cast_timer < 0) {
                // Reseeding from an incrementing counter makes each volley's choices follow the
                // seed sequence rather than the shared random state.
                UnityEngine.Random.InitState (m_seed); //初始化随机数种子
                m_seed++;

                var tra = MyAI.getRandomTransformDiscovered (ddSystem.stageCtrl.cur_stage.monster_layer, owner_net.transform, 8f);
                if (tra == null) {
                    tra = MyAI.getRandomTransformDiscoveredWithOtherTeam (ddSystem.stageCtrl.cur_stage.hero_layer, owner_net.transform, 8f, team_type);
                }

                if (tra != null) {
                    cast_timer = UnityEngine.Random.Range (0.1f, 1f);
                    var dir_ex = 1;
                    if (UnityEngine.Random.Range (0, 2) == 0) {
                        dir_ex = -1;
                    }
                    OnEventCastArrow (tra.position, dir_ex);
                } else {
                    cast_timer = UnityEngine.Random.Range (0.1f, 0.8f);
                    var pos = owner_net.transform.position;
                    pos.x += UnityEngine.Random.Range (-3f, 3f);
                    pos.y += UnityEngine.Random.Range (-1.5f, 1.5f);
                    OnEventCastArrow (pos);

                }


            }
        }


        void OnEventCastArrow (Vector3 pos, int dir = 1)
        {
            pos.y -= 0.01f;
            var arrow = Instantiate (holyArrow_prefab);
            arrow.transform.position = pos;
            arrow.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            arrow.GetComponent<Entity> ().changeDir (dir);

            var dmg_object = arrow.transform.Find ("noumenon/damageObject");
            var info = dmg_object.GetComponent<DamageInfo> ();
            info.damage = atk_damage;
            info.tag = this.transform.Find ("noumenon/damageObject").tag;
            info.attacker_team_type = team_type;
        }

    }
}
