/*
 * Drives an enemy-side hero whose gear, stats and shield stance are set up over the network. Start
 * fixes its team and hardness values. born guards against a second call, rolls base stats, and
 * starts InitDelay. On the master client InitDelay picks a weapon and armor from a seeded random
 * stream and sends their view ids to every client by RPC. InitBornEquip turns such an id into a
 * ChangeWeapon or ChangeArmor call, and rectifyPropertiesInspector folds the equipped gear into
 * the shown stats and move speed. Each Update, after the base update, the animator state decides
 * whether the shield defense is up.
 */
using OPS.Obfuscator.Attribute;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class FallenHunter : HeroBase
    {
        //指示机器人退回初始位置的index
        [System.NonSerialized]
        public int back2defenceIdle_times = 0;

        // Speed currently added to m_baseMoveSpeed by gear
        private float m_gearSpeedBonus = 0.0f;

        /// <summary>
        /// Runs on each client that gets the RPC: takes a running effect from the effects manager
        /// at the local position, then moves it to the world position passed in.
        /// </summary>
        [PunRPC]
        protected void RpcBornSmoke(Vector3 pos)
        {
            GameObject moveSmoke = ddSystem.effectsMgr.getEffectByName("runningEffect", transform.localPosition, 5);//5行走中效果
            moveSmoke.transform.position = pos;
        }

        public  void BornSmoke(Vector3 pos)
        {
            // Sends RpcBornSmoke to all clients, the caller included, so the smoke shows
            // everywhere.
            photonView.RPC("RpcBornSmoke", PhotonTargets.All, pos);
        }

        protected override void Start()
        {
            base.Start();

            m_creatureType = CreatureType.Enemy;
            m_teamType = TeamType.Enemy;

            // Marks the Extra_DamageObject on this same object as belonging to a FallenHunter.
            GetComponent<Extra_DamageObject>().isFallenHunter = true;

            IsAlive = true;

            bodyHeight = m_NoumenonTransform.localPosition.y;  //语义:因为身体有点偏上了
            // Both hardness values start at their base values; born repeats these three steps.
            m_beAttackedHardValue = m_beAttackedHardValueBase;
            m_FellDownHardValue = m_fellDownHadValueBase;
        }

        public override void born()
        {
            // The isBorn flag makes born run once; later calls return before any stat roll or
            // coroutine starts.
            if (isBorn)
                return;
            isBorn = true;
            IsAlive = true;

            bodyHeight = m_NoumenonTransform.localPosition.y;  //语义:因为身体有点偏上了
            m_beAttackedHardValue = m_beAttackedHardValueBase;
            m_FellDownHardValue = m_fellDownHadValueBase;

            // The coroutine waits for the frame's end, so the stats set below are in place first
            // and are then rolled again inside InitDelay.
            StartCoroutine(InitDelay());
            basicAttribute.HP = Random.Range(initial_hp_min, initial_hp_max);
            basicAttribute.Attack = initial_attack;
            basicAttribute.Defence = initial_defence;
            //基础属性确定后才能计算属性栏的数值
            initPropertiesInspector();
        }

        private IEnumerator InitDelay()
        {
            // Equipping waits until the end of the current frame.
            yield return new WaitForEndOfFrame();

            if (PhotonNetwork.isMasterClient)
            {
                //前端随机装备武器和护甲
                Random.State oldState = Random.state;
                Random.InitState(Sync_Seed);

                // The names are handed to the equipment manager as the weapon condition; how they
                // steer the pick is decided there.
                List<string> condition_weapon = new List<string>();
                condition_weapon.Add("Transformer_DB");
                condition_weapon.Add("Transformer_BOW");

                condition_weapon.Add("Divider Sword");
                condition_weapon.Add("Divider Axe");
                condition_weapon.Add("Cursed Staff");
                condition_weapon.Add("Werewolf's Head");
                condition_weapon.Add("Holly Wood Bow");
                condition_weapon.Add("Ocean Power");

                //Demo17修改(腐蚀武器不生成)
                condition_weapon.Add("Bow of Erosion");
                condition_weapon.Add("Daggers of Erosion");
                condition_weapon.Add("Flintlock of Erosion");
                condition_weapon.Add("Sword of Erosion");
                condition_weapon.Add("Spear of Erosion");
                condition_weapon.Add("Staff of Erosion");
                condition_weapon.Add("Broadsword of Erosion");

                //demo16 (神圣武器不生成)
                condition_weapon.Add("Holy Flintlock");
                condition_weapon.Add("Holy Scepterter");

                condition_weapon.Add("Staff of Gravity");
                condition_weapon.Add("Bow of Gravity");
                
                condition_weapon.Add("Soul Texture Bow");
                condition_weapon.Add("Soul Texture Stings");
                condition_weapon.Add("Soul Texture Flintlock");
                condition_weapon.Add("Soul Texture Sword");
                condition_weapon.Add("Soul Texture Spear");
                condition_weapon.Add("Soul Texture Staff");
                condition_weapon.Add("Soul Texture Blade");

                Equipment weapon = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON, condition_weapon, ConditionLevel.StageLevel);
                // Only the master picks; each client, this one included, gets the chosen view id
                // through the RpcFindInitEquip RPC.
                photonView.RPC("RpcFindInitEquip", PhotonTargets.All, weapon.NetId);

                // Armor is picked with no name list, only the stage level condition.
                Equipment armor = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.ARMOR, ConditionLevel.StageLevel);
                photonView.RPC("RpcFindInitEquip", PhotonTargets.All, armor.NetId);

                Random.state = oldState;
            }

            //重新赋值属性
            basicAttribute.HP = Random.Range(initial_hp_min, initial_hp_max);
            // HP is rolled again after the delay, replacing the roll made in born; on the master
            // this draw uses the restored state. initPropertiesInspector then recomputes the shown
            // stats.
            basicAttribute.Attack = initial_attack;
            basicAttribute.Defence = initial_defence;
            initPropertiesInspector();

            // Animation runs at 0.9 of normal speed, set both through changeAnimSpeedFactor and
            // directly on the Animator.
            changeAnimSpeedFactor(0.9f);
            m_Animator.speed = 0.9f;

            if (photonView.isMine )
            {
                // The owner takes the facing from the sign of the X scale: 0 or more gives 1, and
                // a negative scale such as -1 gives -1.
                if(transform.localScale.x >= 0.0f)
                {
                    entity_state.rootDir = 1;
                }
                else
                {
                    entity_state.rootDir = -1;
                }
            }
        }

        protected override void Update()
        {
            base.Update();

            // The base update always runs; the shield check is skipped while the photon view is
            // not active.
            if (!photonView.isActived)
                return;

            UpdateCheckSpAtkByAnimatorState();
        }

        protected override void InitBornEquip(int equip_id)
        {
            base.InitBornEquip(equip_id);
            // Looks up the view by id; if none is found, no gear changes. A WEAPON goes to
            // ChangeWeapon and every other type goes to ChangeArmor.
            PhotonView pv = PhotonView.Find(equip_id);
            if (pv != null)
            {
                Equipment equip = pv.GetComponent<Equipment>();
                if (equip.type == Equipment.EquipType.WEAPON)
                {
                    ChangeWeapon(equip);
                }
                else
                {
                    ChangeArmor(equip);
                }
            }
        }

        protected override void ChangeheadPortrait()
        {
            // Restores the hero sprite colors through colorBean.
            colorBean.RecoverSpriteRendererColor_Hero();
        }

        protected override void rectifyPropertiesInspector()
        {
            // The current HP share is taken before maxHp changes, so HP keeps the same ratio: 50
            // of 100 gives 0.5, and a new max of 120 sets current HP to 60.
            float hp_ratio = (float)propertiesInspector.CurrentHp / propertiesInspector.maxHp;

            propertiesInspector.maxHp = basicAttribute.HP;
            propertiesInspector.attack = basicAttribute.Attack;
            propertiesInspector.defence = basicAttribute.Defence;
            propertiesInspector.critical = basicAttribute.Critical;

            // CD reduction and the four stats restart from base values on each call, so gear
            // values are added once and do not stack.
            CD_Reduction = base_cd_reduction;

            // Speed attributes of weapon and armor are summed as an integer and applied below as a
            // move speed bonus.
            int trans_speed = 0;
            if (null != m_Weapon)
            {
                propertiesInspector.maxHp += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.HP, false, true);
                propertiesInspector.attack += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.ATTACK, false, true);
                propertiesInspector.defence += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.DEFENCE, false, true);
                propertiesInspector.critical += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.CRITICAL, false, true);

                CD_Reduction += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.ReductionOfCD, false, true);

                trans_speed += m_Weapon.getValueForAttrType(Equipment.EquipAttributeType.Speed, false, true);
            }

            if (null != m_Armor)
            {
                propertiesInspector.maxHp += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.HP, false, true);
                propertiesInspector.attack += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.ATTACK, false, true);
                propertiesInspector.defence += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.DEFENCE, false, true);
                propertiesInspector.critical += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.CRITICAL, false, true);

                CD_Reduction += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.ReductionOfCD, false, true);

                trans_speed += m_Armor.getValueForAttrType(Equipment.EquipAttributeType.Speed, false, true);
            }

            propertiesInspector.CurrentHp = propertiesInspector.maxHp;
            propertiesInspector.CurrentHp = Mathf.RoundToInt(propertiesInspector.maxHp * hp_ratio);

            // The previous bonus is removed before the new one is added, so repeated calls do not
            // pile up: a summed speed of 15 gives a bonus of 1.5, and the next call first
            // subtracts that 1.5.
            m_baseMoveSpeed -= m_gearSpeedBonus;
            m_gearSpeedBonus = ((float)trans_speed / 10.0f);
            m_baseMoveSpeed += m_gearSpeedBonus;
        }

        public override Equipment ChangeArmor(Equipment newArmor)
        {
            // ChangeArmor's ResetHardValueByArmor sets a new base speed, which holds no gear bonus
            // to take off.
            m_gearSpeedBonus = 0.0f;
            return base.ChangeArmor(newArmor);
        }

        /// <summary>
        /// 根据动画state的进度检测特殊攻击的开始和结束
        /// </summary>
        private void UpdateCheckSpAtkByAnimatorState()
        {
            // Holds last frame's shield state so the effect name can be cleared on the frame the
            // shield drops.
            bool local_check = isDefenseByShield;

            // Only a single-handed melee weapon can raise the shield; any other weapon, or none,
            // lowers it.
            if (null != m_Weapon && m_Weapon.category == Equipment.EquipCategory.SINGLE_HANDED_MELEE)
            {
                // The shield is up past 70% of specialAction or at any point of specialAction2.
                if ((anim.cur_stateInfo.fullPathHash ==
                Animator.StringToHash("Base Layer.specialAction")
                && anim.cur_stateInfo.normalizedTime > 0.7f)
                || anim.cur_stateInfo.fullPathHash ==
                Animator.StringToHash("Base Layer.specialAction2"))
                {
                    // The break-shield effect name is set only when the shield goes from down to
                    // up.
                    if (!isDefenseByShield)
                    {
                        m_NoumenonTransform.GetComponent<BodyCollideDetector>().special_beAtkEffect = "breakShield";
                    }
                    isDefenseByShield = true;
                }
                else
                {
                    isDefenseByShield = false;
                }

                // Outside a layer-0 transition, each frame in specialAction2 counts the value
                // down: a value of 3 reaches 0 on the third such frame and replays specialAction
                // from 0.9. If sp_over is set, the state cross-fades to idle.
                if (anim.cur_stateInfo.fullPathHash ==
                Animator.StringToHash("Base Layer.specialAction2") && !anim.animator.IsInTransition(0))
                {
                    if (back2defenceIdle_times > 0)
                    {
                        back2defenceIdle_times--;
                        if(back2defenceIdle_times <= 0)
                        {
                            anim.animator.Play("specialAction", 0, 0.9f);
                        }
                    }

                    if (anim.animator.GetBool("sp_over"))
                    {
                        anim.animator.CrossFade("idle", 0.05f);
                    }
                }
            }
            else
            {
                isDefenseByShield = false;
            }

            // On the frame the shield goes from up to down, the effect name is emptied.
            if(local_check && !isDefenseByShield)
            {
                m_NoumenonTransform.GetComponent<BodyCollideDetector>().special_beAtkEffect = string.Empty;
            }
        }

        [DoNotRename]
        public void ShakeJoystick(float shakeTime)
        {
        }

        [DoNotRename]
        public void ShakeJoystickSoft(float shakeTime)
        {
        }

        [DoNotRename]
        private void ShakeCameraSelf()
        {
        }

        [DoNotRename]
        private void ShakeCameraSoft()
        {
        }

        [DoNotRename]
        private void ShakeCameraWithPara(string time_amount)
        {
        }
    }
}
