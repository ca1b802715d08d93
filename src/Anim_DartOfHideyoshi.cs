/*
 * A dart whose motion is chosen by the animator state, as in the chopstick: moving while "flying"
 * or "fall", with optional easing to fallGround_height. It ignores walls and destroys itself after
 * 5 seconds. On each attack hit it plays "hit", spawns hitEffect under the stage temp layer and
 * attaches a Freezing debuff to its own damage info. It then gives the effect the same damage and
 * a damage tag chosen by whether the owner's name contains "character".
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_DartOfHideyoshi : FlyingObj
    {
        public bool isFallGround = false;
        public float fallGround_height = 0;
        public float fallGround_time = 0.17f;

        public GameObject hitEffect;

        /// <summary>
        /// Lifetime in seconds, counted in Update whatever the animator state.
        /// </summary>
        private float duration = 5f;
        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();

            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.flying"))
            {
                if (isFollowing)
                {
                    FollowingFlying();
                }
                else
                {
                    NormalFlying();
                }

                float dsit = MyMath.Distance(startPos, transform.localPosition);
                if (dsit >= fly_Dist && !animator.IsInTransition(0) && !isHit)
                {
                    arrowFall();
                }
            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.hit"))
            {

            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.fall"))
            {
                if (isFallGround)
                {
                    float now_vec = stateInfo.normalizedTime;

                    // Exponential easing toward fallGround_height during the first fallGround_time
                    // seconds of the fall animation.
                    if (now_vec * stateInfo.length < fallGround_time)
                    {
                        Vector3 temp = noumenon.localPosition;
                        temp.y = temp.y - (temp.y - fallGround_height) * (Time.deltaTime / fallGround_time);
                        noumenon.localPosition = temp;

                        if (isFollowing)
                        {
                            FollowingFlying();
                        }
                        else
                        {
                            NormalFlying();
                        }
                    }
                }
                else
                {
                    if (isFollowing)
                    {
                        FollowingFlying();
                    }
                    else
                    {
                        NormalFlying();
                    }
                }
            }

            // Counts down while duration is non-negative; destruction happens on the first frame
            // after it drops below zero.
            if (duration >= 0)
            {
                duration -= Time.deltaTime;
                return;
            }
            GetComponent<Entity>().DestorySelf();
        }

        public override void SetFlyDir(float angle)
        {
            base.SetFlyDir(angle);

            startPos = transform.localPosition;
            // Speed scales as fly_Dist/5, as in the chopstick: range 10 doubles it.
            speed *= (fly_Dist - 5f) / 5f + 1f;
        }

        protected override void attackCollided()
        {
            base.attackCollided();
            if (null != animator)
            {
                animator.Play("hit");
                GameObject sonEffect = GameObject.Instantiate(hitEffect, ddSystem.stageCtrl.cur_stage.temp_objs_layer);
                sonEffect.transform.position = transform.position;

                DamageInfo arrow_damage_info = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                // Replaces the dart's own debuff with a Freezing debuff built by
                // GetDebuffInfoByType.
                arrow_damage_info.debuff_obj = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Freezing, 0, 5f, 4f);
                DamageInfo fireDamageInfo = sonEffect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                fireDamageInfo.damage = arrow_damage_info.damage;
                // An owner whose name contains "character" gets "mDamage_collider"; any other
                // owner gets "eDamage_collider".
                if (owner != null && GetOwner().name.Contains("character"))
                {
                    fireDamageInfo.transform.tag = "mDamage_collider";
                }
                else
                {
                    fireDamageInfo.transform.tag = "eDamage_collider";
                }
            }
        }

        /// <summary>
        /// Empty override: wall contact neither calls base collideWall nor changes motion here.
        /// </summary>
        protected override void collideWall(DIR collide_dir)
        {
        }

        protected virtual void arrowFall()
        {
        }
    }
}
