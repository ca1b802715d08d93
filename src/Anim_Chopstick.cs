/*
 * A chopstick projectile whose motion is chosen by the animator's current state. In "flying" it
 * moves, homing or straight, until fly_Dist and then plays "fall". In "fall" it keeps moving,
 * optionally easing its body down to fallGround_height, and "hit" does nothing. Each attack hit
 * may, with a 23% chance, mark it as carrying a dumpling and show dumpling_sprite. When it later
 * strikes a wall head-on, it spawns a supply dumpling one frame-end later, plays "hit" and
 * positions an impact effect from its damage info at the wall.
 */
using System.Collections;
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class Anim_Chopstick : FlyingObj
    {
        /// <summary>
        /// Enables the body's descent toward fallGround_height during the first fallGround_time
        /// seconds of the fall animation.
        /// </summary>
        public bool isFallGround = false;
        public float fallGround_height = 0;
        public float fallGround_time = 0.17f;

        public GameObject dumpling_sprite;
        /// <summary>
        /// Set by a successful 23% roll and cleared once the dumpling has spawned, so each roll
        /// yields at most one dumpling.
        /// </summary>
        private bool is_stewDumpling;

        public GameObject dumplingObj;

        protected override void Start()
        {
            base.Start();
            is_stewDumpling = false;
        }

        protected override void Update()
        {
            base.Update();

            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            // Compares full-path hashes, so the states must live on the "Base Layer" with these
            // exact names.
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
                // Starts the fall only when not mid-transition and not flagged as hit.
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

                    // Same exponential easing as the boomerang fall; movement continues only
                    // during this window.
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
        }

        public override void SetFlyDir(float angle)
        {
            base.SetFlyDir(angle);

            startPos = transform.localPosition;
            // Speed scales with range as (fly_Dist - 5)/5 + 1, which equals fly_Dist/5; a range of
            // 10 doubles speed and a range of 5 leaves it unchanged.
            speed *= (fly_Dist - 5f) / 5f + 1f;
        }

        protected override void attackCollided()
        {
            base.attackCollided();
            if (null != animator)
            {
                if (!is_stewDumpling)
                {
                    float chance = 0.23f;
                    // Rolls only while not already carrying, so once set the flag holds until the
                    // dumpling is spawned.
                    is_stewDumpling = UnityEngine.Random.value < chance ? true : false;
                    if (is_stewDumpling)
                    {
                        dumpling_sprite.SetActive(true);
                    }
                }
                // Clears isHit after each hit so the range check in Update keeps running and the
                // chopstick flies on.
                isHit = false;

            }
        }

        protected override void collideWall(DIR collide_dir)
        {
            // Fetches animator and ddSystem on demand so this method works even if they are not
            // yet assigned.
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }

            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }

            base.collideWall(collide_dir);
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

            // Ignores walls once the fall animation is past its halfway point.
            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.fall") && stateInfo.normalizedTime > .5f)
            {
                return;
            }

            if (null != animator)
            {
                // Counts as head-on only for side walls, or for top and bottom walls when moving
                // into them; a glancing contact just clears isHit.
                if (collide_dir == DIR.LEFT || collide_dir == DIR.RIGHT || (collide_dir == DIR.UP && speed_vec.y > 0) || (collide_dir == DIR.DOWN && speed_vec.y < 0))
                {
                    if (is_stewDumpling)
                    {
                        BornDumpling();
                    }

                    animator.CrossFade("hit", 0.1f);
                    // Local lookup that shadows the noumenon field.
                    Transform noumenon = transform.Find("noumenon");
                    DamageInfo damage_info = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                    // The impact effect is picked by name from the damage info's attack_effect;
                    // nothing is placed if the manager returns null.
                    GameObject effect_obj = ddSystem.effectsMgr.getEffectByName(damage_info.attack_effect);
                    if (effect_obj != null)
                    {
                        Vector3 pos = Vector3.zero;
                        pos.x = transform.position.x;
                        // Shifts the effect 0.5 toward the wall that was hit.
                        if (collide_dir == DIR.LEFT)
                        {
                            pos.x -= 0.5f;
                        }
                        else if (collide_dir == DIR.RIGHT)
                        {
                            pos.x += 0.5f;
                        }
                        pos.y = transform.position.y;
                        effect_obj.transform.position = pos;
                        effect_obj.GetComponent<Entity>().changeDir(m_ent.getDir());
                        Vector3 sub_pos = pos;
                        // Children get the body's height while the effect root stays at ground
                        // level, matching the raised-body layout of the projectile.
                        sub_pos.y = noumenon.position.y;

                        for (int i = 0; i < effect_obj.transform.childCount; ++i)
                        {
                            Transform child_trans = effect_obj.transform.GetChild(i);
                            child_trans.position = sub_pos;

                        }
                    }
                }
                else
                {
                    isHit = false;
                }
            }
        }

        protected virtual void arrowFall()
        {
            animator.Play("fall", 0, 0f);
        }

        [DoNotRename]
        private void BornDumpling()
        {
            // Guard so only a chopstick that is carrying a dumpling can spawn one.
            if (!is_stewDumpling)
                return;
            StartCoroutine(BornDumpling_Process());
        }

        private IEnumerator BornDumpling_Process()
        {
            // Waits for end of frame, then drops the dumpling 0.2 below the projectile.
            yield return new WaitForEndOfFrame();
            Vector3 born_pos = transform.position;
            born_pos.y -= 0.2f;
            ddSystem.itemDropSys.supply_dropSys.GetSupplyDumpling(born_pos);
            is_stewDumpling = false;
        }
    }
}
