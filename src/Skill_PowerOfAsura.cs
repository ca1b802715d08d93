/*
 * Adds timed lightning strikes to a hero's attacks. While the effect is active, each attack
 * collision whose cooldown has run out strikes the nearest monster within lightning_dis.
 * InitExtraObj subscribes OnHeroAtkCollided to the hero's onAtkCollided and remembers the weapon.
 * Update counts down the cooldown, keeps the weapon electrified, and ends the effect on timeout or
 * weapon change by unsubscribing. OnDestroy unsubscribes again; removing a handler that is no
 * longer attached does nothing.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_PowerOfAsura : ExtraObjInNet
    {
        public float duration;

        public float cast_interval;
        public float damage_factor;

        public Vector2 lightning_dis;
        public GameObject lightning_prefab;
        private HeroBase hero;

        private bool isOver = false;

        private float duration_timer = 0;
        private float cast_timer = 0;

        private string buff_weapon;

        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            hero = owner_net.GetComponent<HeroBase>();

            // The cooldown is randomized to 80–120% of cast_interval, so an interval of 2 gives
            // between 1.6 and 2.4 s.
            cast_timer = cast_interval * Random.Range(0.8f, 1.2f);

            hero.onAtkCollided += OnHeroAtkCollided;

            buff_weapon = hero.Weapon.itemName;
        }

        protected override void Update()
        {
            base.Update();
            if (!IsInitOver)
                return;
            if (isOver)
                return;
            duration_timer += Time.deltaTime;
            if (duration_timer > duration || hero.Weapon.itemName != buff_weapon)
            {
                isOver = true;
                hero.onAtkCollided -= OnHeroAtkCollided;
                destroy_timer = 1f;
            }
            if (!hero.IsImbueElement)
            {
                if (hero.weaponImbue_lHand != null || hero.weaponImbue_rHand != null)
                {
                    WeaponImbue.WeaponImbueType imbueType = WeaponImbue.WeaponImbueType.electricity;
                    hero.imbueWeapon(imbueType);
                }
            }
            // The cooldown keeps falling below zero between hits; OnHeroAtkCollided only checks
            // whether it is negative.
            cast_timer -= Time.deltaTime;
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            hero.onAtkCollided -= OnHeroAtkCollided;
        }
        private void OnHeroAtkCollided()
        {
            if (cast_timer < 0)
            {
                // Ground and dash attacks search only the side the hero faces; jump attacks search
                // both sides.
                if (hero.anim.isAttacking() || hero.anim.IsDashAttack())
                {
                    CastLightning(true);
                }
                else if (hero.anim.isJumpAttack())
                {
                    CastLightning(false);
                }
            }
        }
        private bool CastLightning(bool checkDir)
        {
            Transform target = null;
            if (checkDir)
            {
                target = MyAI.getNearesTransformLimitYOneSide(ddSystem.stageCtrl.cur_stage.monster_layer, hero.transform, lightning_dis.x, lightning_dis.y, hero.getDir());
            }
            else
            {
                target = MyAI.getNearesTransformLimitY(ddSystem.stageCtrl.cur_stage.monster_layer, hero.transform, lightning_dis.x, lightning_dis.y);
            }

            // With no target found, the cooldown is not reset, so the next collision tries again.
            if (target == null)
                return false;

            cast_timer = cast_interval * Random.Range(0.8f, 1.2f);
            // Rounded up: attack 25 with damage_factor 0.5 gives 12.5, so 13.
            int damage = Mathf.CeilToInt(hero.propertiesInspector.attack * damage_factor);

            CreateLightning(target.position, damage);
            return true;
        }

        private void CreateLightning(Vector3 atk_pos, int damage)
        {
            GameObject lightning_obj = ddSystem.effectsMgr.getEffectByName(lightning_prefab.name);
            lightning_obj.transform.position = atk_pos;
            lightning_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            DamageInfo damageInfo = lightning_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.damage = damage;
            damageInfo.tag = "mDamage_collider";
        }
    }
}
