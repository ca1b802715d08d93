/*
 * Spawns a gate that fires magic bullets in random directions for gate_duration seconds.
 * InitExtraObj copies m_seed into bullet_seed. Update counts the lifetime, fires a bullet every
 * cast_interval after an initial 1.6 s delay, and slides the gate along its facing while
 * move_speed decays. CastBullet instantiates bullet_prefab, halves its speed and picks an angle
 * from a generator reseeded with bullet_seed. It copies this object's damage, tag and team onto
 * the bullet before parenting it to the stage's temp layer. When the lifetime ends, Over leaves
 * two seconds before destruction.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_Evil_Buillet_Gate : ExtraObjInNet
    {
        public GameObject bullet_prefab;
        public float gate_duration;
        public float move_speed;
        public float cast_interval;

        private float cast_timer = 1.6f;
        private float gate_duration_timer;
        private bool isOver;

        /// <summary>
        /// Seed for the next bullet; reseeding with it and then adding one makes the Nth bullet's
        /// angle depend only on the starting m_seed and N.
        /// </summary>
        private int bullet_seed;

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            bullet_seed = m_seed;
        }

        protected override void Update()
        {
            base.Update();

            if (isOver) { return; }
            gate_duration_timer += Time.deltaTime;
            if (gate_duration_timer > gate_duration)
            {
                isOver = true;
                Over();
                return;
            }

            cast_timer -= Time.deltaTime;
            if (cast_timer < 0)
            {
                cast_timer = cast_interval;
                CastBullet();
            }

            if (move_speed > 0f)
            {
                // move_speed drops by 1 per second while positive; a start of 3 moves the gate for
                // about 3 s and roughly 4.5 units along getDir.
                move_speed -= Time.deltaTime;
                var pos = transform.position;
                pos.x += move_speed * getDir() * Time.deltaTime;
                transform.position = pos;
            }
        }

        private void CastBullet()
        {
            // A gate whose object name contains this string fires nothing.
            if (gameObject.name.Contains("lilithStander_skill_door")) {
                return;
            }
            var bullet = GameObject.Instantiate(bullet_prefab);
            var dest_cmpt = bullet.GetComponent<Anim_MagicBullet>();
            // 设置子弹
            dest_cmpt.speed = dest_cmpt.speed * 0.5f;
            dest_cmpt.y_a = 0;
            dest_cmpt.follow_max_angle = 0;
            dest_cmpt.seed = bullet_seed;
            // 设置初始位置
            bullet.transform.position = transform.position;
            // 设置初始方向
            Vector3 speed_vec = Vector3.zero;
            Random.InitState(bullet_seed);
            // Integer overload: a whole-degree angle from 0 to 359.
            var angle = Random.Range(0, 360);
            speed_vec.x = Mathf.Cos(Mathf.Deg2Rad * angle) * dest_cmpt.speed;
            speed_vec.y = Mathf.Sin(Mathf.Deg2Rad * angle) * dest_cmpt.speed;
            dest_cmpt.SetSpeedVec(speed_vec);
            // Bullets with zero horizontal speed, at 90 or 270 degrees, face -1.
            if(speed_vec.x > 0)
            {
                bullet.GetComponent<Entity>().changeDir(1);
            } else {
                bullet.GetComponent<Entity>().changeDir(-1);
            }
            // 获取伤害
            var damage = bullet.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damage.damage = damageInfo.damage;
            damage.tag = damageInfo.tag;
            damage.hard_value = 7;
            damage.attacker_team_type = team_type;
            // 设置游戏对象树
            bullet.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            bullet_seed += 1;
        }

        private void Over()
        {
            destroy_timer = 2f;
        }
    }
}
