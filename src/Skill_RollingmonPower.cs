/*
 * Grants an owner hero a temporary damage boost with weapon and hit effects. InitExtraObj plays
 * the particle effects, registers with CharacterAttackSub and multiplies attack_damage_factor by
 * damageAdd_factor. If the weapon's name contains "Rollingmon", it also swaps that weapon's sprite
 * by category. While active, onNotify spawns a particle effect at each attacked target. Update
 * ends the buff when the weapon changes or duration passes; Over then restores the sprite from
 * originSprites, divides the factor back and unregisters. DestroyObj undoes the boost and sprite
 * itself, from prevSprite, when Over has not run, and always unregisters.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
    public class Skill_RollingmonPower : ExtraObjInNet, Observer
    {
        public float duration; // 持续时间
        public float damageAdd_factor; // 伤害加成系数
        public ParticleSystem[] skill_effects;
        /// <summary>
        /// Indexed by swappedIndex: 0 two-handed sword, 1 single-handed sword, 2 bow; changeSprites
        /// are applied at start, and originSprites are restored by Over.
        /// </summary>
        [SerializeField] private List<Sprite> changeSprites;
        [SerializeField] private List<Sprite> originSprites;
        /// <summary>
        /// Sprite shown before the swap; only DestroyObj puts it back.
        /// </summary>
        private Sprite prevSprite;
        private HeroBase hero;
        private bool isOver;
        private float duration_timer;
        /// <summary>
        /// Weapon object name at start; a different name in Update ends the buff.
        /// </summary>
        private string currentWeaponName;
        /// <summary>
        /// -1 means no sprite was swapped, so Over leaves the weapon sprite alone.
        /// </summary>
        private int swappedIndex = -1;

        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            hero = owner_net.GetComponent<HeroBase>();
            // 初始化位置
            transform.position = hero.transform.position;

            // 特效开启
            foreach (var item in skill_effects)
            {
                item.gameObject.SetActive(true);
                item.Play();
            }

            // Paired with removal in ClearSelfFromSub, which both Over and DestroyObj call.
            CharacterAttackSub.GetInstance().addObserver(this);
            currentWeaponName = hero.Weapon.transform.name;
            duration_timer = 0f;
            swappedIndex = -1;
            // Undone by division in Over or DestroyObj: with factor 1.0 and damageAdd_factor 1.5
            // the hero deals 1.5× until the end, then returns to 1.0.
            hero.attack_damage_factor *= damageAdd_factor;

            // The child path differs by category: two-handed swords sit under the right hand,
            // single-handed swords and bows under the left, and each path must exist for a
            // Rollingmon weapon of that category.
            if (hero.Weapon.transform.name.Contains("Rollingmon"))
            {
                if (hero.CheckWeaponCategory(Equipment.EquipCategory.TWO_HANDED_MELEE))
                {
                    prevSprite = hero.NoumenonTransform
                          .Find("Rhand")
                          .Find("Rweapon")
                          .Find("THW_rollingmonSword")
                          .GetChild(0)
                          .GetComponent<SpriteRenderer>().sprite;
                    hero.NoumenonTransform
                          .Find("Rhand")
                          .Find("Rweapon")
                          .Find("THW_rollingmonSword")
                          .GetChild(0)
                          .GetComponent<SpriteRenderer>().sprite = changeSprites[0];
                    swappedIndex = 0;
                }
                else if (hero.CheckWeaponCategory(Equipment.EquipCategory.SINGLE_HANDED_MELEE))
                {
                    prevSprite = hero.NoumenonTransform
                          .Find("Lhand")
                          .Find("Lweapon")
                          .Find("SHW_rollingmonSword")
                          .GetChild(0)
                          .GetComponent<SpriteRenderer>().sprite;
                    hero.NoumenonTransform
                          .Find("Lhand")
                          .Find("Lweapon")
                          .Find("SHW_rollingmonSword")
                          .GetChild(0)
                          .GetComponent<SpriteRenderer>().sprite = changeSprites[1];
                    swappedIndex = 1;
                }
                else if (hero.CheckWeaponCategory(Equipment.EquipCategory.Bow))
                {
                    prevSprite = hero.NoumenonTransform
                          .Find("Lhand")
                          .Find("Lweapon")
                          .Find("BOW_rollingmonBow")
                          .GetChild(0)
                          .GetComponent<SpriteRenderer>().sprite;
                    hero.NoumenonTransform
                          .Find("Lhand")
                          .Find("Lweapon")
                          .Find("BOW_rollingmonBow")
                          .GetChild(0)
                          .GetComponent<SpriteRenderer>().sprite = changeSprites[2];
                    swappedIndex = 2;
                }
            }
        }

        public void onNotify(ObEvent obEvent)
        {
            // duration_timer is reset to 0 at init and only grows in Update, so attacks reported
            // before the first Update after init are ignored.
            if (duration_timer <= 0f)
            {
                return;
            }
            if (owner_net == null || OwnerHero == null)
            {
                return;
            }
            switch (obEvent.type)
            {
                case ObEventType.CharacterAttack:
                    // Only CharacterAttack events are handled; obEvent.obj must then be an
                    // AttackInfo.
                    ShowEffect(((AttackInfo)obEvent.obj).injurer);
                    break;
                default:
                    break;
            }

        }
        private void ShowEffect(Transform trans)
        {
            GameObject particleEffect = ddSystem.effectsMgr.getEffectByName("particleEffect_rollingmonWeapon");
            Vector3 effectPos = Vector3.zero;
            effectPos.x = trans.position.x;
            // The effect sits 0.15 back against this object's facing and 0.3 up: an injurer at (5,
            // 0) with dir 1 gives (4.85, 0.3).
            effectPos.x -= getDir() * 0.15f;
            effectPos.y = trans.position.y;
            effectPos.y += 0.3f;
            particleEffect.transform.position = effectPos;

        }

        protected override void Update()
        {
            base.Update();
            if (!IsInitOver) { return; }
            if (isOver) { return; }
            // Switching to any other weapon object ends the buff at once.
            if (currentWeaponName != hero.Weapon.transform.name)
            {
                isOver = true;
                Over();
                destroy_timer = 1.0f;
            }
            duration_timer += Time.deltaTime;
            if (duration_timer > duration)
            {
                isOver = true;
                Over();
                destroy_timer = 1.0f;
            }
        }
        private void Over()
        {
            if (hero == null)
            {
                return;
            }
            // Restores by swappedIndex rather than by the current weapon, using the originSprites
            // list.
            if (swappedIndex >= 0)
            {
                if (swappedIndex == 0)
                {
                    hero.NoumenonTransform
                            .Find("Rhand")
                            .Find("Rweapon")
                            .Find("THW_rollingmonSword")
                            .GetChild(0)
                            .GetComponent<SpriteRenderer>().sprite = originSprites[0];
                }
                else if (swappedIndex == 1)
                {
                    hero.NoumenonTransform
                            .Find("Lhand")
                            .Find("Lweapon")
                            .Find("SHW_rollingmonSword")
                            .GetChild(0)
                            .GetComponent<SpriteRenderer>().sprite = originSprites[1];
                }
                else if (swappedIndex == 2)
                {
                    hero.NoumenonTransform
                            .Find("Lhand")
                            .Find("Lweapon")
                            .Find("BOW_rollingmonBow")
                            .GetChild(0)
                            .GetComponent<SpriteRenderer>().sprite = originSprites[2];
                }
            }

            hero.attack_damage_factor /= damageAdd_factor;
            ClearSelfFromSub();
        }
        protected override void DestroyObj()
        {
            base.DestroyObj();
            // Only when Over has not run: the sprite path is chosen from the hero's current weapon
            // category and reset to prevSprite, and the damage factor is divided back.
            if (!isOver)
            {
                if (hero == null)
                {
                    return;
                }
                if (hero.Weapon.transform.name.Contains("Rollingmon"))
                {
                    if (hero.CheckWeaponCategory(Equipment.EquipCategory.TWO_HANDED_MELEE))
                    {
                        hero.NoumenonTransform
                              .Find("Rhand")
                              .Find("Rweapon")
                              .Find("THW_rollingmonSword")
                              .GetChild(0)
                              .GetComponent<SpriteRenderer>().sprite = prevSprite;
                    }
                    else if (hero.CheckWeaponCategory(Equipment.EquipCategory.SINGLE_HANDED_MELEE))
                    {
                        hero.NoumenonTransform
                              .Find("Lhand")
                              .Find("Lweapon")
                              .Find("SHW_rollingmonSword")
                              .GetChild(0)
                              .GetComponent<SpriteRenderer>().sprite = prevSprite;
                    }
                    else if (hero.CheckWeaponCategory(Equipment.EquipCategory.Bow))
                    {
                        hero.NoumenonTransform
                            .Find("Lhand")
                            .Find("Lweapon")
                            .Find("BOW_rollingmonBow")
                            .GetChild(0)
                            .GetComponent<SpriteRenderer>().sprite = prevSprite;
                    }
                }

                hero.attack_damage_factor /= damageAdd_factor;
            }
            // Runs on every destroy path, so the subject stops notifying this object.
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            CharacterAttackSub.GetInstance().removeObserver(this);
        }
    }

}
