/*
 * Gives a hero a timed shield buff. Init shows the ice effect under the shield mount, remembers
 * the equipped weapon's name and subscribes to the character-attacked subject. Each frame the buff
 * keeps a hand weapon imbued with poison. It ends after duration seconds or when the weapon name
 * changes, hiding the effect and unsubscribing. While it is active, a hit taken while the hero
 * blocks with a shield or can counterattack freezes the attacker. If the owner has no HeroBase,
 * the buff ends at once without subscribing.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_FishmanWarrior : ExtraObjInNet, Observer
    {
        public float duration = 15;
        public string shieldPath = "noumenon/Rhand/Rweapon"; //手盾挂点路径;
        public string effectPath = "noumenon/iceBuff"; //Buff效果路径;

        private HeroBase hero;
        private bool isOver;
        private float duration_timer;
        private string buffWeapon;
        private Transform shieldEffect;


        protected override void InitExtraObj ()
        {
            base.InitExtraObj ();
            hero = owner_net.GetComponent<HeroBase> ();
            if (hero == null) {
                isOver = true;
                destroy_timer = 1;
            } else {
                // The result of Find on shieldPath is used without a check, so the hero needs that
                // mount. A missing WeaponImbue only leaves shieldEffect null, and onNotify then
                // ignores every event.
                WeaponImbue weaponImbue = hero.transform.Find (shieldPath).GetComponentInChildren<WeaponImbue> ();
                if (weaponImbue != null) {
                    shieldEffect = weaponImbue.transform.Find (effectPath);
                }
                if (shieldEffect != null) {
                    shieldEffect.gameObject.SetActive (true);
                }
                buffWeapon = hero.Weapon.itemName;
                CharacterBeAttackedSub.GetInstance ().addObserver (this);
            }
        }

        protected override void Update ()
        {
            if (!IsInitOver || isOver) {
                return;
            }
            duration_timer += Time.deltaTime;
            // Names are compared, so switching to another weapon with the same itemName keeps the
            // buff running.
            if (duration_timer > duration || hero.Weapon.itemName != buffWeapon) {
                if (shieldEffect != null) {
                    shieldEffect.gameObject.SetActive (false);
                }
                isOver = true;
                destroy_timer = 1;
                ClearSelfFromSub ();
                return;
            }
            // Re-applies the imbue whenever it has lapsed, as long as at least one hand has an
            // imbue slot.
            if (!hero.IsImbueElement) {
                if (hero.weaponImbue_lHand != null || hero.weaponImbue_rHand != null) {
                    WeaponImbue.WeaponImbueType imbue_type = WeaponImbue.WeaponImbueType.poison; //设置为中毒(emm, 叫起来比较潇洒)
                    hero.imbueWeapon (imbue_type);
                }
            }
        }

        //收到通知
        public void onNotify (ObEvent obEvent)
        {
            if (!IsInitOver || isOver || shieldEffect == null) {
                return;
            }
            switch (obEvent.type) {
                case ObEventType.CharacterBeAttacked:
                if (hero.isDefenseByShield || hero.isCanCounterAttack) {
                    AttackInfo info = (AttackInfo)obEvent.obj;
                    FreezingAttacker (info);
                }
                break;
                default:
                    break;
            }
        }

        public void ClearSelfFromSub ()
        {
            CharacterBeAttackedSub.GetInstance ().removeObserver (this);
        }

        protected override void OnDestroy ()
        {
            ClearSelfFromSub ();
            base.OnDestroy ();
        }

        //冰冻攻击者
        void FreezingAttacker (AttackInfo attackInfo)
        {
            if (attackInfo.attacker == null) {
                return;
            }
            if (shieldEffect == null) {
                return;
            }
            // Objects are compared by name, so only hits whose injurer shares the hero's transform
            // name freeze the attacker.
            if (attackInfo.injurer.name != hero.transform.name) {
                return;
            }
            var attacker = attackInfo.attacker.GetComponent<Creature>();
            if (attacker == null) {
                return;
            }
            attacker.GetDebuff (Debuff.DebuffType.Freezing, 0, 5, 2);
        }
    }
}
