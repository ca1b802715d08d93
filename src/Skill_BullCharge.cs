/*
 * Fires repeated volleys of arcing fireballs from the owner hero. Update emits one volley every
 * 0.1 seconds until fireBallCastCount volleys are out. Each volley holds three fireballs with
 * seeded random direction, speed and gravity. BornFireBall spawns each fireball locally, sets its
 * damage and flight, and hooks its explosion to spawn a burning ignition patch.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_BullCharge : ExtraObjInNet
    {
        public GameObject fireBallPrefab;
        public GameObject ignitionPrefab;
        public float ignitionTime;
        public float fireBallDmgFactor;
        public float ignitionDmgFactor;
        public int fireBallCastCount;

        private float _timer;
        private int _castCount;
        /// <summary>
        /// Elapsed time at which the next volley is due; it starts at 0.1 and steps by 0.1.
        /// </summary>
        private float _nextFireBallTime;



        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            _nextFireBallTime = 0.1f;

            destroy_timer = 1;
        }

        protected override void Update()
        {
            base.Update();
            _timer += Time.deltaTime;

            // With fireBallCastCount 5, volleys go out at 0.1, 0.2, up to 0.5 seconds, for 15
            // fireballs in all.
            if (_timer < _nextFireBallTime || _castCount >= fireBallCastCount)
                return;
            if (OwnerHero == null)
                return;
            // Reseeding from m_seed makes the draws repeatable for a given seed, and the seed then
            // moves on so the next volley differs.
            Random.InitState(m_seed);
            m_seed += Random.Range(0, 100);

            for (int i = 0; i < 3; i++)
            {
                var angle = Random.Range(0f, 2 * Mathf.PI);
                // The cosine is scaled by 4 so directions lean horizontal: angle π/4 gives (2.83,
                // 0.71), about (0.97, 0.24) after normalizing.
                Vector3 tmpDir = new Vector3(4 * Mathf.Cos(angle), Mathf.Sin(angle));
                // x is forced to the side opposite the hero's facing sign.
                tmpDir.x = -Mathf.Abs(tmpDir.x) * OwnerHero.getDir();

                BornFireBall(OwnerHero.transform.position, tmpDir.normalized, Random.Range(0.6f, 2.5f), 2, Random.Range(15f, 20f));
            }
            _nextFireBallTime += 0.1f;
            _castCount += 1;
        }

        private void BornFireBall(Vector3 pos, Vector2 dir, float speed, float height, float g)
        {
            if (fireBallPrefab == null)
                return;
            var effect = Instantiate(fireBallPrefab);
            effect.transform.position = pos;
            effect.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            // The speed sign chooses facing; the speeds passed here are positive, so fireballs
            // face 1.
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
            // Only the master client marks the bullet as the server copy.
            bullet_anim.isServerObj = PhotonNetwork.isMasterClient;
            effect.AddComponent<FadeInObj>();
            effect.GetComponent<FadeInObj>().fade_time = 0.3f;
            // On explosion an ignition patch spawns where the bullet is. Its damage is the hero's
            // attack at that moment times ignitionDmgFactor, with no hardness or knockback.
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
