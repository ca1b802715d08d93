/*
 * Bursts rings of fireballs in front of the owner hero when the skill object initialises. Three
 * rings of 3, 6 and 9 fireballs share one seeded random rotation. Each angle is turned into a
 * direction and passed to one spawning routine, which sets damage and flight and hooks an ignition
 * patch to each explosion.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_BullExplosive : ExtraObjInNet
    {
        public GameObject fireBallPrefab;
        public GameObject ignitionPrefab;
        public float ignitionTime;
        public float fireBallDmgFactor;
        public float ignitionDmgFactor;

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            destroy_timer = 1;

            if (OwnerHero == null)
                return;
            var pos = OwnerHero.transform.position;
            // The burst centre sits 0.9 units ahead in the hero's facing direction.
            pos.x += OwnerHero.getDir() * 0.9f;

            // Seeding from m_seed gives the same ring rotation for a given seed.
            Random.InitState(m_seed);
            var dirAngle = Random.Range(0.0f, 180.0f);

            // The inner ring has 3 balls at 120° steps, slow (speed 0.5) and heavy (gravity 25).
            // The middle ring has 6 at 60° steps with speed 2 and gravity 20. The outer ring has 9
            // at 40° steps with speed 2.5 and gravity 15, for 18 in total. With an offset of 30°,
            // the inner ring flies at 30°, 150° and 270°.
            for (int i = 0; i < 3; i++)
            {
                BornFireBall(pos, dirAngle + 120 * i, 0.5f, 2, 25);
            }
            for (int i = 0; i < 6; ++i)
            {
                BornFireBall(pos, dirAngle + 60 * i, 2, 2, 20);
            }
            for (int i = 0; i < 9; ++i)
            {
                BornFireBall(pos, dirAngle + 40 * i, 2.5f, 2, 15);
            }
        }

        private void BornFireBall(Vector3 pos, float angle, float speed, float height, float g)
        {
            // Converts degrees to radians, so 90 becomes π/2 and gives direction (0, 1); the
            // vector already has length 1.
            angle = angle / 180f * Mathf.PI;
            Vector2 tmpDir = Vector2.zero;
            tmpDir.x = Mathf.Cos(angle);
            tmpDir.y = Mathf.Sin(angle);

            BornFireBall(pos, tmpDir.normalized, speed, height, g);
        }

        private void BornFireBall(Vector3 pos, Vector2 dir, float speed, float height, float g)
        {
            if (fireBallPrefab == null)
                return;
            var effect = Instantiate(fireBallPrefab);
            effect.transform.position = pos;
            effect.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            if (speed > 0)
            {
                effect.GetComponent<Entity>().changeDir(1);
            }
            else
            {
                effect.GetComponent<Entity>().changeDir(-1);
            }
            var damageInfo = effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.tag = "mDamage_collider";
            damageInfo.damage = (int)(OwnerHero.propertiesInspector.attack * fireBallDmgFactor);
            var bullet_anim = effect.GetComponent<Anim_Throwing_Bullet>();
            bullet_anim.move_dir = dir;
            bullet_anim.speed = speed;
            bullet_anim.init_height = height;
            bullet_anim.gravity_a = g;
            // Only on the master client is the bullet flagged as the server copy.
            bullet_anim.isServerObj = PhotonNetwork.isMasterClient;
            effect.AddComponent<FadeInObj>();
            effect.GetComponent<FadeInObj>().fade_time = 0.3f;
            // Ignition damage is read from the hero's attack when the bullet explodes, not when it
            // is fired.
            bullet_anim.onExplode += () =>
            {
                var ignition = Instantiate(ignitionPrefab);
                ignition.transform.position = bullet_anim.transform.position;
                ignition.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                var damageInfo2 = ignition.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                damageInfo2.tag = "mDamage_collider";
                damageInfo2.damage = (int)(OwnerHero.propertiesInspector.attack * ignitionDmgFactor);
                damageInfo2.hard_value = 0;
                damageInfo2.back_dis = 0.0f;
                var delayAnim = ignition.GetComponent<DelayAnimationTransition>();
                if (delayAnim != null)
                    delayAnim.delayTime = ignitionTime;
            };
        }
    }
}
