/*
 * Slipperiness lowers moveSpeed_factor by 0.5 and turns on hero inertia, while water particles and
 * a foot-bubble animation play. Update pauses the particles while the affected hero jumps.
 * debuffOver adds the same 0.5 back only if it was taken away, stops inertia, and plays the bubble
 * end animation.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 打滑debuff
    /// </summary>
    public class DebuffSlippery : Debuff
    {
        public ParticleSystem on_ground_water;
        public Animator foot_bubble_animator;

        private float slippery_speed_decrease = 0.5f;
        private bool isTriggerSlippery = false;
        private Hero influenced_hero = null;



        void Awake()
        {
            debuff_type = DebuffType.Slippery;
        }

        protected override void Start ()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();

            // Particles are stopped on every frame the hero is airborne and played again once it
            // lands.
            if (null != influenced_hero && null != on_ground_water)
            {
                if (influenced_hero.IsJumping)
                {
                    on_ground_water.Stop();
                }
                else
                {
                    on_ground_water.Play();
                }
            }
        }

        protected override bool init()
        {
            var need_play_animation = base.init();
            if (!need_play_animation)
            {
                return false;
            }

            // The existing comment covers first-time init; when the slowdown applies, 1.0 becomes
            // 0.5. isTriggerSlippery ensures debuffOver restores it only once.
            if (!needInit && null != creature)
            {//第一次初始化时，不会回调，进入takeEffect

                isTriggerSlippery = true;
                creature.moveSpeed_factor -= slippery_speed_decrease;
                //增加惯性系统
                Hero hero = creature.GetComponent<Hero>();
                if(null != hero)
                {
                    hero.startInertia();
                    influenced_hero = hero;
                }
            }

            // Runs on every successful init, whether or not the slowdown was applied, so both
            // effect references must be assigned.
            on_ground_water.Play();
            foot_bubble_animator.Play("debuff_slippery",0,0.0f);
            return true;
        }

        public override void debuffOver()
        {
            if (isTriggerSlippery && null != creature)
            {
                isTriggerSlippery = false;
                creature.moveSpeed_factor += slippery_speed_decrease;

                //去掉惯性系统
                Hero hero = creature.GetComponent<Hero>();
                if (null != hero)
                {
                    hero.stopInertia();
                }
            }
            // Cleared so that Update stops toggling the particles after the debuff ends.
            influenced_hero = null;
            base.debuffOver();
            // The bubble end animation plays after the base cleanup.
            foot_bubble_animator.Play("debuff_slippery_over", 0, 0.0f);
        }

    }
}
