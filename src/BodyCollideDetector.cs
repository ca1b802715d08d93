/*
 * Turns hits on a creature's body trigger into damage, knockback, hit effects and network
 * messages. OnTriggerEnter2D and OnTriggerStay2D filter colliders by tag according to the
 * creature's type and pass them to BeAttacked. TriggerAttack is a direct entry point for callers.
 * A hit that BeAttacked rejects is kept in other_damage_list, so OnTriggerStay2D retries it on
 * every physics step until it lands or the collider leaves. BeAttacked shares the lastAtk_ fields
 * with checkIsCanEffectMoreThanOnce to time repeat hits, and it refills the single attackInfo
 * object on each hit. No hit is accepted until 0.5 s after Start.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
    /// <summary>
    /// The component sits on a child of the creature. Awake reads Creature and Monster from
    /// transform.parent. BeAttacked expects each attacking collider to sit two levels below the
    /// object that represents the attacker.
    /// </summary>
    public class BodyCollideDetector : MonoBehaviour
    {
        /// <summary>
        /// Selects the placement branch in ShowEffect. When true, the effect goes to the attacker's
        /// collider edge. When false, it goes near this body.
        /// </summary>
        public bool isBigBoy;
        /// <summary>
        /// When non-empty, ShowEffect replaces the requested effect name with this one. The Goblin
        /// Fortress boss branch in BeAttacked resets it to empty, or sets it to "breakShield" while
        /// the armor is intact.
        /// </summary>
        public string special_beAtkEffect;

        /// <summary>
        /// Taken from the parent in Awake. Every trigger handler dereferences it before anything
        /// else.
        /// </summary>
        private Creature creature;
        /// <summary>
        /// Filled only when the parent creature is of the Enemy type. While it is null, the boss
        /// logic in BeAttacked is skipped.
        /// </summary>
        private Monster m_monster;
        private DDSystem ddSystem;

        /// <summary>
        /// Attacking colliders whose hit did not land on enter. OnTriggerStay2D retries only
        /// colliders in this list. A successful hit, OnTriggerExit2D or TriggerAttack removes the
        /// entry.
        /// </summary>
        private System.Collections.Generic.List<Collider2D> other_damage_list;
        /// <summary>
        /// Created in Start and overwritten field by field for every landed hit, then handed to
        /// creature.BeAttacked and CharacterAttackSub.
        /// </summary>
        private AttackInfo attackInfo;

        /// <summary>
        /// The collider, action name and elapsed seconds of the last hit that passed the depth
        /// check. checkIsCanEffectMoreThanOnce uses them to reject repeats.
        /// </summary>
        private Collider2D lastAtk_collide = null;
        private string lastAtk_actionName = null;
        /// <summary>
        /// Starts at 0 and grows every frame in Update. By the time the 0.5 s start delay has
        /// ended, it is already above the 0.02 s and 0.05 s thresholds, so a first hit is not
        /// rejected by them.
        /// </summary>
        private float lastAtk_timer = 0;

        private BoxCollider2D m_body_collider;
        /// <summary>
        /// Angle in degrees used by both direction helpers. A hit within 25° of the attacker's
        /// axis, or at 155° or more, keeps its own vector instead of being remapped.
        /// </summary>
        private int fellDownAngle = 25;

        /// <summary>
        /// 是否可以接受攻击，用来首次等待，防止创建就被攻击
        /// </summary>
        private bool isCanBeAttacked_forStartDelay = false;

        /// <summary>
        /// Looks up the shared system object by its scene name "system". This object provides
        /// effects, hit tint and bag lookups later on.
        /// </summary>
        private void Awake()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            creature = transform.parent.GetComponent<Creature>();
            other_damage_list = new System.Collections.Generic.List<Collider2D>();
            m_body_collider = GetComponent<BoxCollider2D>();
            if (creature != null && creature.MyCreateureType == Creature.CreatureType.Enemy)
            {
                m_monster = transform.parent.GetComponent<Monster>();
            }
        }
        /// <summary>
        /// attackInfo is created here and not in Awake. The 0.5 s delay started here means no
        /// handler reaches BeAttacked before then.
        /// </summary>
        void Start()
        {
            attackInfo = new AttackInfo();
            StartCoroutine(StartCanBeAttackedDelay());
        }

        /// <summary>
        /// WaitForSeconds counts scaled time, so a paused or slowed game stretches this guard.
        /// </summary>
        IEnumerator StartCanBeAttackedDelay()
        {
            yield return new WaitForSeconds(0.5f);
            isCanBeAttacked_forStartDelay = true;
        }

        /// <summary>
        /// Only a diagnostic and the timer. Entries pile up in the list when rejected colliders
        /// never exit.
        /// </summary>
        private void Update()
        {
            if (other_damage_list.Count > 100)
            {
                Debug.LogError("BodyCollideDetector:  other_damage_list is too much obj. May be there is a bug!");
            }

            // Reset to 0 in BeAttacked each time a hit passes the depth check. Between hits it
            // measures seconds since the last one.
            lastAtk_timer += Time.deltaTime;
        }

        /// <summary>
        /// Entry path for a collider touching the body. Tags decide which attacks count for each
        /// creature type. A hit that lands is not listed. A rejected one is listed so
        /// OnTriggerStay2D can retry it.
        /// </summary>
        void OnTriggerEnter2D(Collider2D other)
        {
            // A networked creature whose view is inactive ignores contacts.
            if (creature.isHasPun && creature.photonView != null && !creature.photonView.isActived)
            {
                return;
            }

            if (!isCanBeAttacked_forStartDelay)
            {
                return;
            }

            if (!creature.IsAlive)
            {
                return;
            }

            // Any creature type not matched by a case does nothing.
            switch (creature.MyCreateureType)
            {
                case Creature.CreatureType.Enemy:
                    // Enemies take hits from mDamage_collider and damage_collider.
                    // eDamage_collider is not handled here.
                    if (other.gameObject.CompareTag("mDamage_collider") || other.gameObject.CompareTag("damage_collider"))
                    {
                        // A collider that is already listed waits for OnTriggerStay2D, so a second
                        // enter event cannot apply it twice.
                        if (other_damage_list.Contains(other))
                        {
                            return;
                        }
                        else
                        {
                            bool isEffect = BeAttacked(other);
                            if (!isEffect)
                            {
                                // Queued only on failure. A landed hit stays out of the list, so
                                // OnTriggerStay2D skips it until it exits and enters again.
                                other_damage_list.Add(other);
                            }
                        }
                    }

                    // This check is separate from the damage-tag check above. A body collider of
                    // another creature takes the BeAttackedByFlyMon path, which skips the repeat
                    // timing and the list.
                    if (other.gameObject.CompareTag("eBody_collider"))  // 在怪物是倒地状态时，被近战怪的身体冲撞
                    {
                        BeAttackedByFlyMon(other);
                    }

                    break;
                case Creature.CreatureType.Player:
                    // Players take hits from eDamage_collider and damage_collider.
                    // mDamage_collider reaches the else branch below.
                    if (other.gameObject.CompareTag("eDamage_collider") || other.gameObject.CompareTag("damage_collider"))
                    {
                        if (other_damage_list.Contains(other))
                        {
                            return;
                        }
                        else
                        {
                            bool isEffect = BeAttacked(other);
                            if (!isEffect)
                            {
                                other_damage_list.Add(other);
                            }
                        }
                    }

                    else  // 在英雄是倒地状态时，被近战怪的碰撞体碰到 造成伤害  被怪物射击到
                    {
                        if (other.gameObject.CompareTag("mDamage_collider"))
                        {
                            // Colliders whose name contains this string are never listed, because
                            // the name check happens before the list is touched. OnTriggerStay2D
                            // therefore never retries them either.
                            if (other.gameObject.name.Contains("fart_effect_pigKing_skill")) return;
                            DamageInfo damageInfo = other.gameObject.GetComponent<DamageInfo>();
                            // Only an mDamage_collider whose DamageInfo names a different team can
                            // hurt the player. The component is assumed to be present here.
                            if (damageInfo.attacker_team_type != creature.MyTeamType)
                            {
                                if (other_damage_list.Contains(other))
                                {
                                    return;
                                }
                                else
                                {
                                    bool isEffect = BeAttacked(other);
                                    if (!isEffect)
                                    {
                                        other_damage_list.Add(other);
                                    }
                                }
                            }
                        }
                    }

                    break;
                case Creature.CreatureType.Neutral:
                    // Neutral creatures accept all three damage tags.
                    if (other.gameObject.CompareTag("mDamage_collider") || other.gameObject.CompareTag("eDamage_collider") || other.gameObject.CompareTag("damage_collider"))
                    {
                        if (other_damage_list.Contains(other))
                        {
                            return;
                        }
                        else
                        {
                            bool isEffect = BeAttacked(other);
                            if (!isEffect)
                            {
                                other_damage_list.Add(other);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs each physics step while a listed collider still overlaps. Example: a collider
        /// rejected on enter because the same action hit 0.1 s earlier keeps failing here until
        /// lastAtk_timer reaches 0.25. It then lands and is removed from the list.
        /// </summary>
        void OnTriggerStay2D(Collider2D other)
        {
            if (creature.isHasPun && creature.photonView != null && !creature.photonView.isActived)
            {
                return;
            }

            if (!isCanBeAttacked_forStartDelay)
            {
                return;
            }

            // This membership test comes before the tag checks. Colliders that landed on enter, or
            // were never listed, are ignored here.
            if (!other_damage_list.Contains(other))
            {
                return;
            }

            if (!creature.IsAlive)
            {
                return;
            }

            switch (creature.MyCreateureType)
            {
                case Creature.CreatureType.Enemy:
                    if (other.gameObject.CompareTag("mDamage_collider") || other.gameObject.CompareTag("damage_collider"))
                    {
                        // Success removes the entry so the overlap does not hit again every step.
                        // Failure leaves it listed for the next step.
                        bool isEffect = BeAttacked(other);
                        if (isEffect)
                        {
                            other_damage_list.Remove(other);
                        }
                    }
                    break;
                case Creature.CreatureType.Player:
                    if (other.gameObject.CompareTag("eDamage_collider") || other.gameObject.CompareTag("damage_collider"))

                    {
                        bool isEffect = BeAttacked(other);
                        if (isEffect)
                        {
                            other_damage_list.Remove(other);
                        }
                    }
                    else  //根据动画的某一帧插入近战怪碰撞体 英雄倒地时被碰撞  近战怪方管理的碰撞体在碰撞持续时 不会触发舞台挂着的脚本的如下函数 某一帧插入的碰撞体会导致持续碰撞 故移到此处
                    {
                        // Repeats the team test from OnTriggerEnter2D. Entries added in the
                        // player's else branch are retried only while the teams still differ.
                        if (other.gameObject.CompareTag("mDamage_collider"))
                        {
                            DamageInfo damageInfo = other.gameObject.GetComponent<DamageInfo>();
                            if (damageInfo.attacker_team_type != creature.MyTeamType)
                            {
                                bool isEffect = BeAttacked(other);
                                if (isEffect)
                                {
                                    other_damage_list.Remove(other);
                                }
                            }
                        }
                    }
                    break;
                case Creature.CreatureType.Neutral:
                    if (other.gameObject.CompareTag("mDamage_collider") || other.gameObject.CompareTag("eDamage_collider") || other.gameObject.CompareTag("damage_collider"))
                    {
                        bool isEffect = BeAttacked(other);
                        if (isEffect)
                        {
                            other_damage_list.Remove(other);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Forgets a leaving collider so a later re-entry goes through OnTriggerEnter2D again.
        /// </summary>
        void OnTriggerExit2D(Collider2D other)
        {
            if (!isCanBeAttacked_forStartDelay)
            {
                return;
            }

            if (other_damage_list.Contains(other))
            {
                other_damage_list.Remove(other);
                // List.Remove deletes only the first match. This clears at most one null entry per
                // exit.
                other_damage_list.Remove(null);
            }
        }

        /// <summary>
        /// 物理碰撞触发攻击
        /// isForceAttack强制每次攻击导致下一次间隔伤害
        /// </summary>
        /// <param name="attacker"></param>
        /// <returns></returns>
        public bool TriggerAttack(GameObject attacker, bool ignoreInvincible = false)
        {
            // Applies a hit from a given attacker object outside the trigger callbacks. It keeps
            // the same network, start-delay and alive gates as the triggers, and its return value
            // is the BeAttacked result.
            if (creature.isHasPun && creature.photonView != null && !creature.photonView.isActived)
            {
                return false;
            }

            if (!isCanBeAttacked_forStartDelay)
            {
                return false;
            }

            if (!creature.IsAlive)
            {
                return false;
            }

            if (attacker == null)
            {
                return false;
            }

            // 扎甲在狼变身里失效了
            if (!ignoreInvincible)
            {
                // With ignoreInvincible false, a missing or disabled BoxCollider2D on this object
                // rejects the hit. With it true, the state of the body collider is not checked.
                BoxCollider2D boxCollider2D = transform.GetComponent<BoxCollider2D>();
                if (boxCollider2D == null)
                {
                    return false;
                }
                if (!boxCollider2D.isActiveAndEnabled)
                {
                    return false;
                }
            }

            DamageInfo damageInfo = attacker.GetComponent<DamageInfo>();
            if (damageInfo == null)
            {
                return false;
            }
            // Written onto the attacker's own DamageInfo component, so later readers of that
            // component see the flag too.
            damageInfo.isForceAttack = true;

            Collider2D collider2D_atk = attacker.GetComponent<Collider2D>();
            if (collider2D_atk == null)
            {
                return false;
            }

            // BeAttacked is called even if the collider is waiting in the list. The list entry is
            // dropped afterwards whatever the result, so OnTriggerStay2D cannot apply the same
            // collider a second time.
            bool isEffect = BeAttacked(collider2D_atk);

            if (other_damage_list.Contains(collider2D_atk))
            {
                other_damage_list.Remove(collider2D_atk);
                other_damage_list.Remove(null);
            }

            return isEffect;
        }

        /// <summary>
        /// Returns true when the hit is treated as handled and false when it should be retried.
        /// Repeat timing is checked first, then depth overlap, then knockback sign, damage, network
        /// authority, effects and debuff. other.transform.parent.parent is taken as the attacker's
        /// root.
        /// </summary>
        private bool BeAttacked(Collider2D other)
        {
            Entity other_entity = other.transform.parent.parent.GetComponent<Entity>();
            Transform atker_trans = other.transform.parent.parent;
            DamageInfo damageInfo = other.gameObject.GetComponent<DamageInfo>();
            // A rejected repeat returns false, so trigger callers put the collider in the list for
            // a retry.
            bool isCheck = checkIsCanEffectMoreThanOnce(other);
            if (!isCheck)
            {
                return false;
            }
            // Without DamageInfo the hit counts as handled but deals nothing. The collider is then
            // not queued.
            if (damageInfo == null)
            {
                return true;
            }
            // Only the depth band is tested here. Horizontal contact is already implied by the
            // trigger overlap.
            if (IsAttacked(atker_trans, damageInfo.damage_width))
            {
                // Recorded before the damage is applied, so even the boss branches that return
                // early start the repeat window.
                lastAtk_actionName = damageInfo.action_name;
                lastAtk_collide = other;
                lastAtk_timer = 0;

                // Example: the attacker faces right (1) and its collider center x is 3.0. The
                // reference x moves 0.2 against the facing, to 2.8. An attacker root without
                // Entity counts as facing right.
                float attacker_body_extents_x = other.bounds.extents.x;
                float attacker_body_position_x = other.bounds.center.x;
                int atker_dir = 1;
                if (other_entity != null)
                {
                    atker_dir = atker_trans.GetComponent<Entity>().getDir();
                }
                attacker_body_position_x = attacker_body_position_x - 0.2f * atker_dir;
                // Compares the parent's local x with a world-space bounds center.
                float victim_body_position_x = transform.parent.localPosition.x;

                // The authored distance is made positive and then re-signed. Front pushes along
                // the attacker's facing, Back pushes against it, and an atk_dir matching no branch
                // keeps the stored sign. The result is written back into the shared DamageInfo,
                // and everything below reads its sign.
                float back_dis = Mathf.Abs(damageInfo.back_dis);
                //根据相对位置决定击退方向
                if (damageInfo.atk_dir == ActionInfo.AttackDir.Both || damageInfo.atk_dir == ActionInfo.AttackDir.None)
                {
                    // Example: extents 0.5, reference 2.8 and victim 3.1 give a gap of 0.3, which
                    // is at most 0.5, so the attacker's facing decides. With the victim at 4.0 the
                    // gap is 1.2, and since 2.8 < 4.0 the victim is pushed right (positive).
                    if (Mathf.Abs(attacker_body_position_x - victim_body_position_x) <= attacker_body_extents_x)
                    {
                        if (atker_dir < 0)
                        {
                            damageInfo.back_dis = -back_dis;
                        }
                        else
                        {
                            damageInfo.back_dis = back_dis;
                        }
                    }
                    else if (attacker_body_position_x > victim_body_position_x)
                    {
                        //受害者向左 击飞
                        damageInfo.back_dis = -back_dis;
                    }
                    else
                    {
                        //受害者向右 击飞
                        damageInfo.back_dis = back_dis;
                    }
                }
                else if (damageInfo.atk_dir == ActionInfo.AttackDir.Front)
                {
                    //攻击方向为自己朝向
                    damageInfo.back_dis = back_dis * atker_dir;
                }
                else if (damageInfo.atk_dir == ActionInfo.AttackDir.Back)
                {
                    //攻击方向为自己背后
                    damageInfo.back_dis = back_dis * (-atker_dir);
                }

                // The integer overload returns 0 to 99, so critical acts as a percentage. A
                // critical of 20 succeeds on rolls 0 to 19.
                double percent = UnityEngine.Random.Range(0, 100);
                bool isCritial = false;
                if (percent < damageInfo.critical)
                {
                    isCritial = true;
                }

                int realDamage = 0;

                // Example: damage 50 and defence 20 give 30, or 45 on a critical. The floor is
                // 50/10+1 = 6. Defence 60 gives -10, then -15 on a critical, so the floor raises
                // it to 6. damage_factor scales the result last, and the cast truncates.
                realDamage = damageInfo.damage - creature.propertiesInspector.defence;
                if (isCritial)
                {
                    realDamage = (int)(realDamage * 1.5f);
                }
                int minDamage = (damageInfo.damage / 10) + 1;
                if (realDamage < minDamage)
                {
                    realDamage = minDamage;
                }
                // The boss branch below changes damage_factor after this line runs.
                realDamage = (int)(creature.damage_factor * realDamage);

                attackInfo.origin_damage = damageInfo.damage;
                attackInfo.hard_value = damageInfo.hard_value;
                attackInfo.isCritial = isCritial;
                attackInfo.attacker = atker_trans;
                attackInfo.injurer = creature.transform;
                attackInfo.isIgnoreProtect = damageInfo.isIgnoreProtect;

                bool isCanBeAttacked = false;
                //宠物和远程法术,怪物的碰撞消息，放置过多
                bool isControlInNetwork = false;
                PhotonView other_view = attackInfo.attacker.GetComponent<PhotonView>();
                if (other_view != null)
                {
                    Entity atker_entity = other_view.GetComponent<Entity>();
                    if (atker_entity != null)
                    {
                        if (atker_entity is Hero || atker_entity is CharacterAnimal || atker_entity is CharacterDemon)
                        {
                            if (other_view.isMine)
                            {
                                if (atker_entity.SelfPing <= 150)
                                {
                                    isControlInNetwork = true;
                                }
                                else if (atker_entity.SelfPing > 150 && atker_entity.SelfPing < 500)
                                {
                                    if (creature.IsOwner)
                                    {
                                        isControlInNetwork = true;
                                    }
                                }
                            }
                            else
                            {
                                if (creature is Hero)
                                {
                                    //self
                                    if (creature.IsOwner)
                                    {
                                        if (atker_entity.SelfPing > 150)
                                        {
                                            isControlInNetwork = true;
                                        }
                                    }
                                }
                                else
                                {
                                    if (creature.IsOwner)
                                    {
                                        if (atker_entity.SelfPing > 150 && atker_entity.SelfPing < 500)
                                        {
                                            isControlInNetwork = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (creature.IsOwner)
                            {
                                isControlInNetwork = true;
                            }
                        }
                    }
                    else
                    {
                        if (creature.IsOwner)
                        {
                            isControlInNetwork = true;
                        }
                    }
                }
                else
                {
                    if (creature.IsOwner)
                    {
                        isControlInNetwork = true;
                    }
                }

                // With a single player, authority always falls to this client, whatever the
                // ownership and ping.
                if (GameSettingMgr.singleton.player_num == 1)
                {
                    isControlInNetwork = true;
                }

                isCanBeAttacked = isControlInNetwork;

                attackInfo.isCanBeAttacked = isCanBeAttacked;
                attackInfo.real_damage = realDamage;
                attackInfo.action_name = damageInfo.action_name;
                // A back_dis of exactly 0 counts as LEFT.
                attackInfo.attack_dir = damageInfo.back_dis > 0 ? DIR.RIGHT : DIR.LEFT;
                attackInfo.isFlyingObj = false;

                // The authority test above used the attacker root. From here, attackInfo.attacker
                // is replaced by the credited source: the FlyingObj owner, the ExtraObjInNet owner
                // for the two named objects, DamageInfo.creature, or else the root.
                if (atker_trans.GetComponent<FlyingObj>() != null)  // 为飞行道具
                {
                    if (atker_trans.GetComponent<FlyingObj>().GetOwner() != null)
                    {
                        attackInfo.isFlyingObj = true;
                        attackInfo.attacker = atker_trans.GetComponent<FlyingObj>().GetOwner();
                    }
                }
                else if (atker_trans.GetComponent<ExtraObjInNet>() != null)  // 为非飞行道具
                {
                    attackInfo.isFlyingObj = true;
                    if (atker_trans.name.Contains("Wallet_Atk") || atker_trans.name.Contains("Phatom_Attack"))
                    {
                        attackInfo.attacker = atker_trans.GetComponent<ExtraObjInNet>().getOwner();
                    } else
                    {
                        attackInfo.attacker = atker_trans;
                    }
                }
                else if (damageInfo.creature != null)
                {
                    attackInfo.attacker = damageInfo.creature;
                }
                else  // 为Entity
                {
                    attackInfo.attacker = atker_trans;
                }

                // Hit-effect rules apply only to mDamage_collider hits, or to hits whose credited
                // attacker carries HeroBase. CharacterAttackSub is told about attackers whose name
                // contains one of the three strings but not "phantom".
                if (other.gameObject.CompareTag("mDamage_collider") || (attackInfo.attacker != null && attackInfo.attacker.GetComponent<HeroBase>() != null))  // atker不为怪身上对象时（敌方（或友军）怪击中英雄或英雄射死怪）播放受击特效、受击连击变量增加、播放减甲动画
                {
                    if(attackInfo.attacker != null)
                    {
                        if (attackInfo.attacker.name.Contains("character") || attackInfo.attacker.name.Contains("fightingKnightNpc") || attackInfo.attacker.name.Contains("soulTreasureHunter"))
                        {
                            if (!attackInfo.attacker.name.Contains("phantom"))
                            {
                                CharacterAttackSub.GetInstance().CharacterAttack(attackInfo);
                            }
                        }
                    }
                    

                    // A critical always shows SE_Ctital, mirrored by the sign of back_dis.
                    if (attackInfo.isCritial)  // atker杀伤敌人的攻击暴击时，特效为暴击特效（敌人被杀伤攻击时为atker正坐标系）
                    {
                        if (damageInfo.back_dis > 0)
                        {
                            ShowEffect(other, "SE_Ctital");
                        }
                        else
                        {
                            ShowEffect(other, "SE_Ctital", -1);
                        }
                    }
                    // atker杀伤敌人的攻击时不为暴击且为近战攻击时（敌人被杀伤攻击时为atker正坐标系），根据随机数播放招架或打击特效
                    else if (other.attachedRigidbody != null)
                    {
                        // For non-critical hits from a Hero holding a melee weapon or spear, one
                        // roll picks the effect. Rolls 0 to 14 show SE_Clank, 15 to 29 show
                        // SE_Crack, and the remaining 70% show nothing.
                        Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                        if (hero != null && hero.Weapon != null)
                        {
                            if (hero.Weapon.category == Equipment.EquipCategory.SINGLE_HANDED_MELEE || hero.Weapon.category == Equipment.EquipCategory.TWO_HANDED_MELEE || hero.Weapon.category == Equipment.EquipCategory.SPEAR)
                            {
                                int atk_effect_type = Random.Range(0, 100);
                                if (atk_effect_type < 15)
                                {
                                    if (damageInfo.back_dis > 0)
                                    {
                                        ShowEffect(other, "SE_Clank");
                                    }
                                    else
                                    {
                                        ShowEffect(other, "SE_Clank", -1);
                                    }
                                }
                                else if (atk_effect_type < 30)
                                {
                                    if (damageInfo.back_dis > 0)
                                    {
                                        ShowEffect(other, "SE_Crack");
                                    }
                                    else
                                    {
                                        ShowEffect(other, "SE_Crack", -1);
                                    }
                                }
                            }
                        }
                    }
                }

                // Boss-only rules. They are keyed on the names of the parent and the attacker, and
                // they adjust damage_factor and special_beAtkEffect for the hits that follow.
                if (creature.MyCreateureType == Creature.CreatureType.Enemy && m_monster != null && m_monster.m_isBoss)
                {
                    if (transform.parent.name.Contains("Goblin_Fortress"))
                    {
                        AI_Boss_GoblinFortress ai_gob = m_monster.GetComponent<AI_Boss_GoblinFortress>();
                        AI_Boss_GoblinFortress_NewYear ai_new_gob = m_monster.GetComponent<AI_Boss_GoblinFortress_NewYear>();

                        // If both AI variants were present, the second block would run after this
                        // one and its values would win.
                        if (ai_gob != null)
                        {
                            special_beAtkEffect = string.Empty;
                            if (atker_trans.name.Contains("mortarBomb"))
                            {
                                // Returning true here marks the hit as handled. No damage,
                                // knockback or effect is applied, and the collider is not queued.
                                return true;
                            }
                            else if (atker_trans.name.Contains("bomb"))
                            {
                                // Attackers whose name contains "bomb" get a factor of 1.5. Other
                                // attackers clear isAchieveBlasterAchievement and get 1 once the
                                // armor is broken, or 0.3 with the "breakShield" effect while it
                                // holds.
                                creature.damage_factor = 1.5f;
                            }
                            else
                            {
                                ai_gob.isAchieveBlasterAchievement = false;
                                if (ai_gob.isArmorBreak)
                                {
                                    creature.damage_factor = 1;
                                }
                                else
                                {
                                    creature.damage_factor = 0.3f;
                                    special_beAtkEffect = "breakShield";
                                }
                            }
                        }

                        if (ai_new_gob != null)
                        {
                            special_beAtkEffect = string.Empty;
                            if (atker_trans.name.Contains("mortarBomb"))
                            {
                                return true;
                            }
                            else if (atker_trans.name.Contains("bomb"))
                            {
                                creature.damage_factor = 1.5f;
                            }
                            else
                            {
                                ai_new_gob.isAchieveBlasterAchievement = false;
                                if (ai_new_gob.isArmorBreak)
                                {
                                    creature.damage_factor = 1;
                                }
                                else
                                {
                                    creature.damage_factor = 0.3f;
                                    special_beAtkEffect = "breakShield";
                                }
                            }
                        }
                    }

                    if (transform.parent.name.Equals("GoblinKing")) // 第三层boss——哥斯布林王
                    {
                        // Attackers whose name contains "trap" are handled without any damage to
                        // this boss.
                        if (atker_trans.name.Contains("trap")) return true;
                    }
                }

                // Doubles origin_damage only. real_damage is already set, and the doubling needs
                // an Entity on the attacker root.
                if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.DoubleAttack) && other.transform.parent.parent.GetComponent<Entity>())
                {
                    attackInfo.origin_damage = attackInfo.origin_damage * 2;
                }
                // From here on, realDamage is the value returned by the creature. That value feeds
                // the hard-value handling, the RPC payload and the debuff gate.
                realDamage = (int)creature.BeAttacked(attackInfo, damageInfo.back_dis, isCanBeAttacked);

                //击退和硬直效果
                if (isCanBeAttacked)  // 自己操作对象就播放受击效果并向他人发送，他人操作对象则不播放（仅玩家播放受击特效，因怪物键位判断长按轻攻击或攻击期间另受击就点失效）
                {
                    Vector3 dir;

                    // Only the authoritative client computes the knockback vector and applies the
                    // hard value. Other clients get the result through RpcBeAttacked.
                    dir = GetAttackDir(atker_trans, damageInfo.back_dis);

                    creature.HardValueHandle(attackInfo.hard_value, damageInfo.back_dis, dir, damageInfo.fell_dowm_dis, realDamage, damageInfo.fell_down_height);

                    // The short keys are the contract with the RpcBeAttacked receiver. A key
                    // renamed here has to be renamed the same way where the JSON is read.
                    string attackJson = MiniJSON.Json.Serialize(new System.Collections.Generic.Dictionary<string, object>
                {
                {"a_d", realDamage},
                {"a_c", attackInfo.isCritial},
                {"a_h", attackInfo.hard_value},
                {"a_b", damageInfo.back_dis},
                {"a_f_d", damageInfo.fell_dowm_dis},
                {"a_f_h", damageInfo.fell_down_height},
                {"a_f_x", dir.x},
                {"a_f_y", dir.y},
                {"a_e", damageInfo.attack_effect},
                {"a_e_d", damageInfo.attack_effect_addtion},
                {"b_a", creature.IsBeAttacked},
                {"i_a", creature.IsAlive},                
                });
                    creature.photonView.RPC("RpcBeAttacked", PhotonTargets.Others, attackJson);
                }
                else if (other_view != null)
                {
                    // A non-authoritative client that controls the attacking character calls
                    // BeAttackedLie with the same attackInfo and knockback distance.
                    Entity atker_entity = other_view.GetComponent<Entity>();
                    if (atker_entity != null)
                    {
                        if (atker_entity is Hero || atker_entity is CharacterAnimal || atker_entity is CharacterDemon)
                        {
                            if (other_view.isMine)
                            {
                                creature.BeAttackedLie(attackInfo, damageInfo.back_dis);
                            }
                        }
                    }
                }

                // These messages go out on every landed hit, whatever the authority.
                // DontRequireReceiver lets objects without such a handler ignore them.
                other.transform.parent.parent.SendMessage("attackCollided", SendMessageOptions.DontRequireReceiver);

                creature.SendMessage("CreatureBeAttacked", damageInfo.back_dis > 0 ? 1 : -1, SendMessageOptions.DontRequireReceiver);
                creature.SendMessage("CreatureBeAttackedHardValue", damageInfo.hard_value, SendMessageOptions.DontRequireReceiver);

                //受击特效
                if (!string.IsNullOrEmpty(damageInfo.attack_effect))
                {
                    // Both authored effects are mirrored the same way, using +1 for positive
                    // knockback and -1 otherwise.
                    ShowEffect(other, damageInfo.attack_effect, (damageInfo.back_dis > 0 ? 1 : -1));
                }
                if (!string.IsNullOrEmpty(damageInfo.attack_effect_addtion))
                {
                    ShowEffect(other, damageInfo.attack_effect_addtion, (damageInfo.back_dis > 0 ? 1 : -1));
                }

                //  受击变色效果
                if (creature.MyCreateureType == Creature.CreatureType.Enemy)
                {
                    // Enemies and players flash the same configured color for the same duration.
                    // Neutral creatures get no tint.
                    ddSystem.beAttackedColorSys.ctrlBeAttackedColor(creature.transform, ddSystem.beAttackedColorSys.beAttackedColor,
                        ddSystem.beAttackedColorSys.beAttackedColor_duration);
                }
                else if (creature.MyCreateureType == Creature.CreatureType.Player)
                {
                    ddSystem.beAttackedColorSys.ctrlBeAttackedColor(creature.transform, ddSystem.beAttackedColorSys.beAttackedColor,
                        ddSystem.beAttackedColorSys.beAttackedColor_duration);
                }

                if (creature.MyCreateureType == Creature.CreatureType.Player)
                {
                    Hero hero = GetComponent<Collider2D>().attachedRigidbody.GetComponent<Hero>();
                    // A hit with action "attack0" whose rigidbody name contains
                    // "spider_tumour_grume" turns the hero into a cocoon.
                    if (other.attachedRigidbody != null && other.attachedRigidbody.transform.name.Contains("spider_tumour_grume") && damageInfo.action_name.Equals("attack0"))
                    {
                        if (hero != null)
                        {
                            hero.becomeCocoon();
                        }
                    }

                    if (hero != null && ddSystem.bagMgr.GetBagSystem(hero.NetId).GetTreasureByType(Props.TreasureCategory.IronCaliga)
                         && other.transform.parent.parent.name.StartsWith("sting"))// 带铁鞋就无视树妖攻击
                    {
                        // Clears the debuff on the attacker's DamageInfo itself, so the debuff
                        // step below is skipped.
                        damageInfo.debuff_obj = null;
                    }
                }

                // A debuff is applied only to a creature that is still alive and took positive
                // damage. It is credited to the resolved attacker.
                if (damageInfo.debuff_obj != null && creature.IsAlive && realDamage > 0)
                {
                    Debuff.DebuffInfo _debuff = damageInfo.debuff_obj;
                    creature.GetDebuff(_debuff.debuffType, _debuff.damage, _debuff.duration_time, _debuff.interval, attackInfo.attacker);
                }

                return true;
            }
            // Reached only when the depth overlap fails, so trigger callers queue the collider for
            // a retry.
            return false;
        }

        /// <summary>
        /// 倒地飞行中的Monster被近战怪碰撞后造成伤害（类似滚动攻击）
        /// </summary>
        /// <param name="other"></param>
        private void BeAttackedByFlyMon(Collider2D other)
        {
            // Handles a fallen monster's body striking this monster. The attacker is the
            // collider's direct parent. Unlike BeAttacked, this path keeps no repeat timer and no
            // list, so each enter event can hit.
            if (!creature.IsAlive)
            {
                return;
            }
            if (!(creature is Monster))
            {
                return;
            }

            Transform atkerTrans = other.transform.parent;
            Monster atkerMonster = atkerTrans.GetComponent<Monster>();
            if (null == atkerMonster)
            {
                return;
            }

            // Only an attacker that is currently fallen can deal this damage.
            if (atkerMonster.IsFellDown)  // 决定近战怪的碰撞体在近战怪倒下时关闭
            {
                if (IsAttackedByFlyMon(atkerTrans, atkerMonster.BodySize.z))  // 放至此处防止防止被攻击时检测倒地
                {
                    ShowEffect(other, "beHit");

                    // The contact point is halfway between the two collider centers. It is then
                    // expressed relative to each monster's local position before being passed to
                    // that monster.
                    Vector3 corp1 = other.bounds.center;
                    Vector3 corp2 = this.GetComponent<BoxCollider2D>().bounds.center;
                    Vector3 pos = new Vector3((corp1.x + corp2.x) / 2f, (corp1.y + corp2.y) / 2f, 0);
                    // 转换为下述方法的坐标系
                    pos -= creature.transform.localPosition;

                    // The same direction goes to both sides. Its x sign also tells the attacker
                    // which way it struck.
                    Vector3 dir = GetAttackDirFromEntity(atkerTrans);
                    (creature as Monster).BeAttackedByFlyingEntity(atkerMonster.AttackByWallDamge, dir, pos);

                    pos = corp1 - atkerTrans.localPosition;
                    atkerMonster.AttackedOther(dir.x > 0 ? 1 : -1, pos);
                }
            }
        }

        /// <summary>
        /// 'other'是否击中'this'的身体
        /// </summary>
        /// <param name="other"></param>
        /// <param name="attackWidth"></param>
        /// <returns></returns>
        private bool IsAttacked(Transform other, float attackWidth)
        {
            // Depth is measured along y. A shadow BoxCollider2D center replaces the transform y
            // when present. Example: this y 1.0 with BodySize.z 0.4 gives [0.8, 1.2]. An attacker
            // at y 1.5 with width 0.4 gives [1.3, 1.7] and misses. Width 0.8 gives [1.1, 1.9] and
            // hits.
            float this_body_position_y = creature.transform.localPosition.y;
            Transform shadow = creature.transform.Find("shadow");
            if (shadow != null)
            {
                BoxCollider2D shadow_block_collider = shadow.GetComponent<BoxCollider2D>();
                if (shadow_block_collider != null)
                {
                    this_body_position_y = shadow_block_collider.bounds.center.y;
                }
            }
            float this_body_extents_z = creature.BodySize.z / 2;

            float other_body_position_y = other.position.y;
            Transform other_shadow = other.Find("shadow");
            // Breakable attackers skip the shadow and use their world y.
            if (other_shadow != null && other.GetComponent<BreakableEntity>() == null)
            {
                BoxCollider2D other_shadow_block_collider = other_shadow.GetComponent<BoxCollider2D>();
                if (other_shadow_block_collider != null)
                {
                    other_body_position_y = other_shadow_block_collider.bounds.center.y;
                }
            }

            // Only fully separated bands reject the hit. Touching edges count as a hit.
            if (this_body_position_y + this_body_extents_z < other_body_position_y - attackWidth / 2
            || this_body_position_y - this_body_extents_z > other_body_position_y + attackWidth / 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the same depth band test, using local positions and the attacker's body depth as
        /// width. It then rejects an attacker that sits more than 30% of this body's width past the
        /// centre on one side. The mirrored right axis decides which side that is.
        /// </summary>
        private bool IsAttackedByFlyMon(Transform other, float attackWidth)
        {
            Entity atkEntity = other.GetComponent<Entity>();
            Vector3 thisPos = creature.transform.localPosition;
            float thisExtentZ = creature.BodySize.z * 0.5f;
            float thisExtentX = creature.BodySize.x * 0.3f;
            Vector3 atkPos = atkEntity.transform.localPosition;
            Vector3 atkRight = other.right;
            // The x of the right axis is mirrored before use. GetAttackDirFromEntity mirrors it
            // the same way.
            atkRight.x *= -1;

            if (thisPos.y + thisExtentZ < atkPos.y - attackWidth / 2
            || thisPos.y - thisExtentZ > atkPos.y + attackWidth / 2)
            {
                return false;
            }

            // Example: this x is 5 and BodySize.x is 2, so the extent is 0.6. With a negative
            // mirrored x, an attacker at 4.3 is rejected (4.3 ≤ 4.4) and one at 4.5 passes.
            if (atkRight.x < 0)
            {
                if (atkPos.x <= thisPos.x - thisExtentX)
                {
                    return false;
                }
            }
            else
            {
                if (atkPos.x >= thisPos.x + thisExtentX)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取击退方向
        /// </summary>
        /// <param name="other"></param>
        /// <param name="backDis"></param>
        /// <returns></returns>
        private Vector3 GetAttackDir(Transform other, float backDis)
        {
            Vector3 pos_this = this.creature.transform.localPosition;
            Vector3 pos_button = other.localPosition;
            Vector3 between = pos_this - pos_button;
            // The angle between the offset from attacker to victim and the attacker's right axis,
            // from 0 to 180 degrees.
            float angle = Vector3.Angle(between, other.right);

            // The 45–135° band becomes pure horizontal. The bands within 25° of either end keep
            // the real offset. The bands in between get a fixed slope of y/x = 1/2.15.
            if (angle > 45 && angle < 135)
            {
                between = new Vector3(1, 0, 0);
            }
            else if (angle <= fellDownAngle || angle >= 180 - fellDownAngle)
            {
                between.z = 0;
            }
            else
            {
                between = new Vector3(2.15f * between.y, between.y, 0);
            }
            // A horizontal gap larger than 30% of the body width overrides the result with pure
            // horizontal.
            if (Mathf.Abs(pos_this.x - pos_button.x) > this.creature.BodySize.x * 0.3f)
            {
                between = new Vector3(1f, 0, 0);
            }
            // The final x sign follows the knockback sign, and 0 counts as negative. Example:
            // offset (0.5, 0.1) at about 11° is kept. The gap 0.5 is within 0.6 for BodySize.x 2,
            // and positive knockback gives about (0.98, 0.196, 0).
            if (backDis > 0)
            {
                between.x = Mathf.Abs(between.x);
            }
            else
            {
                between.x = -1 * Mathf.Abs(between.x);
            }
            return Vector3.Normalize(between);
        }

        /// <summary>
        /// Same banding as GetAttackDir, but without the horizontal band or the gap override. The x
        /// sign comes from the mirrored right axis of the attacker, not from a knockback value.
        /// </summary>
        private Vector3 GetAttackDirFromEntity(Transform other)
        {
            Vector3 pos_this = creature.transform.localPosition;
            Vector3 pos_button = other.localPosition;
            Vector3 between = pos_this - pos_button;
            Vector3 right = other.right;
            right.x *= -1;
            float angle = Vector3.Angle(between, right);

            if (angle <= fellDownAngle || angle >= 180 - fellDownAngle)
            {
                between.z = 0;
            }
            else
            {
                between = new Vector3(2.15f * between.y, between.y, 0);
            }
            if (right.x < 0)
            {
                between.x = -1 * Mathf.Abs(between.x);
            }
            else
            {
                between.x = Mathf.Abs(between.x);
            }
            return Vector3.Normalize(between);
        }

        /// <summary>
        /// Spawns a named effect at the hit and mirrors it. dir equal to exactly 1 means
        /// unmirrored, and any other value, 0 included, mirrors it.
        /// </summary>
        void ShowEffect(Collider2D other, string effectName, float dir = 1)
        {
            // For creatures named "character", the swap happens only while a one-handed melee hero
            // blocks with a shield and the hit comes from the side it faces, where dir times
            // facing is negative. Other creatures always take the swap.
            if (!special_beAtkEffect.Equals(string.Empty))
            {
                if (creature.transform.name.Contains("character"))
                {
                    HeroBase heroBase = creature.GetComponent<HeroBase>();
                    if (heroBase != null
                        && heroBase.Weapon != null
                        && heroBase.Weapon.category == Equipment.EquipCategory.SINGLE_HANDED_MELEE
                        && heroBase.isDefenseByShield
                        && (dir * heroBase.getDir()) < 0)
                    {
                        effectName = special_beAtkEffect;
                    }
                }
                else
                {
                    effectName = special_beAtkEffect;
                }
            }

            // This effect is shown only when the attacking collider's rigidbody carries a
            // Creature.
            if (effectName.Equals("blood_spread_effect"))
            {
                Creature e_other = other.attachedRigidbody.GetComponent<Creature>();
                if (e_other == null)
                {
                    return;
                }
            }

            Entity atker_entity = null;
            // The attacker's facing comes from the rigidbody's Entity, or else from the collider's
            // grandparent. With neither, no effect is spawned.
            if (other.attachedRigidbody != null)
            {
                atker_entity = other.attachedRigidbody.GetComponent<Entity>();
            }
            else
            {
                atker_entity = other.transform.parent.parent.GetComponent<Entity>();
            }

            if (atker_entity == null) // 临时处理
            {
                return;
            }

            Vector3 pos;
            // Big creatures place the effect at the attacker's collider edge in its facing
            // direction, slightly below the attacker. Others place it 0.15 back from this
            // creature's x, against the attacker's facing, and 0.1 lower.
            if (isBigBoy)
            {
                pos = atker_entity.transform.position;
                pos.y -= 0.02f;
                pos.x = other.bounds.center.x + atker_entity.getDir() * other.bounds.size.x * 0.5f;
            }
            else
            {
                pos = Vector3.zero;
                pos.x = this.transform.parent.position.x;
                pos.x -= atker_entity.getDir() * 0.15f;
                pos.y = this.transform.parent.position.y;
                pos.y -= 0.1f;
            }
            // The position is passed to the spawn call and then assigned again right after.
            GameObject effectObj = ddSystem.effectsMgr.getEffectByName(effectName, pos, 3);

            // Child objects other than "shadow" are lifted. Big creatures lift them by 60% of the
            // attacker collider height. Others move them to 10% above the center of this body
            // collider.
            if (isBigBoy)
            {
                effectObj.transform.position = pos;
                Vector3 fixY = Vector3.zero;
                fixY.y = other.bounds.size.y * 0.6f;
                for (int i = 0; i < effectObj.transform.childCount; i++)
                {
                    Transform trans = effectObj.transform.GetChild(i);
                    if (!trans.name.Equals("shadow"))
                    {
                        trans.localPosition = fixY;
                    }
                }
            }
            else
            {
                effectObj.transform.position = pos;
                Vector3 nearPos = pos;
                nearPos.y = m_body_collider.bounds.center.y + m_body_collider.bounds.size.y / 10;
                for (int i = 0; i < effectObj.transform.childCount; i++)
                {
                    Transform trans = effectObj.transform.GetChild(i);
                    if (!trans.name.Equals("shadow"))
                    {
                        trans.position = nearPos;
                    }
                }
            }

            // Mirroring flips the z scale, turns the effect 180° about y and sets its Entity
            // direction. The spawned object must therefore carry an Entity.
            if (dir == 1)
            {
                Vector3 temp = effectObj.transform.localScale;
                temp.z = 1;
                effectObj.transform.localScale = temp;
                Quaternion roa = Quaternion.Euler(new Vector3(0f, 0.0f, 0f));
                effectObj.transform.localRotation = roa;
                effectObj.GetComponent<Entity>().changeDir(1);
            }
            else
            {
                Vector3 temp = effectObj.transform.localScale;
                temp.z = -1;
                effectObj.transform.localScale = temp;
                Quaternion roa = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                effectObj.transform.localRotation = roa;
                effectObj.GetComponent<Entity>().changeDir(-1);
            }
        }

        /// <summary>
        /// Repeat-hit filter. It returns false to reject the hit, and BeAttacked then reports it as
        /// not landed. A collider different from the last one is rejected only in the first 0.02 s
        /// after a hit for enemies and the first 0.05 s for players. The same collider gets
        /// stricter rules within 0.25 s.
        /// </summary>
        private bool checkIsCanEffectMoreThanOnce(Collider2D other)
        {
            if (lastAtk_collide == other)
            {
                // After 0.25 s the same collider always counts again.
                if (lastAtk_timer < 0.25)  // 前后间隔太短（如sting显示效果时丛生进枯死节点的sting，或有多个（2个）一样攻击判定框的攻击交叠时会出现，但有另一动作攻击击中时又有效）（部分情况下会出现击打两次）
                {
                    // Within the window, the same collider without DamageInfo is rejected, while a
                    // DamageInfo with no action name is accepted.
                    DamageInfo damageInfo = other.GetComponent<DamageInfo>();
                    if (damageInfo == null)
                    {
                        return false;
                    }
                    if (damageInfo.action_name == null)
                    {
                        return true;
                    }

                    // The same action is rejected unless isEffectMoreThanOnce is set. A different
                    // action of the same collider passes.
                    if (damageInfo != null && damageInfo.action_name != null && damageInfo.action_name.Equals(lastAtk_actionName) && !damageInfo.isEffectMoreThanOnce)  // 前后为同一动作
                    {
                        return false;
                    }

                    // Below 0.1 s, the same action is rejected even when isEffectMoreThanOnce is
                    // set.
                    if (lastAtk_timer < 0.1 && damageInfo != null && damageInfo.action_name != null && damageInfo.action_name.Equals(lastAtk_actionName))  // 前后间隔太短增加判定
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
            else  // 处理丛生树石头、石巨人碰到多单位时的伤害跳跃问题
            {
                // 英雄被攻击会出现两次间隔低于0.05秒的攻击
                if (lastAtk_timer < 0.02f && creature != null && creature.MyCreateureType == Creature.CreatureType.Enemy)
                {
                    // Example: two different enemy colliders reach a player 0.03 s apart. The
                    // second is rejected and listed, and OnTriggerStay2D lands it once 0.05 s have
                    // passed.
                    return false;
                }
                if (lastAtk_timer < 0.05f && creature != null && creature.MyCreateureType == Creature.CreatureType.Player)
                {
                    return false;
                }
            }

            // Neutral creatures have no gap for different colliders, and neither does any creature
            // once the gap has passed.
            return true;
        }
    }
}
