/*
 * Flies a projectile from a raised spawn height down to the ground at the attack point, then
 * spawns a named explosion. Start aims a 3D velocity from born_height toward the ground target.
 * Update moves the object in x/y and lowers noumenon's local y, but only while the animator is in
 * the born or flying state. Reaching the ground or hitting a wall switches to the hit state.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_DemonOrb_Bullet : FlyingObj
    {
        public Debuff.DebuffType debuffType;
        public ParticleSystem fly_particleSystem;
        public ParticleSystem explode_partivleSystem;

        public Light lightCast;
        private float lightCast_height;

        /// <summary>
        /// Height above the target that the flight line passes through; at zero the line ends
        /// exactly at attack_pos.
        /// </summary>
        private float aim_height = 0.0f;
        [System.NonSerialized]
        public float born_height = 1.8f;
        private float lightCast_intensity = 3.0f;

        public string explosion_name;
        
        protected override void Start()
        {
            base.Start();

            if (null != fly_particleSystem)
            {
                fly_particleSystem.gameObject.SetActive(true);
                fly_particleSystem.Clear();
                fly_particleSystem.Play();
            }

            if (null != explode_partivleSystem)
            {
				explode_partivleSystem.gameObject.SetActive(true);
				explode_partivleSystem.Clear();
            }

            // Read before noumenon is moved to born_height, so it keeps the light's original
            // combined offset. aimFlying holds noumenon's height plus the light's local y equal to
            // this value.
            if (lightCast != null)
                lightCast_height = lightCast.transform.localPosition.y + noumenon.localPosition.y;

            Vector3 pos = noumenon.localPosition;
            pos.y = born_height;
            noumenon.localPosition = pos;

            // Pulls the target back toward the launcher by 10% of the x gap; y is unchanged. For
            // example, launcher x 0 and target x 10 gives 9.
            attack_pos.x -= (attack_pos.x - transform.position.x) * 0.1f;

            // vspeed works out to born_height * Length / (born_height - aim_height). With
            // aim_height 0 it equals Length, so v1 is the adjusted attack_pos on the ground (z 0).
            // speed_vec points from the start at born_height to v1, so its z part sets a descent
            // rate matched to the horizontal travel.
            float Length = MyMath.Distance(transform.position, attack_pos);
            float angle = Mathf.Atan2(born_height - aim_height, Length);
            float vspeed = born_height / Mathf.Tan(angle);
            Vector3 v1 = new Vector3(transform.position.x + (attack_pos.x - transform.position.x) * (vspeed / Length), transform.position.y + (attack_pos.y - transform.position.y) * (vspeed / Length), 0);
            Vector3 v2 = new Vector3(transform.position.x, transform.position.y, born_height);
            speed_vec = (v1 - v2).normalized * speed;
        }

        protected override void  Update()
        {
            base.Update();
            var stateInfo =animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.flying") || stateInfo.fullPathHash == Animator.StringToHash("Base Layer.born"))
            {
                aimFlying();
            }
        }

        private void aimFlying()
        {
            Vector3 dis = speed_vec * Time.deltaTime;

            Vector3 pos = transform.position;
            pos.x += dis.x;
            pos.y += dis.y;
            transform.position = pos;

            Vector3 pos3 = noumenon.localPosition;
            pos3.y -= Mathf.Abs(dis.z);
            noumenon.localPosition = pos3;

            if (lightCast != null)
            {
                // Light grows linearly as the orb falls, from 0 at born_height to
                // lightCast_intensity at the ground. For example, height 0.9 of 1.8 gives 3 * 0.9
                // / 1.8 = 1.5.
                lightCast.intensity = (float)lightCast_intensity * (born_height - pos3.y) / born_height;

                Vector3 lightPos = lightCast.transform.localPosition;
                lightPos.y = lightCast_height - pos3.y;
                lightCast.transform.localPosition = lightPos;
            }

            // Playing hit moves the animator out of born/flying, after which Update stops calling
            // this method.
            if (pos3.y <= 0.1f)
            {
                animator.Play("hit");
                castEvilExplosion();
            }
        }

        private void castEvilExplosion()
        {
            // Takes an effect instance by name, places it at the bullet, and copies damage and
            // collider tag from this bullet's damageObject. Both objects need a
            // noumenon/damageObject child with a DamageInfo.
            GameObject go = ddSystem.effectsMgr.getEffectByName(explosion_name);
            go.transform.position = transform.position;
            DamageInfo damageInfo = go.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            DamageInfo excuterInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.damage = excuterInfo.damage;
            damageInfo.tag = excuterInfo.tag;
            go.GetComponent<Entity>().changeDir(m_ent.getDir());
        }

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);
            if (null != animator)
            {
                var stateInfo =animator.GetCurrentAnimatorStateInfo(0);
                // Not restarted when already in hit or fall, so repeated wall contact keeps the
                // current animation.
                if (stateInfo.fullPathHash != Animator.StringToHash("Base Layer.hit") && stateInfo.fullPathHash != Animator.StringToHash("Base Layer.fall") )
                    animator.CrossFade("hit", 0.1f);
            }
        }
    }
}
