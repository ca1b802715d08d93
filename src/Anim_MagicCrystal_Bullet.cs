/*
 * Fires a crystal that arcs from born_height down past its target, carrying a debuff sized by its
 * own damage. Start attaches the debuff and aims a 3D velocity. Update moves the crystal while the
 * animator is in born or flying. Touching the ground, an attack target or a wall switches to the
 * hit state. A target hit also widens the damage area.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_MagicCrystal_Bullet : FlyingObj
    {
        public Debuff.DebuffType debuffType;
        public ParticleSystem fly_particleSystem;
        public ParticleSystem explode_partivleSystem;

        public Light lightCast;
        private float lightCast_height;

        [System.NonSerialized]
        public float born_height = 2.1f;
        private float lightCast_intensity = 3.0f;
        /// <summary>
        /// Nonzero, so the flight line passes this high above the target and meets the ground
        /// beyond it.
        /// </summary>
        private float aim_height = 0.5f;

        private float expload_damage_width_add = 0.3f;
        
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

            DamageInfo damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Debuff level is damage / 5 + 1 in integer math; for example, damage 23 gives 4 + 1 =
            // 5. If no debuff info is returned for the type, the DamageInfo keeps its existing
            // debuff_obj.
            Debuff.DebuffInfo debufInfo = Debuff.DebuffInfo.GetDebuffInfoByType(debuffType, damageInfo.damage / 5 + 1);
            if (debufInfo != null)
            {
                damageInfo.debuff_obj = debufInfo;
            }

            if (lightCast != null)
                lightCast_height = lightCast.transform.localPosition.y + noumenon.localPosition.y;

            Vector3 pos = noumenon.localPosition;
            pos.y = born_height;
            noumenon.localPosition = pos;

            float Length = MyMath.Distance(transform.position, attack_pos);
            float angle = Mathf.Atan2(born_height - aim_height, Length);
            float vspeed = born_height / Mathf.Tan(angle);
            Vector3 v1 = new Vector3(transform.position.x + (attack_pos.x - transform.position.x) * (vspeed / Length), transform.position.y + (attack_pos.y - transform.position.y) * (vspeed / Length), 0);
            Vector3 v2 = new Vector3(transform.position.x, transform.position.y, born_height);
            speed_vec = (v1 - v2).normalized * speed;
        }

        protected override void Update()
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
            // Only the size of the z step is used, so noumenon always moves down.
            pos3.y -= Mathf.Abs(dis.z);
            noumenon.localPosition = pos3;

            if (lightCast != null)
            {
                // Intensity rises from 0 at born_height to lightCast_intensity at the ground; for
                // example, height 1.05 gives 1.5.
                lightCast.intensity = (float)lightCast_intensity * (born_height - pos3.y) / born_height;

                Vector3 lightPos = lightCast.transform.localPosition;
                lightPos.y = lightCast_height - pos3.y;
                lightCast.transform.localPosition = lightPos;
            }

            // Unlike the demon orb, landing only plays hit and spawns no separate effect.
            if (pos3.y <= 0.1f)
            {
                animator.Play("hit");
            }
        }

        protected override void attackCollided()
        {
            base.attackCollided();
            if (null != animator)
            {
                animator.CrossFade("hit", 0.1f);
                DamageInfo excuterInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                // Adds 0.3 to the damage width on each call, so repeated collisions keep widening
                // it.
                excuterInfo.damage_width += expload_damage_width_add;
            }
        }

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);
            if (null != animator)
            {
                var stateInfo =animator.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.fullPathHash != Animator.StringToHash("Base Layer.hit") && stateInfo.fullPathHash != Animator.StringToHash("Base Layer.fall") )
                    animator.CrossFade("hit", 0.1f);
            }
        }
    }
}
