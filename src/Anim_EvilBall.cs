/*
 * An orb that flies out, switches to "floating", and then returns to its owner. On the way back it
 * leaves explosions spaced cast_explosion_interval apart. It destroys itself within 0.2 of the
 * owner, or at once if the owner is gone. A side-wall hit also starts the return. isOver stops all
 * further updates once destruction has been requested.
 */
using OPS.Obfuscator.Attribute;
using System.Collections;
using UnityEngine;

namespace Solvenex
{
    public class Anim_EvilBall : FlyingObj
    {
        /// <summary>
        /// Distance the returning orb must travel between explosions.
        /// </summary>
        public float cast_explosion_interval;
        public GameObject explosion_prefab;

        /// <summary>
        /// Starts at Vector3.zero, so the first explosion fires once the orb is more than the
        /// interval from the origin.
        /// </summary>
        private Vector3 last_cast_pos;

        private bool isFlyBack;
        private bool isOver;
        /// <summary>
        /// Holds the real speed while it is zeroed for the pause in the floating state.
        /// </summary>
        private float speed_temp;

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
            if (isOver)
            {
                return;
            }

            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.flying"))
            {
                NormalFlying();

                float dsit = MyMath.DistanceYHalf(startPos, transform.position);

                // Leaving range switches to floating and turns on the return at the same time.
                if (dsit > fly_Dist)
                {
                    animator.Play("floating");
                    isFlyBack = true;
                }
            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.floating"))
            {
                if (!isFlyBack)
                {
                    NormalFlying();
                    float dsit = MyMath.DistanceYHalf(startPos, transform.position);
                    // Pauses by zeroing speed and restores it after 0.35 s; the speed != 0 check
                    // stops a second coroutine from starting during the pause.
                    if (dsit > fly_Dist && speed != 0)
                    {
                        speed_temp = speed;
                        speed = 0;
                        StartCoroutine(DelayFlyBack());
                    }
                }
                else
                {
                    if (owner != null)
                    {
                        // Re-aims at the owner every frame at the current speed, so it follows a
                        // moving owner.
                        Vector2 flyVec = owner.transform.position - transform.position;
                        flyVec = flyVec.normalized * speed;
                        flyVec *= Time.deltaTime;
                        Vector3 ltp = transform.position;
                        ltp.x += flyVec.x;
                        ltp.y += flyVec.y;
                        transform.position = ltp;

                        // Flips facing when the step points against it.
                        if (flyVec.x * m_ent.getDir() < 0)
                        {
                            m_ent.changeDir(- m_ent.getDir());
                        }

                        // Drops an explosion each time it has moved more than the interval since
                        // the last one.
                        if (MyMath.DistanceYHalf(last_cast_pos, transform.position) > cast_explosion_interval)
                        {
                            CastExplosion();
                        }

                        float dsit = MyMath.DistanceYHalf(owner.transform.position, transform.position);
                        // Arrival within 0.2 ends the orb.
                        if (dsit < 0.2f)
                        {
                            isOver = true;
                            m_ent.DestorySelf();
                        }
                    }
                    else
                    {
                        isOver = true;
                        m_ent.DestorySelf();
                    }
                }
            }
        }

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);

            // Only left and right walls send it back; top and bottom are left to the base
            // handling.
            if (collide_dir == DIR.LEFT || collide_dir == DIR.RIGHT)
            {
                isFlyBack = true;
            }
        }

        private void CastExplosion()
        {
            // Fetches the explosion from the effects manager by the prefab's name.
            GameObject explosion = ddSystem.effectsMgr.getEffectByName(explosion_prefab.name);
            explosion.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            explosion.transform.position = this.transform.position;

            DamageInfo explosion_paramater = explosion.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            DamageInfo backup_damage_object = this.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Explosions deal 70% of the orb's damage, truncated: 20 gives 14.
            explosion_paramater.damage = (int)(backup_damage_object.damage * 0.7f);
            explosion_paramater.tag = backup_damage_object.tag;
            // Team type is copied only when the owner has a Creature component.
            Creature creature = owner.GetComponent<Creature>();
            if (creature != null)
            {
                explosion_paramater.attacker_team_type = creature.MyTeamType;
            }

            last_cast_pos = transform.position;
        }

        private IEnumerator DelayFlyBack()
        {
            yield return new WaitForSeconds(0.35f);
            speed = speed_temp;
            isFlyBack = true;
        }
    }
}
