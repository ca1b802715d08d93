/*
 * Spawned skill object that tints the owner's two weapon effect sprites red, sets its damage from
 * the owner's attack and listens for character attack events. Within the first 0.6 seconds, the
 * owner's first hit on a living monster plays a hit particle and heals the owner's Hero by a share
 * of its attack. That hit also shows the heal number, spawns a supply effect and plays a pickup
 * sound, and later events are ignored. After the window ends the sprites are set back to white,
 * and destroying the object removes it from the attack subject.
 */
using System;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Phatom_Atk:ExtraObjInNet,Observer
    {
        public float recovery_percent;

        public float damage_factor;
        public ParticleSystem hit_ps;

        /// <summary>
        /// Length in seconds of the window in which an owner hit can trigger the heal. It counts
        /// down in Update, and once it is below zero the red tint ends too.
        /// </summary>
        private float duration_timer = 0.6f;

        /// <summary>
        /// Set on the first qualifying hit so the heal fires at most once per object.
        /// </summary>
        private bool isOver;

        protected override void Start() 
        {
            base.Start();
        }

        protected override void Update() 
        {
            base.Update();
            // While the timer is at or above zero it only counts down. Once it drops below zero,
            // both weapon effect sprites are set to white on every later frame until the object is
            // destroyed.
            if (duration_timer >= 0f)
            {
                duration_timer -= Time.deltaTime;
            }
            else
            {
                owner_net.transform.Find("noumenon/Rhand/Rweapon/Reffect").GetComponent<SpriteRenderer>().color = Color.white;
                owner_net.transform.Find("noumenon/Lhand/Lweapon/Leffect").GetComponent<SpriteRenderer>().color = Color.white;
            }
        }

        protected override void InitExtraObj() 
        {
            base.InitExtraObj();
            Creature creature = owner_net.GetComponent<Creature>();
            DamageInfo damage = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Damage is truncated toward zero: attack 37 with damage_factor 1.5 gives 55.5, stored
            // as 55.
            damage.damage = (int)(creature.propertiesInspector.attack * damage_factor);
            // The object lives 3 seconds, well past the 0.6-second hit window.
            this.destroy_timer = 3f;
            // Registration here is paired with ClearSelfFromSub in DestroyObj, which removes this
            // object from the subject's observers.
            CharacterAttackSub.GetInstance().addObserver(this);

            owner_net.transform.Find("noumenon/Rhand/Rweapon/Reffect").GetComponent<SpriteRenderer>().color = Color.red;
            owner_net.transform.Find("noumenon/Lhand/Lweapon/Leffect").GetComponent<SpriteRenderer>().color = Color.red;
        }

        protected override void DestroyObj() 
        {
            base.DestroyObj();
            this.ClearSelfFromSub();
        }

        #region Observer
        public void onNotify(ObEvent obEvent)
        {
            if (isOver)
            {
                return;
            }
            if (null == owner_net)
            {
                return;
            }

            // Events after the 0.6-second window are ignored even though the object is still
            // alive.
            if (duration_timer < 0f)
            {
                return;
            }

            switch (obEvent.type)
            {
                case ObEventType.CharacterAttack:
                    AttackInfo ai = (AttackInfo)obEvent.obj;
                    // The attacker is matched by object name against the owner's transform name,
                    // so only the owner's own attacks count.
                    if (ai.attacker.name.Equals(owner_net.transform.name))
                    {
                        Monster monster = ai.injurer.GetComponent<Monster>();
                        if(null!=monster&&monster.IsAlive)
                        {
                            isOver = true;
                            hit_ps.Play();

                            Hero player = this.owner_net.GetComponent<Hero>();
                            // The heal scales with attack, not with damage dealt: attack 40 and
                            // recovery_percent 0.25 give 10 HP, truncated to int.
                            int restore_value = (int)(player.propertiesInspector.attack * recovery_percent);
                            player.propertiesInspector.CurrentHp += restore_value;
                            player.DamageValueShow(restore_value, false, Debuff.DebuffType.None);

                            GameObject eff = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
                            // Parenting the effect here means it is destroyed together with this
                            // object.
                            eff.transform.parent = this.transform;
                            eff.transform.position = player.transform.position;
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_supply.ToString(), false, false, true);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        public void ClearSelfFromSub()
        {
            CharacterAttackSub.GetInstance().removeObserver(this);
        }
    }

    /// <summary>
    /// Trigger helper that raises isHit when a collider tagged monster_shadow touches its 2D
    /// trigger; nothing in this class resets the flag.
    /// </summary>
    public class Skill_Phatom_Atk_Collider:MonoBehaviour
    {
        [HideInInspector]
        public bool isHit;

        private void Start()
        {
        }

        private void Update()
        {
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("monster_shadow"))
            {
                isHit = true;
            }
        }

        /// <summary>
        /// Handling Stay as well sets the flag on every physics step of an ongoing overlap, not
        /// only on first contact.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {
            if (other.CompareTag("monster_shadow"))
            {
                isHit = true;
            }
        }
    }
}
