/*
 * Holds a rock in its born state until the owning hero's skill animation reaches its swing point,
 * then launches it horizontally. The swing time depends on the hero's weapon category and playback
 * speed. In flight the rock moves along its facing and switches to hit when it reaches fly_Dist or
 * touches a side wall. The owner must have an Animator and a Hero with a Weapon when Start runs.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_HomerunRock : FlyingObj
    {
        private Animator owner_anim;
        private Equipment.EquipCategory weapon_type;
        private bool isRolling;

        protected override void Start()
        {
            base.Start();

            animator.Play("born", 0, 0);

            owner_anim = owner.GetComponent<Animator>();
            weapon_type = owner.GetComponent<Hero>().Weapon.category;
        }

        protected override void Update()
        {
            base.Update();

            // A zero owner speed is excluded here, because the thresholds below divide by it.
            if (!isRolling && owner_anim != null && !animator.IsInTransition(0) && !owner_anim.IsInTransition(0) && owner_anim.speed != 0)
            {
                AnimatorStateInfo stateInfo = owner_anim.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skill.skill"))
                {
                    // This gives the seconds elapsed in the skill state.
                    float rate = stateInfo.length * stateInfo.normalizedTime;
                    if (weapon_type == Equipment.EquipCategory.SINGLE_HANDED_MELEE)
                    {
                        // The threshold shrinks as the owner speeds up: at speed 1.5, a one-handed
                        // swing launches after 0.6 s. Weapon categories other than the two melee
                        // ones never launch the rock.
                        if (rate > 0.9f / owner_anim.speed)
                        {
                            animator.CrossFade("flying", 0.1f);
                            isRolling = true;
                        }
                    }
                    else if (weapon_type == Equipment.EquipCategory.TWO_HANDED_MELEE)
                    {
                        if (rate > 0.75f / owner_anim.speed)
                        {
                            animator.CrossFade("flying", 0.1f);
                            isRolling = true;
                        }
                    }
                }
            }

            if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.flying"))
            {
                Vector3 pos = transform.position;
                // The rock moves in world space along the facing only, ignoring any vertical
                // component.
                pos.x += speed * m_ent.getDir() * Time.deltaTime;
                transform.position = pos;

                if (MyMath.Distance(startPos, transform.localPosition) >= fly_Dist && !isHit)
                {
                    animator.Play("hit", 0, 0);
                }
            }
        }

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);

            if(collide_dir == DIR.LEFT || collide_dir == DIR.RIGHT)
            {
                // Floor and ceiling contacts are ignored, so the rock rolls along them.
                animator.Play("hit");
            }
        }
    }
}
