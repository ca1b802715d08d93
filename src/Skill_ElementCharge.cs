/*
 * Keeps an owner hero's weapon imbued with chargeType for duration seconds. InitExtraObj caches
 * the HeroBase. Each Update after init calls imbueWeapon again whenever the hero has lost its
 * elemental imbue and holds at least one imbue slot, so the charge is refreshed throughout the
 * window. Once duration passes, destroy_timer is set to one second.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_ElementCharge : ExtraObjInNet
    {
        public float duration; // 持续时间
        public WeaponImbue.WeaponImbueType chargeType;

        private HeroBase hero;
        private bool isOver;
        private float duration_timer;

        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            // 获取owner_net
            hero = owner_net.GetComponent<HeroBase>();
        }


        protected override void Update()
        {
            base.Update();
            if (!IsInitOver) { return; }
            if (isOver) { return; }

            duration_timer += Time.deltaTime;
            if (duration_timer > duration)
            {
                isOver = true;
                destroy_timer = 1.0f;
            }
            // On the frame duration runs out this check still runs once more.
            if (!hero.IsImbueElement)
            {
                if (hero.weaponImbue_lHand != null || hero.weaponImbue_rHand != null)
                {
                    hero.imbueWeapon(chargeType);
                }
            }
        }
    }
}
